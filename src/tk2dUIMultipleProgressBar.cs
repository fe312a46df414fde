using UnityEngine;

public class tk2dUIMultipleProgressBar : MonoBehaviour 
{
	public tk2dUIProgressBar[] progressBars;

	[SerializeField]
	private float percent;

	private void Start()
	{
		Value = percent;
	}

	public float Value
	{
		get { return percent; }
		set
		{
			percent = Mathf.Clamp(value, 0f, 1f);
			// Outside play mode only the value is stored.
			if(Application.isPlaying)
			{
				for(int i = 0; i < progressBars.Length; i++)
				{
					// Bar i covers the range from 1-(i+1)/n up to 1-i/n, so the last bar fills
					// first. With 4 bars and 0.6, bars 2 and 3 are full, bar 1 is at 0.4, and bar
					// 0 is empty.
					float firstThreshold = 1 - i * 1f / progressBars.Length;
					float secondThreshold = firstThreshold - 1f / progressBars.Length;
					if(percent >= firstThreshold)
					{
						progressBars[i].Value = 1f;
					}
					else if(percent <= secondThreshold)
					{
						progressBars[i].Value = 0f;
					}
					else
					{
						progressBars[i].Value = Mathf.InverseLerp(secondThreshold, firstThreshold, percent);
					}
				}
			}
		}
	}
}

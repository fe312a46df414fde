using UnityEngine;

public class WordWrapByLayout : MonoBehaviour 
{
	public tk2dTextMesh textMesh;
	public tk2dUILayout uiLayout;

	private void Start()
	{
		// Applied once at start and again on every layout reshape.
		ResetWordWrap();
        uiLayout.OnReshape += LayoutReshapeHandler;
	}

    private void LayoutReshapeHandler(Vector3 dMin, Vector3 dMax)
    {
        ResetWordWrap();
    }

    public void ResetWordWrap()
	{
		// Floored because wordWrapWidth holds whole units.
		textMesh.wordWrapWidth = Mathf.FloorToInt(uiLayout.GetBoundsWidth());
	}
}

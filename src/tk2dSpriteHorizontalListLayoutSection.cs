using UnityEngine;

/// <summary>
/// Lays out one row of sprites, each spriteWidth wide, centred on the bounds.
/// </summary>
[System.Serializable]
public class tk2dSpriteHorizontalListLayoutSection : AutoLayoutSection
{
	public tk2dBaseSprite		spritePrefab;
	public tk2dSpriteData[]		spriteDataList;
	public float				spriteWidth;
	public float				spriteHeight;
	public float				spacing;
	public float				offsetY;
	public float				offsetX;
	public float 				scale = 1f;

	public override void CreateSection( AutoVerticalLayout parent, Bounds bounds )
	{
		// Starts the first sprite so the row is centred. Example: 3 sprites of width 10 with
		// spacing 2 give Width 34. Centres are at -12, 0 and +12 from bounds.center.x, plus
		// offsetX, and raised by offsetY.
		Vector3 currentPos = bounds.center - new Vector3( (Width/2 - spriteWidth/2) - offsetX , 0 - offsetY, 0);
		for ( int i = 0; i < spriteDataList.Length; ++i )
		{
			var gameObject = MonoBehaviour.Instantiate(spritePrefab.gameObject);
			gameObject.transform.SetParent( parent.transform );
			gameObject.transform.localPosition = currentPos + new Vector3( i * (spriteWidth + spacing), 0, 0);
			var sprite = gameObject.GetComponent<tk2dBaseSprite>();
			sprite.SetSprite( spriteDataList[i] );

			sprite.scale = Vector3.one * scale;
		}
	}

	public override float Width
	{
		// An empty list gives a width of -spacing, not 0.
		get { return spriteWidth * spriteDataList.Length + spacing * (spriteDataList.Length - 1); }
	}
	
	public override float Height
	{
		get { return spriteHeight; }
	}
	
	public override float Depth
	{
		get { return 0; }
	}
}

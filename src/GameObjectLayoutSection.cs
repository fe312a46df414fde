using UnityEngine;

/// <summary>
/// Layout section that instantiates gameObjectPrefab at the centre of a fixed width × height block.
/// </summary>
[System.Serializable]
public class GameObjectLayoutSection : AutoLayoutSection
{
	public GameObject	gameObjectPrefab;
	public int			width;
	public int			height;

	public override void CreateSection( AutoVerticalLayout parent, Bounds bounds )
	{
		var gameObject = MonoBehaviour.Instantiate( gameObjectPrefab );
		gameObject.transform.SetParent( parent.transform );
		gameObject.transform.localPosition = bounds.center;
	}

	public override float Width
	{
		get { return width; }
	}

	public override float Height
	{
		get { return height; }
	}

	public override float Depth
	{
		get { return 0; }
	}
}

using UnityEngine;

/// <summary>
/// Layout section that shows one tk2dTextMesh, instantiated from textMeshPrefab and sized from its
/// own text.
/// </summary>
[System.Serializable]
public class tk2dTextMeshLayoutSection : AutoLayoutSection
{
	private tk2dTextMesh _textMesh;

	public tk2dTextMesh	textMeshPrefab;
	public string		text;
	public bool			isLocalizedText;
	public string		localizationId;
	public string		localizationSheetName;
	public TextAnchor	textAnchor;
	
	public override void CreateSection( AutoVerticalLayout parent, Bounds bounds )
	{
		tk2dTextMesh textMesh = GetTextMesh();

		var gameObject = textMesh.gameObject;
		gameObject.transform.SetParent( parent.transform );
		// Only UpperLeft and MiddleCenter set a position. Any other anchor keeps the position the
		// instance was created with.
		switch ( textAnchor )
		{
		case TextAnchor.UpperLeft:
			// Moves the mesh to the top-left corner of the bounds: x = center.x - extents.x, y =
			// center.y + extents.y, z = center.z - extents.z.
			gameObject.transform.localPosition = bounds.center -
															new Vector3 ( bounds.extents.x, -bounds.extents.y, bounds.extents.z );
			break;
		case TextAnchor.MiddleCenter:
			gameObject.transform.localPosition = bounds.center;
			break;
		}
		textMesh.anchor = textAnchor;
	}

	public override float Width
	{
		get { return GetTextMesh().GetEstimatedMeshBoundsForString(Text).size.x; }
	}
	
	public override float Height
	{
		get { return GetTextMesh().GetEstimatedMeshBoundsForString(Text).size.y; }
	}
	
	public override float Depth
	{
		get { return 0; }
	}

	public string Text
	{
		get { return isLocalizedText ? Language.Get(localizationId, localizationSheetName) : text; }
	}

	/// <summary>
	/// Creates the mesh on first use and caches it, so Width, Height and CreateSection all use one
	/// instance. Text is set only at creation, so a later language change is not applied.
	/// </summary>
	public tk2dTextMesh GetTextMesh()
	{
		if ( _textMesh == null )
		{
			_textMesh = MonoBehaviour.Instantiate( textMeshPrefab.gameObject ).GetComponent<tk2dTextMesh>();
			_textMesh.SetText( Text );
		}
		return _textMesh;
	}
}

// Stand-in for 2D Toolkit's text mesh: it keeps its text and look, which the start's `show` prints; nothing is drawn.
using System;
using System.Text.RegularExpressions;
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	// Glyph size of the stand-in font, in local units.
	const float CharWidth = 16f, LineHeight = 32f;

	[SerializeField] string _text = "";
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	public TextAnchor anchor = TextAnchor.LowerLeft;
	public int maxChars = 16;
	public int wordWrapWidth;
	public tk2dFontData font { get; set; }

	public string text { get { return _text; } set { _text = value; } }

	// Building the mesh: there is no mesh.
	public void Commit() { }
	public void ForceBuild() { }
	public void DoNotUse__CommitInternal() { }

	// Bounds of the string as this mesh would lay it out: colour codes take no room and lines wrap at wordWrapWidth.
	public Bounds GetEstimatedMeshBoundsForString(string str)
	{
		float width = 0, lines = 0;
		foreach (var line in Regex.Replace(str, @"\^[Cc][0-9A-Fa-f]{8}", "").Split('\n'))
		{
			float w = line.Length * CharWidth;
			lines += wordWrapWidth > 0 ? Math.Max(1, Mathf.Ceil(w / wordWrapWidth)) : 1;
			width = Math.Max(width, wordWrapWidth > 0 ? Math.Min(w, wordWrapWidth) : w);
		}
		Vector3 size = Vector3.Scale(new Vector3(width, lines * LineHeight, 0), scale);
		int a = (int)anchor;
		var center = new Vector3((1 - a % 3) * 0.5f * size.x, (a / 3 - 1) * 0.5f * size.y, 0);
		return new Bounds(center, new Vector3(Math.Abs(size.x), Math.Abs(size.y), 0));
	}
}

// Stand-in for 2D Toolkit's font data: there are no glyphs.
public class tk2dFontData : MonoBehaviour { }

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stacks sections top-down from the local origin, each centred on x = 0, with the queued spaces
/// between them. CreateSections builds them once everything is queued.
/// </summary>
public class AutoVerticalLayout : MonoBehaviour
{
	public List<AutoLayoutSection> sections = new List<AutoLayoutSection>();

	/// <summary>
	/// Space queued before the section at each index.
	/// </summary>
	private Dictionary<int, int> spaces = new Dictionary<int, int>();

	public void AppendSpace( int space )
	{
		int current;
		spaces.TryGetValue( sections.Count, out current );
		spaces[sections.Count] = current + space;
	}

	public void AppendSection( AutoLayoutSection section )
	{
		sections.Add( section );
	}

	public void CreateSections()
	{
		float y = 0;
		int space;
		for ( int i = 0; i < sections.Count; ++i )
		{
			if ( spaces.TryGetValue( i, out space ) )
			{
				y -= space;
			}
			AutoLayoutSection section = sections[i];
			float height = section.Height;
			section.CreateSection( this, new Bounds( new Vector3( 0, y - height / 2, 0 ), new Vector3( section.Width, height, section.Depth ) ) );
			y -= height;
		}
	}
}

using UnityEngine;

/// <summary>
/// One block of an AutoVerticalLayout: it reports its size, then builds itself inside the bounds
/// the layout gives it.
/// </summary>
[System.Serializable]
public abstract class AutoLayoutSection
{
	public abstract void CreateSection( AutoVerticalLayout parent, Bounds bounds );

	public abstract float Width { get; }

	public abstract float Height { get; }

	public abstract float Depth { get; }
}

// Stand-in for 2D Toolkit's sprites: each keeps its collection, sprite id, colour and scale; nothing is drawn.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
	public enum Anchor { LowerLeft, LowerCenter, LowerRight, MiddleLeft, MiddleCenter, MiddleRight, UpperLeft, UpperCenter, UpperRight }

	[SerializeField] tk2dSpriteCollectionData collection;
	[SerializeField] int _spriteId;
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;

	// A sprite with no collection gets the shared blank one, as there is no art.
	public tk2dSpriteCollectionData Collection
	{
		get { if (collection == null) collection = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>(""); return collection; }
		set { collection = value; }
	}

	public int spriteId { get { return _spriteId; } set { _spriteId = value; } }
	public tk2dSpriteDefinition CurrentSprite { get { return Collection.Definition(_spriteId); } }

	public bool FlipX { get { return scale.x < 0; } set { scale.x = Mathf.Abs(scale.x) * (value ? -1 : 1); } }
	public bool FlipY { get { return scale.y < 0; } set { scale.y = Mathf.Abs(scale.y) * (value ? -1 : 1); } }

	public void SetSprite(string spriteName) { SetSprite(Collection, spriteName); }
	public void SetSprite(tk2dSpriteCollectionData newCollection, string spriteName) { SetSprite(newCollection, newCollection.SpriteId(spriteName)); }
	public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
	{
		collection = newCollection;
		_spriteId = newSpriteId;
	}
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dTiledSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite
{
	public Vector2 dimensions;
	public Anchor anchor = Anchor.MiddleCenter;
	public float borderLeft, borderBottom, borderRight, borderTop;

	public void SetBorder(float left, float bottom, float right, float top)
	{
		borderLeft = left;
		borderBottom = bottom;
		borderRight = right;
		borderTop = top;
	}
}

public class tk2dClippedSprite : tk2dBaseSprite
{
	// The visible part's top right corner, as fractions of the sprite.
	public Vector2 clipTopRight = Vector2.one;
}

// The game's radial-fill sprite: the share of the circle shown, swept in the given direction.
public class tk2dRadialSprite : tk2dBaseSprite
{
	public enum Direction { Clockwise, CounterClockwise }

	[SerializeField] float visibleAmount = 1f;
	public Direction RotationDirection;

	public float VisibleAmount { get { return visibleAmount; } set { visibleAmount = Mathf.Clamp01(value); } }
}

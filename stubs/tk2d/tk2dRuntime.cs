// Stand-in for 2D Toolkit's tile map namespace: the game imports it but uses none of its names.
namespace tk2dRuntime.TileMap
{
	static class BuilderUtil { }
}

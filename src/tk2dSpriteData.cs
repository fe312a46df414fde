/*
 * Identifies one sprite by its collection plus an index, and looks the sprite's name up on demand.
 */
using System;

[Serializable]
public struct tk2dSpriteData
{
	public tk2dSpriteCollectionData Collection;
	public int Index;
	
	public string SpriteName {
		get {
			// Throws if Collection is null or Index is outside spriteDefinitions.
			return this.Collection.spriteDefinitions[this.Index].name;
		}
	}
}

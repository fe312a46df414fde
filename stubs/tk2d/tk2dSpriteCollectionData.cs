// Stand-in for 2D Toolkit's sprite collections: named sprite definitions with no art, added as the game asks for names.
using System;
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteCollectionData : ScriptableObject
{
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];

	// The id of the named sprite; an unknown name gets a blank definition so that it reads back.
	internal int SpriteId(string spriteName)
	{
		int id = Array.FindIndex(spriteDefinitions, d => d.name == spriteName);
		if (id < 0)
		{
			id = spriteDefinitions.Length;
			Definition(id).name = spriteName;
		}
		return id;
	}

	internal tk2dSpriteDefinition Definition(int id)
	{
		if (id < 0) return null;
		int n = spriteDefinitions.Length;
		if (id >= n)
		{
			Array.Resize(ref spriteDefinitions, id + 1);
			for (int i = n; i <= id; i++) spriteDefinitions[i] = new tk2dSpriteDefinition();
		}
		return spriteDefinitions[id];
	}
}

[Serializable]
public class tk2dSpriteDefinition
{
	public string name = "";
	// Centre and size of the sprite's mesh.
	public Vector3[] boundsData = { Vector3.zero, Vector3.zero };

	public Bounds GetBounds() { return new Bounds(boundsData[0], boundsData[1]); }
}

public static class tk2dSystem
{
	static readonly Dictionary<string, ScriptableObject> made = new Dictionary<string, ScriptableObject>();

	// A resource that Resources does not hold is made empty, once for each name.
	public static T LoadResourceByName<T>(string name) where T : ScriptableObject
	{
		T found = Resources.Load<T>(name);
		if (found != null) return found;
		if (!made.TryGetValue(name, out var m) || !(m is T))
		{
			made[name] = m = ScriptableObject.CreateInstance<T>();
			m.name = name;
		}
		return (T)m;
	}
}

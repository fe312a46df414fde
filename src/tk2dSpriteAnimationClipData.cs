using System;

/// <summary>
/// An animation library and the name of one of its clips.
/// </summary>
[Serializable]
public class tk2dSpriteAnimationClipData
{
	public tk2dSpriteAnimation Animation;

	public string ClipName;
}

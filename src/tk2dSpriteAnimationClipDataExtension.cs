/// <summary>
/// Plays a clip on an animator by swapping in the data's animation library and looking the clip up
/// by name; when the library is null, nothing changes.
/// </summary>
public static class tk2dSpriteAnimationClipDataExtension
{
	public static void Play(this tk2dSpriteAnimator sprite, tk2dSpriteAnimationClipData spriteData)
	{
		if (spriteData.Animation != null)
		{
			sprite.Library = spriteData.Animation;
			sprite.Play(sprite.Library.GetClipByName(spriteData.ClipName));
		}
	}
}

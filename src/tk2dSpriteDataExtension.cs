/// <summary>
/// Applies a tk2dSpriteData to a sprite; data with no collection is ignored, and the call is
/// skipped when the sprite already shows that same collection and index.
/// </summary>
public static class tk2dSpriteDataExtension
{
    public static void SetSprite(this tk2dBaseSprite sprite, tk2dSpriteData spriteData)
    {
        if (spriteData.Collection != null)
        {
            if (sprite.Collection == spriteData.Collection && sprite.spriteId == spriteData.Index)
                return;
            sprite.SetSprite(spriteData.Collection, spriteData.Index);
        }
    }
}

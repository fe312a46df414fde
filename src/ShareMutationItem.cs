/*
 * Shows an artifact as a framed icon. The frame comes from the background sprite for the family of
 * the artifact's set, and the icon comes from the artifact itself.
 */
using UnityEngine;

public class ShareMutationItem : MonoBehaviour {
    public tk2dBaseSprite frameSprite;
    public tk2dBaseSprite iconSprite;

    public void UpdateItem(Artifact artifact) {
        frameSprite.SetSprite(SpriteSettingManager.Instance.GetArtifactItemBackgroundSprite(artifact.parentSet.data.family));
        iconSprite.SetSprite(artifact.Icon);
    }
}

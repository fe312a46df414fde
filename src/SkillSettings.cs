using UnityEngine;

/// <summary>
/// Per-node skill settings. The display name and description are looked up on the "Skills" sheet
/// under keys built from shortKey.
/// </summary>
[System.Serializable]
public class SkillSettings : ScriptableObject {

    public const string LOCALIZATION_SHEET_NAME = "Skills";
    public string shortKey;
    public NodeSize nodeSize;
    public tk2dSpriteData icon;
    public Stat stat;
    public int cost;
    public enum NodeSize {
        Small,Medium,Large
    }

    public string Name
    {
        get{ 
            // For example, shortKey "crit" gives the key "skill_crit_name". The description uses
            // the same key with a "desc" suffix.
            var key = string.Format ("skill_{0}_{1}", shortKey, "name");
            return Language.Get (key, LOCALIZATION_SHEET_NAME);
        }
    }

    public string Description
    {
        get{ 
            var key = string.Format ("skill_{0}_{1}", shortKey, "desc");
            return Language.Get (key, LOCALIZATION_SHEET_NAME);
        }
    }

    /// <summary>
    /// Scale factor for the node's size. Small is 0.3 and Medium is 0.5. Large and any value
    /// outside the enum give 1.
    /// </summary>
    public float GetSize()
    {
        switch (nodeSize) {
        case NodeSize.Small:
            return 0.3f;
        case NodeSize.Medium:
            return 0.5f;
        case NodeSize.Large:
            return 1;
        default:
            return 1;
        }
    }

    /// <summary>
    /// Searches the scene for SpriteSettingManager on every call. If none exists, reading the field
    /// throws NullReferenceException.
    /// </summary>
    public tk2dSpriteData GetFrameSprite()
    {
        switch (nodeSize) {
        case NodeSize.Small:
            return FindObjectOfType<SpriteSettingManager>().skillTreeNodeFrameSmall;
        case NodeSize.Medium:
            return FindObjectOfType<SpriteSettingManager>().skillTreeNodeFrameMedium;
        case NodeSize.Large:
            return FindObjectOfType<SpriteSettingManager>().skillTreeNodeFrameLarge;
        default:
            return FindObjectOfType<SpriteSettingManager>().skillTreeNodeFrameLarge;
        }
    }

    /// <summary>
    /// Values outside the enum get a radius of 1, not the Large value of 100.
    /// </summary>
    public float GetColliderRadius()
    {
        switch (nodeSize) {
        case NodeSize.Small:
            return 40;
        case NodeSize.Medium:
            return 50;
        case NodeSize.Large:
            return 100;
        default:
            return 1;
        }
    }

    /// <summary>
    /// Scale used while the node is selected. Z always stays 1.
    /// </summary>
    public Vector3 GetSelectedSize()
    {
        switch (nodeSize) {
        case NodeSize.Small:
            return new Vector3(0.7f, 0.7f, 1);
        case NodeSize.Medium:
            return new Vector3(1, 1, 1);
        case NodeSize.Large:
            return new Vector3(2, 2, 1);
        default:
            return new Vector3(1, 1, 1);
        }
    }

}

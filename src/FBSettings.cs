using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Asset-backed Facebook options, read through static properties.
/// </summary>
public class FBSettings : ScriptableObject
{
    private const string FBSettingsAssetName = "FBSettings";
    private const string FBSettingsPath = "EvmevanPlugin/Facebook/Resources";
    private const string FBSettingsAssetExtension = ".asset";
    private static FBSettings instance;

    [SerializeField]
    private List<string> appReadPermissions = new List<string>();

    [SerializeField]
    private List<string> appWritePermissions = new List<string>();

    [SerializeField]
    private bool setTimeScaleZeroWhenPause = true;

    [SerializeField]
    private Vector2 profilePicSize = new Vector2(80, 80);

    public static List<string> AppReadPermissions
    {
        get
        {
            return Instance.appReadPermissions;
        }
        set
        {
            // Setters mark the editor dirty only on a real change; the permission lists are
            // compared by reference, not by content.
            if (Instance.appReadPermissions != value)
            {
                Instance.appReadPermissions = value;
                DirtyEditor();
            }
        }
    }

    public static List<string> AppWritePermissions
    {
        get
        {
            return Instance.appWritePermissions;
        }
        set
        {
            if (Instance.appWritePermissions != value)
            {
                Instance.appWritePermissions = value;
                DirtyEditor();
            }
        }
    }

    public static bool SetTimeScalePauseZero
    {
        get
        {
            return Instance.setTimeScaleZeroWhenPause;
        }
        set
        {
            if (Instance.setTimeScaleZeroWhenPause != value)
            {
                Instance.setTimeScaleZeroWhenPause = value;
                DirtyEditor();
            }
        }
    }

    public static Vector2 ProfilePicSize
    {
        get
        {
            return Instance.profilePicSize;
        }
        set
        {
            if (Instance.profilePicSize != value)
            {
                Instance.profilePicSize = value;
                DirtyEditor();
            }
        }
    }

    public static float ProfilePicWidth
    {
        get
        {
            return Instance.profilePicSize.x;
        }
    }

    public static float ProfilePicHeight
    {
        get
        {
            return Instance.profilePicSize.y;
        }
    }

    /// <summary>
    /// Loads the asset named "FBSettings" from Resources on first use. If it is missing, an
    /// in-memory default is used: empty permission lists, pause on, and an 80x80 picture size.
    /// </summary>
    private static FBSettings Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Resources.Load(FBSettingsAssetName) as FBSettings;

                if (instance == null)
                {
                    // If not found, autocreate the asset object.
                    instance = CreateInstance<FBSettings>();
                }
            }

            return instance;
        }
    }

    public static void SettingsChanged()
    {
        DirtyEditor();
    }

    private static void DirtyEditor()
    {
    }
}

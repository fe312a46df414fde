using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class CacheEraser : MonoBehaviour
{

    public bool DeleteSkinCache;
    public bool ShowSkinCacheContents;

    private const string SKINCACHE = "CACHE_SKIN";


    // Use this for initialization
    void Start()
    {
        // The delete runs before the show check, so with both flags set nothing is logged.
        if (DeleteSkinCache && ObscuredPrefs.HasKey(SKINCACHE))
        {
            ObscuredPrefs.DeleteKey(SKINCACHE);
        }

        if (ShowSkinCacheContents && ObscuredPrefs.HasKey(SKINCACHE))
        {
            string value = ObscuredPrefs.GetString(SKINCACHE);
            Debug.LogFormat("SkinCache Contents: {0}", value);
        }
    }
}

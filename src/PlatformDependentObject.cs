using UnityEngine;

public class PlatformDependentObject : MonoBehaviour
{

    public bool iOS;
    public bool android;
    public bool android_xiaomi;

    void Awake ()
    {
        // The flag for the current platform is read. The object stays active exactly when it is set.
#if UNITY_IOS
        gameObject.SetActive(iOS);
#else
        gameObject.SetActive(android);
#endif
    }
}

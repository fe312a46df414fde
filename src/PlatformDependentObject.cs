using UnityEngine;

public class PlatformDependentObject : MonoBehaviour
{

    public bool iOS;
    public bool android;
    public bool android_xiaomi;

    void Awake ()
    {
        // Only the android flag is read. The object stays active exactly when it is set.
        gameObject.SetActive(android);
    }
}

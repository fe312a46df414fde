using UnityEngine;

public class DontDestroyOnLoadObject : MonoBehaviour 
{
    private void Awake()
    {
        // Keeps this GameObject and its children across scene loads from the moment it is created.
        DontDestroyOnLoad(gameObject);
    }
}

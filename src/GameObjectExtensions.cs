using UnityEngine;

public static class GameObjectExtensions
{
    public static void SetActiveWithCheck(this GameObject gameObject, bool value)
    {
        // Calls SetActive only when activeSelf differs, so repeating the same value does nothing.
        if (gameObject.activeSelf != value)
        {
            gameObject.SetActive(value);
        }
    }
}

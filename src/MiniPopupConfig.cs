/*
 * Holds two colour sets for mini popups, one for the active state and one for the inactive state.
 * MiniPopup.SetColorBasedOnConfig applies whichever set it is given.
 */
using UnityEngine;

public class MiniPopupConfig : MonoBehaviour
{
    [System.Serializable]
    public class ColorConfig
    {
        public Color titleColor;
        public Color descColor;
        public Color numberColor;
        public Color backgroundColor;
    }
    public ColorConfig activeConfig;
    public ColorConfig inactiveConfig;
}

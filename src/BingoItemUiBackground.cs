using UnityEngine;

/// <summary>
/// Holds the references for a bingo tile background. It has no behaviour of its own.
/// </summary>
public class BingoItemUiBackground : MonoBehaviour
{
    public tk2dSprite bgSprite;
    public tk2dSprite bgIcon;
    public MiniPopupButton miniPopupButton;
}

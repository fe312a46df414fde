/*
 * A sprite button whose overrides only forward to the base SpriteButton and add no behaviour of
 * their own.
 */
using UnityEngine;
using UnityEngine.Events;

public class KingMountActivateButton : SpriteButton 
{

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
    }

    protected override void UIItemClickHandler(tk2dUIItem uiItem)
    {
        base.UIItemClickHandler(uiItem);
    }
}

using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// A tappable bug that passes itself to OnTap listeners, so one handler can serve many bugs.
/// </summary>
public class LightningBug : MonoBehaviour
{
    [SerializeField]
    GameObject lightningPointObject;

    [SerializeField]
    GameObject glowObject;

    [SerializeField]
    Collider2D tapCollider;

    [SerializeField]
    CoopInputReceiver inputReceiver;

    [SerializeField]
    Transform thisTransform;

    public event Action<LightningBug> OnTap;

    public Transform GetTransform()
    {
        return thisTransform;
    }

    void Awake()
    {
        // It starts hidden and untappable until SetActive(true) is called.
        SetActive(false);

        inputReceiver.OnTap += InputReceiverTapHandler;
    }

    void InputReceiverTapHandler()
    {
        if (OnTap != null)
        {
            OnTap.Invoke(this);
        }
    }

    public void ShowLightning()
    {
        lightningPointObject.SetActiveWithCheck(true);
        glowObject.SetActiveWithCheck(true);
    }

    public void HideLightning()
    {
        lightningPointObject.SetActiveWithCheck(false);
        glowObject.SetActiveWithCheck(false);
    }

    public void SetActive(bool isActive)
    {
        lightningPointObject.SetActiveWithCheck(isActive);
        glowObject.SetActiveWithCheck(isActive);
        // Only SetActive toggles the collider. Show and HideLightning change the visuals but leave
        // tapping as it was.
        tapCollider.enabled = isActive;
    }
}

using UnityEngine;

public class DisableEffectWhenParentDisabled : MonoBehaviour
{
    public VisualEffect visualEffect;
    public bool stopEffect = true;

    void OnDisable()
    {
        // Staying inactive means it does not reappear when the parent is enabled again.
        gameObject.SetActive(false);

        if (visualEffect != null && stopEffect)
        {
            visualEffect.StopEffect();
        }
    }
}

using UnityEngine;

using DG.Tweening;

public class CustomCreatureUI : MonoBehaviour
{
    public ToggleSprite frameToggleSprite;
    public GameObject partsContainerObject;

    [Header("Sprites")]
    public tk2dBaseSprite bodySprite;
    public tk2dBaseSprite leftClawSprite;
    public tk2dBaseSprite rightClawSprite;
    public tk2dBaseSprite leftLegSprite;
    public tk2dBaseSprite rightLegSprite;

    [Header("Transforms")]
    public Transform bodyTransform;
    public Transform leftClawTransform;
    public Transform rightClawTransform;
    public Transform leftLegTransform;
    public Transform rightLegTransform;

    [Header("Positions")]
    public Vector3 amethystClawsPosition;
    public Vector3 amethystLegsPosition;
    public Vector3 emeraldClawsPosition;
    public Vector3 emeraldLegsPosition;
    public Vector3 garnetClawsPosition;
    public Vector3 garnetLegsPosition;

    private CustomCreatureManager.CustomCrabPoint customCrabPoint;

    public void AssembleCustomCreatureUI(CustomCreatureData data)
    {
        // Fetched on the first assembly and reused by every later call.
        if (this.customCrabPoint == null)
            this.customCrabPoint = CustomCreatureManager.Instance.GetCustomCrabPoint;

        this.bodySprite.SetSprite(data.bodyPartSettings.sprite);
        this.leftClawSprite.SetSprite(data.leftClawPartSettings.sprite);
        this.rightClawSprite.SetSprite(data.rightClawPartSettings.sprite);
        // Both legs come from the single legs part.
        this.leftLegSprite.SetSprite(data.legsPartSettings.sprite);
        this.rightLegSprite.SetSprite(data.legsPartSettings.sprite);

        // Amethyst positions are the fallback for any family not listed below.
        Vector3 clawsPosition = this.customCrabPoint.amethystClawsPosition;
        Vector3 legsPosition = this.customCrabPoint.amethystLegsPosition;

        switch (data.bodyPartSettings.family)
        {
            case Creature.Family.Krill:
                clawsPosition = this.customCrabPoint.amethystClawsPosition;
                legsPosition = this.customCrabPoint.amethystLegsPosition;
                break;
            case Creature.Family.Crab:
                clawsPosition = this.customCrabPoint.emeraldClawsPosition;
                legsPosition = this.customCrabPoint.emeraldLegsPosition;
                break;
            case Creature.Family.Lobster:
                clawsPosition = this.customCrabPoint.garnetClawsPosition;
                legsPosition = this.customCrabPoint.garnetLegsPosition;
                break;
        }

        this.leftClawTransform.localPosition = clawsPosition;
        // The right side mirrors the left across x: a claw at (12, 5, 0) places the right claw at
        // (-12, 5, 0).
        this.rightClawTransform.localPosition = new Vector3(-clawsPosition.x, clawsPosition.y, clawsPosition.z);
        this.leftLegTransform.localPosition = legsPosition;
        this.rightLegTransform.localPosition = new Vector3(-legsPosition.x, legsPosition.y, legsPosition.z);
    }

    /// <summary>
    /// The container and the frame are optional; a missing one is skipped.
    /// </summary>
    public void SetActive(bool isActive)
    {
        if (this.partsContainerObject != null)
        {
            this.partsContainerObject.SetActiveWithCheck(isActive);
        }

        if (this.frameToggleSprite != null)
        {
            this.frameToggleSprite.IsEnabled = isActive;
        }

    }

	/// <summary>
	/// All five fades start at time 0 and run in parallel. The caller receives the sequence and
	/// controls it.
	/// </summary>
	public Tween GetAlphaTween(float alpha, float duration)
	{
		return DOTween.Sequence()
			.Insert(0f, this.bodySprite.DOToAlpha(alpha, duration))
			.Insert(0f, this.leftClawSprite.DOToAlpha(alpha, duration))
			.Insert(0f, this.rightClawSprite.DOToAlpha(alpha, duration))
			.Insert(0f, this.leftLegSprite.DOToAlpha(alpha, duration))
			.Insert(0f, this.rightLegSprite.DOToAlpha(alpha, duration));
	}

    public void SetColorAll(Color color)
    {
        // Only the body colour is compared. If the body already matches, the limbs are left as
        // they are even when they differ.
        if (this.bodySprite.color != color)
        {
            this.bodySprite.color = color;
            this.leftClawSprite.color = color;
            this.rightClawSprite.color = color;
            this.leftLegSprite.color = color;
            this.rightLegSprite.color = color;
        }
    }
}

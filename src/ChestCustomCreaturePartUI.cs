using DG.Tweening;
using UnityEngine;

/// <summary>
/// Chest custom creature part UI.
/// </summary>
public class ChestCustomCreaturePartUI : MonoBehaviour
{
	public tk2dBaseSprite partSprite;
	public Transform itemContainerTransform;
	public GameObject commonGlow;
	public GameObject rareGlow;
	public GameObject legendaryGlow;
	public tk2dTextMesh[] statTexts;
	public ParticleSystem commonParticleSystem;
	public ParticleSystem rareParticleSystem;
	public ParticleSystem legendaryParticleSystem;


	#region private fields
	private CustomCreaturePartSettings.Rarity itemRarity;
	#endregion methods
	#region methods
	/// <summary>
	/// Updates the item.
	/// </summary>
	/// <param name="partSettings">Part settings.</param>
	public void UpdateItem(CustomCreaturePartSettings partSettings)
	{
		partSprite.SetSprite(partSettings.uiIconSprite);
		itemRarity = partSettings.rarity;
		// Exactly one glow is left active for each of the three rarities. Any other rarity value
		// leaves the glows as the previous item set them.
		switch(itemRarity)
		{
		case CustomCreaturePartSettings.Rarity.Common:
			commonGlow.SetActiveWithCheck(true);
			rareGlow.SetActiveWithCheck(false);
			legendaryGlow.SetActiveWithCheck(false);
			break;
		case CustomCreaturePartSettings.Rarity.Rare:
			commonGlow.SetActiveWithCheck(false);
			rareGlow.SetActiveWithCheck(true);
			legendaryGlow.SetActiveWithCheck(false);
			break;
		case CustomCreaturePartSettings.Rarity.Legendary:
			commonGlow.SetActiveWithCheck(false);
			rareGlow.SetActiveWithCheck(false);
			legendaryGlow.SetActiveWithCheck(true);
			break;
		}

		// Stat text i shows bonus i. Texts past the part's bonus count are hidden. Bonuses past
		// the number of texts are not shown.
		for(int i = 0; i < statTexts.Length; i++)
		{
			if(partSettings.statBonus.HasIndex(i))
			{
				// A bonus with a name shows that name. One without a name shows its generated
				// description.
				if (partSettings.statBonus[i].HasName())
				{
					statTexts[i].SetText(partSettings.statBonus[i].GetName(true));
				}
				else
				{
					statTexts[i].SetText(partSettings.statBonus[i].GetDescription(true, true));
				}


				statTexts[i].gameObject.SetActiveWithCheck(true);
			}
			else
			{
				statTexts[i].gameObject.SetActiveWithCheck(false);
			}
		}
	}

	/// <summary>
	/// Fades the in text.
	/// </summary>
	/// <returns>The in text.</returns>
	/// <param name="delay">Delay.</param>
	/// <param name="duration">Duration.</param>
	public Tween FadeInText(float delay, float duration)
	{
		// Every fade is inserted at the same time, delay, so all texts fade in together. The
		// sequence is returned so the caller can place it in a larger animation.
		Sequence seq = DOTween.Sequence();

		for(int i = 0; i < statTexts.Length; i ++)
		{
			// Fades from whatever alpha the text has now. Set it to 0 with SetTextAlpha first if a
			// visible fade is wanted.
			seq.Insert(delay, statTexts[i].DOToAlpha(1f, duration));	
		}

		return seq;
	}

	/// <summary>
	/// Sets the alpha of the texts.
	/// </summary>
	/// <param name="alpha">Alpha.</param>
	public void SetTextAlpha(float alpha)
	{
		for(int i = 0; i < statTexts.Length; i ++)
		{
			statTexts[i].SetAlpha(alpha);
		}
	}
		
	/// <summary>
	/// Plays the particle system based on the rarity.
	/// </summary>
	public void PlayParticleSystem()
	{
		// Uses the rarity stored by the last UpdateItem call, so UpdateItem must run first.
		switch(itemRarity)
		{
		case CustomCreaturePartSettings.Rarity.Common:
			commonParticleSystem.Play();
			break;
		case CustomCreaturePartSettings.Rarity.Rare:
			rareParticleSystem.Play();
			break;
		case CustomCreaturePartSettings.Rarity.Legendary:
			legendaryParticleSystem.Play();
			break;
		}
	}

	/// <summary>
	/// Stops all particle systems.
	/// </summary>
	public void StopParticleSystem()
	{
		commonParticleSystem.Stop();
		rareParticleSystem.Stop();
		legendaryParticleSystem.Stop();
	}


	/// <summary>
	/// Hides the item.
	/// </summary>
	public void HideItem()
	{
		// The particles play while the item is scaled to zero. RevealItem later stops them and
		// scales the item back up.
		PlayParticleSystem();
		itemContainerTransform.localScale = Vector3.zero;
	}

	/// <summary>
	/// Stops the particle system and scales up the item.
	/// </summary>
	/// <param name="duration">Duration.</param>
	public Tween RevealItem(float duration)
	{
		Sequence s = DOTween.Sequence();

		// The particles stop at the start of the sequence, before the scale-up begins, not when
		// RevealItem is called.
		s.AppendCallback(StopParticleSystem);
		s.Append(itemContainerTransform.DOScale(Vector3.one, duration).SetEase(Ease.InOutSine));

		return s;
	}
	#endregion
}

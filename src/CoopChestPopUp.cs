using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Popup for opening co-op chests. chestCount is the number shown and clickable. It drops when a
/// chest opens and rises only as purchase particles reach the alert, so it can briefly trail the
/// stored count from GetUnopenedChestCount.
/// </summary>
public class CoopChestPopUp : PopUp
{
	public SpriteButton chestButton;

	public tk2dBaseSprite chestButtonSprite;

	public GameObject chestButtonGlowObject;

	public tk2dBaseSprite chestButtonGlowSprite;

	public AlphaLoopTween chestButtonGlowLoopTween;

	public Collider chestButtonCollider;

	public tk2dTextMesh descriptionText;

	public tk2dUIItem nextUiItem;

	public ChestCustomCreaturePartUI[] chestCustomCreatureParts;

	public GameObject chestAlertObject;

	public tk2dTextMesh chestAlertText;

	public ChestIAPItem[] chestIAPItemList;

	public OpenChestEffect openChestEffect;

	public Collider openChestBlockCollider;

    public tk2dTextMesh setCompleteText;
	
	protected float explosionForce = 1300f;

	protected float explosionForceVariance = 400f;

	protected float startAngle = -60f;

	protected float endAngle = 60f;

	private bool isOpeningChest;

	protected int chestCount;

    private bool isDoingNextClickStuff;

    public override bool Init()
	{
		if (base.Init())
		{
			chestButton.OnClick += ChestButtonClickHandler;
			nextUiItem.OnClick += NextUiItemClickHandler;
			InitChestIAPItems();
			return true;
		}
		return false;
	}

	protected virtual void ChestPurchasedHandler(ChestIAPItem chestIAPItem, ShopItem chestShopItem)
	{
		ObjectPool pool = MonoSingleton<ObjectPoolManager>.Instance.GetPool("ChestParticle");
		ShopItem.ItemData[] array = chestShopItem.GetItemData();
		int num = 0;
		// Only Chest-type entries count toward particles; quantity is truncated to int.
		for (int i = 0; i < array.Length; i++)
		{
			if (array[i].itemType == ShopItem.ItemType.Chest)
			{
				num += (int)array[i].quantity;
			}
		}
		for (int j = 0; j < num; j++)
		{
			GameObject gameObject = pool.RequestObject();
			ExplosionParticle component = gameObject.GetComponent<ExplosionParticle>();
			component.transform.position = chestIAPItem.thumbnailSprite.transform.position;
			component.SetTarget(chestAlertObject.transform);
			// Launch direction is up rotated by -60 to 60 degrees about z; force is 1300 ± 400, so
			// 900 to 1700.
			Quaternion rotation = Quaternion.AngleAxis(UnityEngine.Random.Range(startAngle, endAngle), Vector3.forward);
			Vector3 up = rotation * Vector3.up;
			component.SetExplosion(up, explosionForce + UnityEngine.Random.Range(0f - explosionForceVariance, explosionForceVariance));
			component.OnTargetReached += Particle_OnTargetReached;
			// 1 to 3 turns in a random direction, each turn taking 0.5 to 1 s; e.g. 2 turns is
			// 720° over 1 to 2 s.
			float num2 = UnityEngine.Random.Range(1f, 3f);
			float duration = num2 * UnityEngine.Random.Range(0.5f, 1f);
			component.transform.DOLocalRotate(new Vector3(0f, 0f, 360f * num2 * (float)RandomEx.Sign()), duration, RotateMode.LocalAxisAdd).SetEase(Ease.OutCubic);
			gameObject.SetActive(true);
		}
	}

	protected void Particle_OnTargetReached(ExplosionParticle particle)
	{
		// Pooled particles are reused; without unsubscribing, a reused one would raise chestCount
		// once per earlier subscription.
		particle.OnTargetReached -= Particle_OnTargetReached;
		chestCount++;
		UpdateChestButton();
		UpdateDescriptionText();
		// Skips the punch while the alert is still tweening, so particles arriving together don't
		// stack punches.
		if (!DOTween.IsTweening(chestAlertObject.transform, false))
		{
			chestAlertObject.transform.DOPunchScale(Vector3.one * 0.5f, 0.5f, 10, 0f);
		}
	}

	private void NextUiItemClickHandler()
	{
		// Ignores further Next clicks until the sequence completes.
		if (isDoingNextClickStuff)
			return;

		isDoingNextClickStuff = true;

		if(setCompleteText != null)
			setCompleteText.gameObject.SetActiveWithCheck(false);

		UpdateChestButton();
		chestButtonSprite.transform.localScale = Vector3.zero;

		var seq = DOTween.Sequence();
		int i;
		for (i = 0; i < chestCustomCreatureParts.Length; ++i)
		{
			ChestCustomCreaturePartUI part = chestCustomCreatureParts[i];
			seq.Insert(0f, part.transform.DOScale(Vector3.zero, 0.3f).SetEase(Ease.InOutSine));
			seq.Insert(0f, part.transform.DOLocalMove(chestButton.transform.localPosition, 0.3f).SetEase(Ease.InOutSine));
		}

		// Appended, so the chest grows back only after the 0.3 s in which all parts shrink into it
		// together.
		seq.Append(chestButtonSprite.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.InOutSine));
		seq.Join(chestButtonGlowSprite.DOToAlpha(chestButtonGlowLoopTween.minAlpha, 0.2f).SetEase(Ease.InOutSine).OnComplete(() =>
		{
			chestButtonGlowLoopTween.StartTween();
		}));

		seq.OnComplete(() =>
		{
			for (i = 0; i < chestCustomCreatureParts.Length; ++i)
			{
				chestCustomCreatureParts[i].gameObject.SetActiveWithCheck(false);
				// Parts end at scale zero; restored so the next chest shows them at full size.
				chestCustomCreatureParts[i].transform.localScale = Vector3.one;
			}
			UpdateDescriptionText();
			chestButtonCollider.enabled = true;
			// Next stays disabled until the following chest's effect finishes.
			nextUiItem.enabled = false;

			isDoingNextClickStuff = false;
		});
	}

	private void ChestButtonClickHandler()
	{
		OpenChest();
	}

	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();
		// Resynced from the stored count each time the popup shows.
		chestCount = GetUnopenedChestCount();
		UpdateChestButton();
		UpdateDescriptionText();
		for (int i = 0; i < chestCustomCreatureParts.Length; i++)
		{
			chestCustomCreatureParts[i].gameObject.SetActiveWithCheck(false);
		}

        if (setCompleteText != null)
            setCompleteText.gameObject.SetActiveWithCheck(false);

		chestButtonCollider.enabled = true;
		nextUiItem.enabled = false;
		openChestBlockCollider.enabled = false;
	}

	private void OpenChest()
	{
		// Both the shown and the stored count must be positive. isOpeningChest blocks re-entry and
		// is cleared only in the effect callback, as are the block collider and the back button.
		if (!isOpeningChest && chestCount > 0 && GetUnopenedChestCount() > 0)
		{
			isOpeningChest = true;
			openChestBlockCollider.enabled = true;
			MonoSingleton<UIManager>.Instance.IsBackButtonEnabled = false;

            if (setCompleteText != null)
				setCompleteText.gameObject.SetActiveWithCheck(false);
			
			// Reset before GiveChestParts so the count read in the effect callback covers only
			// sets this chest completed.
			MonoSingleton<CustomCreatureManager>.Instance.ResetThisChestNewSetCount();

			// Parts are granted and the chest deducted before saving, so the save already holds
			// the result while the effect plays.
			GiveChestParts();
			DeductChest();
			chestCount--;
			MonoSingleton<GameManager>.Instance.SaveGame(saveToServerIfPossible: true);
			chestButton.IsEnabled = false;
			chestButtonCollider.enabled = false;
			chestAlertObject.SetActiveWithCheck(false);
			descriptionText.SetText(string.Empty);
			openChestEffect.PlayEffect(delegate
			{
                if (setCompleteText != null)
                {
                    int newSetCount = MonoSingleton<CustomCreatureManager>.Instance.ThisChestNewSetCount;
                    if (newSetCount > 0)
                    {
                        setCompleteText.SetText(string.Format(Language.Get("ui_text_collection_complete", "Game"), newSetCount));
                        setCompleteText.gameObject.SetActive(true);
                    }
                }

				descriptionText.SetLanguageText("ui_popup_coopchest_text_next", "Game");
                nextUiItem.enabled = true;
				openChestBlockCollider.enabled = false;
				MonoSingleton<UIManager>.Instance.IsBackButtonEnabled = true;
				isOpeningChest = false;
			}, null);
		}
	}

	protected void UpdateChestButton()
	{
		if (chestCount > 0)
		{
			chestButton.IsEnabled = true;
			chestButtonSprite.SetAlpha(1f);
			chestButtonGlowObject.SetActiveWithCheck(true);
		}
		else
		{
			chestButton.IsEnabled = false;
			chestButtonSprite.SetAlpha(0.4f);
			chestButtonGlowObject.SetActiveWithCheck(false);
		}
		UpdateChestAlert();
	}

	protected virtual void UpdateDescriptionText()
	{
		if (chestCount > 0)
		{
			descriptionText.SetLanguageText("ui_popup_coopchest_text_open", "Game");
		}
		else
		{
			descriptionText.SetLanguageText("ui_popup_coopchest_text_empty", "Game");
		}
	}

	protected void UpdateChestAlert()
	{
		if (chestCount > 0)
		{
			chestAlertText.SetText(chestCount.ToString());
			chestAlertObject.gameObject.SetActiveWithCheck(true);
		}
		else
		{
			chestAlertObject.gameObject.SetActiveWithCheck(false);
		}
	}

	protected virtual int GetUnopenedChestCount()
	{
		return MonoSingleton<CoopManager>.Instance.UnopenedChests;
	}

	protected virtual void GiveChestParts()
	{
		// Always three parts, so chestCustomCreatureParts needs at least three entries.
		for (int i = 0; i < 3; i++)
		{
			// Checked before each draw, so the weights can refill partway through one chest.
			if (MonoSingleton<CustomCreatureManager>.Instance.IsDropSetEmpty)
			{
				MonoSingleton<CustomCreatureManager>.Instance.ResetCustomCreaturePartWeights();
			}

			CustomCreaturePartSettings randomCustomCreaturePartSettings = MonoSingleton<CustomCreatureManager>.Instance.GetRandomCustomCreaturePartSettings(MonoSingleton<CustomCreatureManager>.Instance.CurrentLegendaryWeight, MonoSingleton<CustomCreatureManager>.Instance.CurrentRareWeight, MonoSingleton<CustomCreatureManager>.Instance.CurrentCommonWeight);
			MonoSingleton<CustomCreatureManager>.Instance.AcquireNewPart(randomCustomCreaturePartSettings, parseSave: true);
			chestCustomCreatureParts[i].UpdateItem(randomCustomCreaturePartSettings);
		}
	}

	protected virtual void DeductChest()
	{
		MonoSingleton<CoopManager>.Instance.AddChest(-1);
	}

	protected virtual void InitChestIAPItems()
	{
		for (int i = 0; i < MonoSingleton<ShopManager>.Instance.ChestItems.Count; i++)
		{
			// Shop items beyond the UI slots are skipped; slots beyond the shop items stay
			// uninitialized.
			if (chestIAPItemList.HasIndex(i))
			{
				chestIAPItemList[i].Init();
				chestIAPItemList[i].AssignShopItem(MonoSingleton<ShopManager>.Instance.ChestItems[i]);
				chestIAPItemList[i].OnChestPurchased += ChestPurchasedHandler;
			}
		}
	}

	public override void SendToBack()
	{
	}

	public override void BringToFront()
	{
	}
}

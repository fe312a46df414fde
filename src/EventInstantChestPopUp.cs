using System;
using System.Collections.Generic;

using UnityEngine;
using DG.Tweening;

public class EventInstantChestPopUp : PopUp
{
	public Transform chestSpriteTransform;
	public tk2dBaseSprite chestButtonGlowSprite;			// glow sprite
	public AlphaLoopTween chestButtonGlowLoopTween;
	
	public tk2dUIItem uiItem;
	public OpenChestEffect openChestEffect;
	
	public ChestCustomCreaturePartUI[] chestCustomCreatureParts;
	
	public tk2dTextMesh setCompleteText;

    private int totalChestCount = 0;
    private int chestCount = 0;
    private Action<int> completedCallback = null;
    private int rewardIndex;
	private bool isChestOpen = false;
	
	private List<CustomCreaturePartSettings> acquiredChestParts = new List<CustomCreaturePartSettings>();
    
    #region Init
    public override bool Init()
	{
		if (base.Init()) 
		{
			uiItem.OnClick += UiItemClickHandler;
			setCompleteText.gameObject.SetActiveWithCheck(false);

			return true;
		}
		
		return false;
	}
	#endregion
	
	#region UI Events Handling
	/// <summary>
	/// Taps alternate between opening and closing, tracked by isChestOpen.
	/// </summary>
	private void UiItemClickHandler()
	{
		if (isChestOpen == false) 
		{
			OpenChest();
		}
		else 
		{
			CloseChest();
		}
	}
	#endregion

    #region Public
    /// <summary>
    /// Must be called before the popup is shown, because PrepareBeforeShowPopUp copies chestCount
    /// into totalChestCount.
    /// </summary>
    public void Setup(int chestCount, Action<int> completedCallback, int rewardIndex)
    {
        this.chestCount = chestCount;
        this.completedCallback = completedCallback;
        this.rewardIndex = rewardIndex;
    }

    protected override void PrepareBeforeShowPopUp() 
	{
		base.PrepareBeforeShowPopUp();
		
        totalChestCount = chestCount;
		acquiredChestParts.Clear();
		chestSpriteTransform.localScale = Vector3.one;
		
		chestButtonGlowLoopTween.StartTween();
		isChestOpen = false;
		
		// Taps stay blocked until the intro sequence completes and re-enables the item.
		uiItem.enabled = false;
		
		// The chest starts at zero scale so the sequence grows it in.
		chestSpriteTransform.localScale = Vector3.zero;
		if (setCompleteText != null)
			setCompleteText.gameObject.SetActiveWithCheck(false);

		for (int i = 0; i < chestCustomCreatureParts.Length; i++) 
		{
			chestCustomCreatureParts[i].gameObject.SetActiveWithCheck(false);
			chestCustomCreatureParts[i].transform.localScale = Vector3.one;
		}
		
		Sequence mySequence = DOTween.Sequence();

		chestButtonGlowSprite.SetAlpha(0f);
		chestSpriteTransform.localScale = Vector3.zero;

		mySequence.Append(chestSpriteTransform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutCubic));
		mySequence.Join(chestButtonGlowSprite.DOToAlpha(chestButtonGlowLoopTween.minAlpha, 0.2f).SetEase(Ease.OutCubic).OnComplete(() => 
			{
				chestButtonGlowLoopTween.StartTween();
			}));
		mySequence.OnComplete(() => 
			{
				uiItem.enabled = true;
			});
	}
	
	private void OpenChest() 
	{
		if (chestCount > 0) 
		{
			isChestOpen = true;
			uiItem.enabled = false;
			
			setCompleteText.gameObject.SetActive(false);
			
			// Each opening adds three parts to acquiredChestParts. They are handed to
			// AcquireNewPart only after the last chest, so with chestCount 2 all six parts are
			// acquired together.
			GiveChestParts();
            chestCount--;

			if (chestCount <= 0) 
			{
				// finish chest opening
				CustomCreatureManager.Instance.ResetThisChestNewSetCount();
				for (int i = 0; i < acquiredChestParts.Count; i++) 
				{
					CustomCreatureManager.Instance.AcquireNewPart(acquiredChestParts[i]);
				}
				
				// Uses totalChestCount, the count at show time, because chestCount has already
				// dropped to zero here.
				StatisticsManager.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedEventChestsRewarded, totalChestCount);

                if (completedCallback != null)
                    completedCallback(this.rewardIndex);
			}
			
			// Read after the parts were acquired on the final opening.
			if (chestCount <= 0)
			{
				int chestCompleteAmount = CustomCreatureManager.Instance.ThisChestNewSetCount;
	            setCompleteText.SetText(string.Format(Language.Get("ui_text_collection_complete", "Game"), chestCompleteAmount), true);
				setCompleteText.gameObject.SetActive(true);
			}
			
			
			// The next tap, which closes the chest, is allowed only after the effect finishes.
			openChestEffect.PlayEffect(() => {
				uiItem.enabled = true;
			});
		}
	}
	
	private void CloseChest()
	{
		isChestOpen = false;
		uiItem.enabled = false;
		
		chestSpriteTransform.localScale = Vector3.zero;
		
		Sequence mySequence = DOTween.Sequence();
		
		for (int i = 0; i < chestCustomCreatureParts.Length; i++) 
		{
			ChestCustomCreaturePartUI part = chestCustomCreatureParts[i];
			
			mySequence.Insert(0f, part.transform.DOScale(Vector3.zero, 0.3f).SetEase(Ease.OutCubic));
			mySequence.Insert(0f, part.transform.DOLocalMove(chestSpriteTransform.localPosition, 0.3f).SetEase(Ease.OutCubic));
		}

        // If chests remain, the chest pops back in. Otherwise the popup hides once the parts have
        // shrunk.
        if (chestCount > 0)
        {
            mySequence.Append(chestSpriteTransform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutCubic));
            mySequence.Join(chestButtonGlowSprite.DOToAlpha(chestButtonGlowLoopTween.minAlpha, 0.2f).SetEase(Ease.OutCubic).OnComplete(() =>
            {
                chestButtonGlowLoopTween.StartTween();
            }));
        }
        else
        {
            mySequence.AppendCallback(() =>
            {
                HidePopUp(true);
            });
        }

        // Parts are hidden and reset to full scale so the next opening can show them again.
        mySequence.OnComplete(() => 
		{
			for (int i = 0; i < chestCustomCreatureParts.Length; i++) 
			{
				chestCustomCreatureParts[i].gameObject.SetActiveWithCheck(false);
				chestCustomCreatureParts[i].transform.localScale = Vector3.one;
			}
			
			uiItem.enabled = true;
		});
	}

	protected void GiveChestParts()
	{
		// Writes to slots 0 to 2, so chestCustomCreatureParts needs at least three entries.
		for (int i = 0; i < 3; i++) 
		{
			CustomCreaturePartSettings part = CustomCreatureManager.Instance.GetRandomCustomCreaturePartSettings(1, 0, 0);
			
			acquiredChestParts.Add(part);
			
			chestCustomCreatureParts[i].UpdateItem(part);
		}
	}

    #endregion
}

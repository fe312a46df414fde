using System;
using DG.Tweening;
using UnityEngine;

public class ReceiveRewardEffect : VisualEffect
{
  public tk2dUIItem uiItem;
  public tk2dBaseSprite sprite;
  public Transform glowTransform;
  public tk2dSpriteData spriteData1;
  public tk2dSpriteData spriteData2;
  public GameObject shadowObject;
  public GameObject goldRewardObject;
  public GameObject gemRewardObject;
  public GameObject crystalRewardObject;
  public tk2dTextMesh goldRewardText;
  public tk2dTextMesh gemRewardText;
  public tk2dBaseSprite crystalRewardSprite;
  public Transform rewardTextContainer;
  public RewardData rewardData;
  /// <summary>
  /// Taps are ignored until the reveal sequence completes. StopEffect clears this flag, so extra
  /// taps during closing don't restart it.
  /// </summary>
  private bool isWaitingTap;

  /// <summary>
  /// This subscribes once per instance, because Awake runs only once.
  /// </summary>
  private void Awake() => this.uiItem.OnClick += new System.Action(this.UiItemClickHandler);

  private void UiItemClickHandler()
  {
    if (!this.isWaitingTap)
      return;
    this.StopEffect();
  }

  public override void PlayEffect(Action onCompleteHandler, Action onTriggerHandler)
  {
    base.PlayEffect(onCompleteHandler, onTriggerHandler);
    // Reset everything that a previous play may have left visible before the reveal.
    Debug.Log(this.rewardData.type.ToString());
    this.sprite.SetSprite(this.spriteData1);
    this.sprite.transform.localScale = Vector3.zero;
    this.glowTransform.localScale = Vector3.zero;
    this.rewardTextContainer.SetLocalPositionY(10f);
    this.shadowObject.gameObject.SetActiveWithCheck(false);
    this.rewardTextContainer.gameObject.SetActiveWithCheck(false);
    this.goldRewardObject.SetActiveWithCheck(false);
    this.gemRewardObject.SetActiveWithCheck(false);
    this.crystalRewardObject.SetActiveWithCheck(false);
    DOTween.Sequence().Append(this.sprite.transform.DOScale(1f, 0.2f)).Insert(0.1f, this.glowTransform.DOScale(1f, 0.2f)).AppendCallback(() =>
    {
      this.sprite.SetSprite(this.spriteData2);
      this.shadowObject.gameObject.SetActiveWithCheck(true);
      this.rewardTextContainer.gameObject.SetActiveWithCheck(true);
      // rewardData must be the subclass matching its type. GoldByMonster needs GoldRewardData and
      // Crystal needs CrystalRewardData, or the cast yields null.
      switch (this.rewardData.type)
      {
        case RewardItemData.RewardType.GoldByMonster:
          this.goldRewardObject.SetActiveWithCheck(true);
          BigNumber bigValue = new BigNumber((this.rewardData as GoldRewardData).goldAmount);
          this.goldRewardText.SetText(bigValue.ToGameDisplayString(), true);
          // Gold and gem totals are added when the reward is revealed, not when it is dismissed.
          PlayerSystem.Instance.AddDisplayedGold(bigValue);
          break;
        case RewardItemData.RewardType.Gem:
          this.gemRewardObject.SetActiveWithCheck(true);
          this.gemRewardText.SetText(this.rewardData.amount.ToString(), true);
          PlayerSystem.Instance.AddDisplayedGems(this.rewardData.amount);
          break;
        case RewardItemData.RewardType.Crystal:
          this.crystalRewardObject.SetActiveWithCheck(true);
          CrystalData[] crystalDataList = (this.rewardData as CrystalRewardData).crystalDataList;
          // Only the first crystal's sprite is shown, so the list must be non-empty. No displayed
          // total changes for crystals.
          this.crystalRewardSprite.SetSprite(MonoSingleton<CrystalManager>.Instance.GetCrystalSprite(crystalDataList[0]));
          break;
      }
    }).OnComplete<Sequence>(() => this.isWaitingTap = true);
    // The glow spins endlessly. Only the DOKill in StopEffect's completion ends it.
    this.glowTransform.DORotate(new Vector3(0.0f, 0.0f, -180f), 4f, RotateMode.WorldAxisAdd).SetLoops<Tweener>(-1, LoopType.Incremental);
    this.gameObject.SetActive(true);
  }

  public override void StopEffect()
  {
    base.StopEffect();
    // Cleared first so that taps made during the closing animation do nothing.
    this.isWaitingTap = false;
    this.rewardTextContainer.gameObject.SetActiveWithCheck(false);
    this.goldRewardObject.SetActiveWithCheck(false);
    this.gemRewardObject.SetActiveWithCheck(false);
    this.crystalRewardObject.SetActiveWithCheck(false);
    // The trigger fires as closing begins. The complete event waits until both scale-outs finish.
    this.InvokeTriggerEvent();
    DOTween.Sequence().Append(this.sprite.transform.DOScale(0.0f, 0.2f)).Append(this.glowTransform.DOScale(0.0f, 0.2f)).OnComplete(() =>
    {
      this.gameObject.SetActive(false);
      this.glowTransform.DOKill();
      this.rewardTextContainer.DOKill();
      this.InvokeCompleteEvent();
    });
  }
}

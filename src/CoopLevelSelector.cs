using System;
using UnityEngine;
using DG.Tweening;

public class CoopLevelSelector : SpriteButton
{
    private const float LOCKED_ALPHA = 0.7f;

    public tk2dTextMesh monsterHealthText;
    public tk2dTextMesh expText;
    public tk2dBaseSprite levelSprite;
    public ToggleSprite frameToggleSprite;
    public ToggleSprite smallFrameToggleSprite;
    public GameObject selectionFrameObject;
    public GameObject recommendedContainerObject;
    public tk2dBaseSprite lockOverlaySprite;
    public ToggleSprite lockSprite;

    private int selectorLevel;

    public int SelectorLevel
    {
        get { return this.selectorLevel; }
    }

    /// <summary>
    /// Enabled and selection are shown inversely: the selection frame appears only while the
    /// selector is disabled. The exp text is highlighted only while it is enabled.
    /// </summary>
    public override bool IsEnabled
    {
        get
        {
            return base.IsEnabled;
        }
        set
        {
            base.IsEnabled = value;
            this.frameToggleSprite.IsEnabled = value;
            this.smallFrameToggleSprite.IsEnabled = value;
            this.selectionFrameObject.SetActiveWithCheck(!value);

            if (value == true)
            {
                this.expText.color = ColorSettingManager.Instance.uiStatHighlightColor;
            }
            else
            {
                this.expText.color = Color.white;
            }
        }
    }

    public void Init(int level)
    {
        this.selectorLevel = level;
        // Health and exp start as normal co-op monster values; call UpdateMonster(true) afterwards
        // to show boss values.
        this.UpdateMonster(false);

        // The sprite list is zero-based and levels start at 1. A level with no entry keeps its
        // current sprite.
        if (MonoSingleton<SpriteSettingManager>.Instance.coopReptileLevelSpriteList.HasIndex(level - 1))
        {
            this.levelSprite.SetSprite(MonoSingleton<SpriteSettingManager>.Instance.coopReptileLevelSpriteList[level - 1]);    
        }
        
        this.IsEnabled = true;
        this.SetRecommended(false);
    }

    public void UpdateMonster(bool isBoss)
    {
		this.monsterHealthText.SetLanguageFormatText("ui_textformat_hp", "Game", NumberUtils.ToGameDisplayString(FormulaCalculations.CalculateMonsterHealth(this.selectorLevel, isBoss ? Monster.Type.CoopBoss : Monster.Type.CoopNormal)));

		int monsterExp = FormulaCalculations.CalculateMonsterExp(this.selectorLevel, isBoss ? Monster.Type.CoopBoss : Monster.Type.CoopNormal);
		string monsterExpString = monsterExp.ToString ();
		this.expText.SetLanguageFormatText("ui_textformat_exp", "Game", monsterExpString);
    }

    public void SetRecommended(bool isRecommended)
    {
        this.recommendedContainerObject.SetActiveWithCheck(isRecommended);
    }

    public void SetLocked(bool isLocked)
    {
        this.lockOverlaySprite.gameObject.SetActiveWithCheck(isLocked);
        this.lockSprite.gameObject.SetActiveWithCheck(isLocked);
        // The lock sprite stays disabled while locked; the unlock animation enables it.
        this.lockSprite.IsEnabled = false;
    }

    /// <summary>
    /// Timeline: at 0.5 s the lock sprite is enabled and the sound plays. From 0.5 to 1.0 s the
    /// overlay turns white, and from 1.0 to 1.5 s it fades out. From 1.0 to 2.5 s the lock drops
    /// 2000 units and spins three turns (-1080°). Both are hidden at the end.
    /// </summary>
    public void PlayUnlockAnimation()
    {
        Sequence unlockedSequence = DOTween.Sequence();

        unlockedSequence.AppendInterval(0.5f).AppendCallback(delegate()
        {
            this.lockSprite.IsEnabled = true;
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.REPTILE_UNLOCK);
        }).Append(DOTweenUtils.DOToColor(this.lockOverlaySprite, Color.white, 0.5f))
        .Append(DOTweenUtils.DOToAlpha(this.lockOverlaySprite, 0.0f, 0.5f))
        .Insert(1f, this.lockSprite.transform.DOLocalMoveY(-2000, 1.5f, false).SetEase(Ease.InBack, 1.5f))
        .Insert(1f, this.lockSprite.transform.DOLocalRotate(new Vector3(0f, 0f, -1080f), 1.5f, RotateMode.LocalAxisAdd))
        .OnComplete(delegate()
        {
            this.SetLocked(false);
        });
    }
    
}

/*
 * Shows the current idol quest on a menu button: the sprite switches between the quest's empty and
 * full icon, and a glow turns on once five sub-missions are done. Init builds a quest-to-icon
 * lookup, loads the sprite collection, sets the starting icon and subscribes to quest manager
 * events. When a quest is received, the icon resets to empty, a delayed punch-scale plays and the
 * current quest's sub-mission events are subscribed. Each completed sub-mission target then fires
 * a one-shot particle glow and rechecks the five-count threshold, and completing the active quest
 * unsubscribes every sub-mission handler.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class IdolQuestSpriteButton : SpriteButton 
{
    [Space (5)]
    public tk2dSprite buttonSprite;
    public GameObject glowObject;
    public ParticleSystem oneGlowParticleSystem;
    /// <summary>
    /// Copied into iconDictionary by Init. Two entries with the same quest make Dictionary.Add
    /// throw, and so does calling Init a second time.
    /// </summary>
    public List<IdolQuestIconUI> idolQuestList;
    public Dictionary<IdolQuestManager.IdolQuests, IdolQuestIconUI> iconDictionary = new Dictionary<IdolQuestManager.IdolQuests, IdolQuestIconUI>();

    public string idolQuestSpriteCollectionName = "IdolQuest_SpriteCollection";
    tk2dSpriteCollectionData spriteCollection;
    /// <summary>
    /// One flag per quest stops AssignDelegates from adding the same handlers twice. A double
    /// subscription would run GlowOneShot and the threshold check twice for every sub-mission
    /// target.
    /// </summary>
    bool hasAddedGoldenRayDelegate;
    bool hasAddedBurrowerCrabDelegate;
    bool hasAddedMiniCrabDelegate;

    /// <summary>
    /// Set while the punch coroutine is waiting, so a second quest received during that wait does
    /// not start another punch.
    /// </summary>
    bool hasCalledOnObtainEffectRoutine;

    #region Properties
    public override bool IsEnabled 
    {
        set { base.IsEnabled = value; }
        get { return base.IsEnabled; }
    }
    #endregion
    #region Common Functions
    protected override void UIItemClickHandler(tk2dUIItem uiItem)
    {
        base.UIItemClickHandler(uiItem);
    }
    #endregion
    #region Init Functions
    /// <summary>
    /// The dictionary is filled before the early return, but if the last quest is already completed
    /// no sprite collection is loaded and no events are subscribed, so the icon stays as it is.
    /// </summary>
    public void Init()
    {
        foreach (var iconUI in idolQuestList)
        {
            iconDictionary.Add(iconUI.currentIdolQuest, iconUI);
        }
        if (MonoSingleton<IdolQuestManager>.Instance.IsLastIdolQuestCompleted)
        {
            return;
        }
        DebugEx.EditorLog("Init idol quest button");
        spriteCollection = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>(idolQuestSpriteCollectionName);
        if (spriteCollection == null)
        {
            DebugEx.EditorLogError("Error sprite collection data load failed");
        }
        if (MonoSingleton<IdolQuestManager>.Instance.ActiveMainMission != null)
        {
            // Five completed sub-missions count as done. For example, a count of 4 shows the empty
            // icon, while 5 or more shows the full icon with the glow.
            if (MonoSingleton<MissionManager>.Instance.GetIdolEventMissionQuest(MonoSingleton<IdolQuestManager>.Instance.ActiveMainMission.MissionObjective).SubMissionCompletionCount >= 5)
            {
                SwitchIconToComplete();
            }
            else
            {
                SwitchIcon(false);
            }
        }

        AssignDelegates();

        // OnReceiveIdolQuest runs both handlers: the icon reset and the subscription for the newly
        // current quest. OnActiveIdolQuestComplete clears the flags, so a later quest can
        // subscribe again.
        MonoSingleton<IdolQuestManager>.Instance.OnReceiveIdolQuest += InitIconOnQuestObtained;
        MonoSingleton<IdolQuestManager>.Instance.OnReceiveIdolQuest += AssignDelegates;
        MonoSingleton<IdolQuestManager>.Instance.OnActiveIdolQuestComplete += RemoveDelegates;
    }

    /// <summary>
    /// The unused parameter lets the method match OnReceiveIdolQuest. The quest is read from the
    /// manager instead, and any quest outside the three cases, such as None, subscribes nothing.
    /// </summary>
    public void AssignDelegates(IdolQuestManager.IdolQuests receivedQuest = IdolQuestManager.IdolQuests.None)
    {   
        switch (MonoSingleton<IdolQuestManager>.Instance.CurrentIdolQuest)
        {
            case IdolQuestManager.IdolQuests.GoldenRayIdol:
            if(!hasAddedGoldenRayDelegate)
            {
                MonoSingleton<MissionManager>.Instance.goldenRayIdolQuest.OnSubMissionTargetComplete += GlowOneShot;
                MonoSingleton<MissionManager>.Instance.goldenRayIdolQuest.OnSubMissionTargetComplete += CheckIfNeedToSwitchToComplete;
                hasAddedGoldenRayDelegate = true;
            }
            break;

            case IdolQuestManager.IdolQuests.BurrowerCrabIdol:
            if (!hasAddedBurrowerCrabDelegate)
            {
                MonoSingleton<MissionManager>.Instance.burrowerCrabIdolQuest.OnSubMissionTargetComplete += GlowOneShot;
                MonoSingleton<MissionManager>.Instance.burrowerCrabIdolQuest.OnSubMissionTargetComplete += CheckIfNeedToSwitchToComplete;
                hasAddedBurrowerCrabDelegate = true;
            }
            break;

            case IdolQuestManager.IdolQuests.MiniCrabIdol:
            if (!hasAddedMiniCrabDelegate)
            {
                MonoSingleton<MissionManager>.Instance.evmevanMiniCrabIdolQuest.OnSubMissionTargetComplete += GlowOneShot;
                MonoSingleton<MissionManager>.Instance.evmevanMiniCrabIdolQuest.OnSubMissionTargetComplete += CheckIfNeedToSwitchToComplete;
                hasAddedMiniCrabDelegate = true;
            }
            break;
        }
    }

    /// <summary>
    /// Unsubscribes from each quest only if its flag is set and then clears that flag, leaving the
    /// button ready for AssignDelegates to run again.
    /// </summary>
    public void RemoveDelegates()
    {
        if (hasAddedGoldenRayDelegate)
        {
            MonoSingleton<MissionManager>.Instance.goldenRayIdolQuest.OnSubMissionTargetComplete -= GlowOneShot;
            MonoSingleton<MissionManager>.Instance.goldenRayIdolQuest.OnSubMissionTargetComplete -= CheckIfNeedToSwitchToComplete;
            hasAddedGoldenRayDelegate = false;
        }
        if (hasAddedBurrowerCrabDelegate)
        {
            MonoSingleton<MissionManager>.Instance.burrowerCrabIdolQuest.OnSubMissionTargetComplete -= GlowOneShot;
            MonoSingleton<MissionManager>.Instance.burrowerCrabIdolQuest.OnSubMissionTargetComplete -= CheckIfNeedToSwitchToComplete;
            hasAddedBurrowerCrabDelegate = false;
        }
        if (hasAddedMiniCrabDelegate)
        {
            MonoSingleton<MissionManager>.Instance.evmevanMiniCrabIdolQuest.OnSubMissionTargetComplete -= GlowOneShot;
            MonoSingleton<MissionManager>.Instance.evmevanMiniCrabIdolQuest.OnSubMissionTargetComplete -= CheckIfNeedToSwitchToComplete;
            hasAddedMiniCrabDelegate = false;
        }
    }

    public void ActivateGlow(bool active)
    {
        glowObject.SetActiveWithCheck(active);
    }

    public void DisableGlow()
    {
        glowObject.SetActiveWithCheck(false);
    }

    /// <summary>
    /// Stopping first makes the burst restart from its beginning when a new target completes while
    /// the previous burst is still playing.
    /// </summary>
    public void GlowOneShot()
    {
        if (oneGlowParticleSystem.isPlaying)
        {
            oneGlowParticleSystem.Stop();
        }
        oneGlowParticleSystem.Play();
        DebugEx.EditorLog("Glow one shot");
    }

    #endregion

    #region Core Functions

    /// <summary>
    /// Turns off the glow left by a completed quest and shows the new quest's empty sprite. A quest
    /// with no entry in the dictionary keeps the old sprite.
    /// </summary>
    void InitIconOnQuestObtained(IdolQuestManager.IdolQuests currentIdolQuest)
    {
        DisableGlow();
        if(iconDictionary.ContainsKey(currentIdolQuest))
        {
            buttonSprite.SetSprite(spriteCollection, iconDictionary[currentIdolQuest].emptySpriteId);
        }
        if(!hasCalledOnObtainEffectRoutine)
        {
            StartCoroutine(OnObtainEffectRoutine());
        }
    }

    /// <summary>
    /// Waits until the object itself is active and then 1.8 more seconds, so the punch is visible.
    /// The flag clears as soon as the 0.5 second punch starts, not when it ends.
    /// </summary>
    IEnumerator OnObtainEffectRoutine()
    {
        DebugEx.EditorLog("Has called obtain effect routine");
        hasCalledOnObtainEffectRoutine = true;
        yield return new WaitUntil(() => gameObject.activeSelf);
        yield return new WaitForSeconds(1.8f);
        buttonSprite.transform.DOPunchScale(new Vector3(0.5f, 0.5f, 0f), 0.5f, 3, 0.3f);
        hasCalledOnObtainEffectRoutine = false;
        DebugEx.EditorLog("End called obtain effect routine");
    }

    /// <summary>
    /// Uses the same five-count threshold as Init. It only ever switches to the complete state,
    /// never back to empty.
    /// </summary>
    void CheckIfNeedToSwitchToComplete()
    {
        if (MonoSingleton<IdolQuestManager>.Instance.ActiveMainMission != null)
        {
            if (MonoSingleton<MissionManager>.Instance.GetIdolEventMissionQuest(MonoSingleton<IdolQuestManager>.Instance.ActiveMainMission.MissionObjective).SubMissionCompletionCount >= 5)
            {
                SwitchIconToComplete();
            }
        }
    }


    void SwitchIconToComplete()
    {
        SwitchIcon(true);
        ActivateGlow(true);
    }

    /// <summary>
    /// The icon comes from the manager's current quest, not from any argument. A quest missing from
    /// the dictionary leaves the sprite unchanged.
    /// </summary>
    void SwitchIcon(bool complete = false)
    {
        IdolQuestManager.IdolQuests currentIdolQuest = MonoSingleton<IdolQuestManager>.Instance.CurrentIdolQuest;
        if(iconDictionary.ContainsKey(currentIdolQuest))
        {
            if(!complete)
            {
                buttonSprite.SetSprite(spriteCollection, iconDictionary[currentIdolQuest].emptySpriteId);
            }
            else 
            {
                buttonSprite.SetSprite(spriteCollection, iconDictionary[currentIdolQuest].fullSpriteID);
            }
        }
    }
    #endregion
    #region Monobehaviour Callbacks
    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();

    }

    protected virtual void OnDisable()
    {
        hasCalledOnObtainEffectRoutine = false;
    }

    protected virtual void OnDestroy()
    {
        StopCoroutine(OnObtainEffectRoutine());
    }

    #endregion
}

using DG.Tweening;
using UnityEngine;
using System.Diagnostics;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Popup for the active idol quest. It shows one of three content groups, refreshes sub-mission
/// progress, and animates an idol piece for each finished sub-mission before granting that
/// sub-mission's reward.
/// </summary>
public class IdolQuestPopup : PopUp
{
    private const string FORMAT = "{0}/{1}";

    public GameObject goldenRayContent;
    public GameObject burrowerCrabContent;
    public GameObject evmevanMiniCrabContent;

    [Header("Idol Pieces"), Space(5), Header("UI"), Space(2)]
    public IdolPieceEffect idolPieceEffect;					// Idol piece visual effect
    [Space(2)]

    public IdolPiecesUI[] goldenRayIdolPiecesUI;

    public IdolPiecesUI[] burrowerCrabIdolPiecesUI;

    public IdolPiecesUI[] evmevanMiniIdolPiecesUI;


    [Space(2), Header("Sub Mission UI")]
    public IdolSubMissionUI[] goldenRaySubMissionUIList;             // Golden Ray Sub missions

    public IdolSubMissionUI[] burrowerCrabSubMissionUIList;			// Burrower(Red) Crab Sub missions

    public IdolSubMissionUI[] evmevanMiniSubMissionUIList;		// Evmevan Mini Crab Sub missions


    // Key is Main Mission, Value consists of Sub Mission Group (Sub Mission and Reference to Child UI)
    private Dictionary<MissionManager.Objective, IdolEventMissionGroup> idolQuestDict;

    private bool hasAddedGoldenRayDelegates = false;
    private bool hasAddedBurrowerCrabDelegates = false;
    private bool hasAddedMiniCrabDelegates = false;

    private bool hasCalledUpdateIdolPiecesWhileOpenRoutine = false;
    private bool hasCalledUpdateIdolPieceRoutine = false;

    public class IdolEventMissionGroup
    {
        public GameObject contentUI;

        public IdolSubMissionUI[] idolSubMissionUIArr;

        public IdolPiecesUI[] idolPiecesUIArr;

        public Dictionary<MissionManager.Objective, IdolSubMissionUI> subMissionDict;

        /// <summary>
        /// Each row's objective must be unique within the array, since Dictionary.Add throws on a
        /// duplicate key.
        /// </summary>
        public IdolEventMissionGroup(IdolSubMissionUI[] idolSubMissionUIArr, GameObject content = null, IdolPiecesUI[] idolPiecesUIArr = null)
        {
            this.idolSubMissionUIArr = idolSubMissionUIArr;

            subMissionDict = new Dictionary<MissionManager.Objective, IdolSubMissionUI>();

            for(int i = 0; i < idolSubMissionUIArr.Length; ++i)
            {
                subMissionDict.Add(idolSubMissionUIArr[i].objective, idolSubMissionUIArr[i]);
            }

            if(content != null)
            {
                contentUI = content;
            }

            if(idolPiecesUIArr != null)
            {
                this.idolPiecesUIArr = idolPiecesUIArr;
            }

            // Init all
            for(int i = 0; i < idolPiecesUIArr.Length; ++i)
            {
                idolPiecesUIArr[i].Init();
            }
        }

        /// <summary>
        /// Every piece is reset by Init before its active state changes, whether it is shown or
        /// hidden.
        /// </summary>
        public void SetAllIdolPiecesActiveState(bool active)
        {
            for(int i = 0; i < idolPiecesUIArr.Length; ++i)
            {
                idolPiecesUIArr[i].Init();

                idolPiecesUIArr[i].gameObject.SetActive(active);
            }
        }
    }

    /// <summary>
    /// Fills titles and rewards for all three quests, not just the active one. Rows match
    /// subMissionData by index, so each quest needs at least as many data entries as rows, each
    /// with a target and a reward at index 0.
    /// </summary>
    public void InitText()
    {
        IdolEventMission questData = MonoSingleton<MissionManager>.Instance.goldenRayIdolQuest;
        IdolSubMissionUI[] subMissionArr = goldenRaySubMissionUIList;

        for(int j = 0; j < subMissionArr.Length; ++j)
        {
            // The first target is cast to int for display, dropping any fraction.
            subMissionArr[j].UpdateMissionTitleText((int)questData.subMissionData[j].targets[0]);

            // Mission Reward is same as its rewarded idol pieces so could get the information from the missions alone
            subMissionArr[j].UpdateRewardText(questData.subMissionData[j].rewards[0].GetRewardAmount());
        }

        questData = MonoSingleton<MissionManager>.Instance.burrowerCrabIdolQuest;
        subMissionArr = burrowerCrabSubMissionUIList;

        for(int j = 0; j < subMissionArr.Length; ++j)
        {
            subMissionArr[j].UpdateMissionTitleText((int)questData.subMissionData[j].targets[0]);

            // Mission Reward is same as its rewarded idol pieces so could get the information from the missions alone
            subMissionArr[j].UpdateRewardText(questData.subMissionData[j].rewards[0].GetRewardAmount());
        }

        questData = MonoSingleton<MissionManager>.Instance.evmevanMiniCrabIdolQuest;
        subMissionArr = evmevanMiniSubMissionUIList;

        for(int j = 0; j < subMissionArr.Length; ++j)
        {
            subMissionArr[j].UpdateMissionTitleText((int)questData.subMissionData[j].targets[0]);

            // Mission Reward is same as its rewarded idol pieces so could get the information from the missions alone
            subMissionArr[j].UpdateRewardText(questData.subMissionData[j].rewards[0].GetRewardAmount());
        }
    }

    public override bool Init()
	{
		if (base.Init ())
		{
            idolQuestDict = new Dictionary<MissionManager.Objective, IdolEventMissionGroup>();

            // Keys are main-mission objectives. Lookups use the active main mission's objective,
            // so a quest whose objective is not a key gets no progress rows or piece animation.
            idolQuestDict.Add(MissionManager.Objective.GoldenRayFragments, new IdolEventMissionGroup(goldenRaySubMissionUIList, goldenRayContent, goldenRayIdolPiecesUI));

			idolQuestDict.Add(MissionManager.Objective.BurrowerCrabFragments, new IdolEventMissionGroup(burrowerCrabSubMissionUIList, burrowerCrabContent, burrowerCrabIdolPiecesUI));

			idolQuestDict.Add(MissionManager.Objective.MiniCrabFragments, new IdolEventMissionGroup(evmevanMiniSubMissionUIList, evmevanMiniCrabContent, evmevanMiniIdolPiecesUI));

            // Can check in main menu to reduce unnecessary periodic check
            if(!MonoSingleton<IdolQuestManager>.Instance.IsLastIdolQuestCompleted)
            {
                // Multicast delegates run in subscription order, so on a new quest the content is
                // switched before handlers move to that quest.
                MonoSingleton<IdolQuestManager>.Instance.OnReceiveIdolQuest += EnableUIContent;
                MonoSingleton<IdolQuestManager>.Instance.OnReceiveIdolQuest += HandleDelegateSubscription;
            }

            // For loading of games
            if(MonoSingleton<IdolQuestManager>.Instance.IsIdolQuestActive)
            {
                // A quest already active when the game loads gets the same setup a newly received
                // quest would.
                EnableUIContent(MonoSingleton<MissionManager>.Instance.idolQuestActivated);

                HandleDelegateSubscription(MonoSingleton<MissionManager>.Instance.idolQuestActivated);
            }

            InitText();
			return true;
		}
		return false;
	}

    // Ensure that the delegates are called only once in lifetime of the game
    private void HandleDelegateSubscription(IdolQuestManager.IdolQuests currentIdolQuest)
    {
        // At most one quest's handlers are attached at a time. The flags record which ones, so
        // switching quests detaches the others, and receiving the same quest again does not
        // subscribe twice.
        switch(currentIdolQuest)
        {
            case IdolQuestManager.IdolQuests.GoldenRayIdol:
                {
                    if(!hasAddedGoldenRayDelegates)
                    {
                        // The piece handler is added before UpdateUI, so on a sub-mission
                        // completion it is invoked first.
                        MonoSingleton<MissionManager>.Instance.goldenRayIdolQuest.OnSubMissionTargetComplete += UpdateIdolPiecesWhenUiIsOn;
                        MonoSingleton<MissionManager>.Instance.goldenRayIdolQuest.OnSubMissionTargetComplete += UpdateUI;

                        MonoSingleton<IdolQuestManager>.Instance.OnGoldenRayIdolSubUpdate += UpdateUI;

                        hasAddedGoldenRayDelegates = true;
                    }

                    // Remove the delegates of Burrower Crab Sub Missions
                    if(hasAddedBurrowerCrabDelegates)
                    {
                        MonoSingleton<MissionManager>.Instance.burrowerCrabIdolQuest.OnSubMissionTargetComplete -= UpdateIdolPiecesWhenUiIsOn;
                        MonoSingleton<MissionManager>.Instance.burrowerCrabIdolQuest.OnSubMissionTargetComplete -= UpdateUI;

                        MonoSingleton<IdolQuestManager>.Instance.OnBurrowerCrabIdolSubUpdate -= UpdateUI;

                        hasAddedBurrowerCrabDelegates = false;
                    }

                    // Removes the delegates of EvmeVan Mini Crab Sub Missions
                    if(hasAddedMiniCrabDelegates)
                    {
                        MonoSingleton<MissionManager>.Instance.evmevanMiniCrabIdolQuest.OnSubMissionTargetComplete -= UpdateIdolPiecesWhenUiIsOn;
                        MonoSingleton<MissionManager>.Instance.evmevanMiniCrabIdolQuest.OnSubMissionTargetComplete -= UpdateUI;

                        MonoSingleton<IdolQuestManager>.Instance.OnEvmevanMiniCrabIdolSubUpdate -= UpdateUI;

                        hasAddedMiniCrabDelegates = false;
                    }
                }

                break;

            case IdolQuestManager.IdolQuests.BurrowerCrabIdol:
                {
                    if(!hasAddedBurrowerCrabDelegates)
                    {
                        MonoSingleton<MissionManager>.Instance.burrowerCrabIdolQuest.OnSubMissionTargetComplete += UpdateIdolPiecesWhenUiIsOn;
                        MonoSingleton<MissionManager>.Instance.burrowerCrabIdolQuest.OnSubMissionTargetComplete += UpdateUI;

                        MonoSingleton<IdolQuestManager>.Instance.OnBurrowerCrabIdolSubUpdate += UpdateUI;

                        hasAddedBurrowerCrabDelegates = true;
                    }

                    // Remove the delegates of Golden Crab Sub Missions
                    if(hasAddedGoldenRayDelegates)
                    {
                        MonoSingleton<MissionManager>.Instance.goldenRayIdolQuest.OnSubMissionTargetComplete -= UpdateIdolPiecesWhenUiIsOn;
                        MonoSingleton<MissionManager>.Instance.goldenRayIdolQuest.OnSubMissionTargetComplete -= UpdateUI;

                        MonoSingleton<IdolQuestManager>.Instance.OnGoldenRayIdolSubUpdate -= UpdateUI;

                        hasAddedGoldenRayDelegates = false;
                    }

                    // Removes the delegates of EvmeVan Mini Crab Sub Missions
                    if(hasAddedMiniCrabDelegates)
                    {
                        MonoSingleton<MissionManager>.Instance.evmevanMiniCrabIdolQuest.OnSubMissionTargetComplete -= UpdateIdolPiecesWhenUiIsOn;
                        MonoSingleton<MissionManager>.Instance.evmevanMiniCrabIdolQuest.OnSubMissionTargetComplete -= UpdateUI;

                        MonoSingleton<IdolQuestManager>.Instance.OnEvmevanMiniCrabIdolSubUpdate -= UpdateUI;

                        hasAddedMiniCrabDelegates = false;
                    }
                }

                break;

            case IdolQuestManager.IdolQuests.MiniCrabIdol:
                {
                    if(!hasAddedMiniCrabDelegates)
                    {
                        MonoSingleton<MissionManager>.Instance.evmevanMiniCrabIdolQuest.OnSubMissionTargetComplete += UpdateIdolPiecesWhenUiIsOn;
                        MonoSingleton<MissionManager>.Instance.evmevanMiniCrabIdolQuest.OnSubMissionTargetComplete += UpdateUI;

                        MonoSingleton<IdolQuestManager>.Instance.OnEvmevanMiniCrabIdolSubUpdate += UpdateUI;

                        hasAddedMiniCrabDelegates = true;
                    }

                    // Removes the delegates of Burrower Crab Sub Missions
                    if(hasAddedBurrowerCrabDelegates)
                    {
                        MonoSingleton<MissionManager>.Instance.burrowerCrabIdolQuest.OnSubMissionTargetComplete -= UpdateIdolPiecesWhenUiIsOn;
                        MonoSingleton<MissionManager>.Instance.burrowerCrabIdolQuest.OnSubMissionTargetComplete -= UpdateUI;

                        MonoSingleton<IdolQuestManager>.Instance.OnBurrowerCrabIdolSubUpdate -= UpdateUI;

                        hasAddedBurrowerCrabDelegates = false;
                    }

                    // Remove the delegates of Golden Ray Missions
                    if(hasAddedGoldenRayDelegates)
                    {
                        MonoSingleton<MissionManager>.Instance.goldenRayIdolQuest.OnSubMissionTargetComplete -= UpdateIdolPiecesWhenUiIsOn;
                        MonoSingleton<MissionManager>.Instance.goldenRayIdolQuest.OnSubMissionTargetComplete -= UpdateUI;

                        MonoSingleton<IdolQuestManager>.Instance.OnGoldenRayIdolSubUpdate -= UpdateUI;

                        hasAddedGoldenRayDelegates = false;
                    }
                }

                break;
        }
    }

    /// <summary>
    /// Pieces for completed sub-missions are shown. The rest are hidden and placed on their mission
    /// icon, ready for the animation. MissionList[i] pairs with piece i and row i, so both arrays
    /// must be at least MissionList.Count long.
    /// </summary>
    private void InitIdolPieces()
    {
        IdolEventMission currentQuest = MonoSingleton<MissionManager>.Instance.GetIdolEventMissionQuest(MonoSingleton<IdolQuestManager>.Instance.ActiveMainMission.MissionObjective);

        MissionManager.Objective objective = currentQuest.MainMission.MissionObjective;

        if(idolQuestDict.ContainsKey(objective))
        {
            IdolPiecesUI[] idolPiecesUIArr = idolQuestDict[objective].idolPiecesUIArr;
            IdolSubMissionUI[] idolSubMissionUIArr = idolQuestDict[objective].idolSubMissionUIArr;

            for(int i = 0; i < currentQuest.MissionList.Count; i++)
            {
                // The icon is looked up by the sub-mission's objective, so its objective must be a
                // key in subMissionDict.
                idolPiecesUIArr[i].missionSpriteIcon = idolQuestDict[currentQuest.MainMission.MissionObjective].subMissionDict[currentQuest.MissionList[i].MissionObjective].missionIcon;

                if(currentQuest.MissionList[i].IsMissionComplete)
                {
                    // Move the sprite on top of the idol so it will glow
                    idolPiecesUIArr[i].gameObject.SetActiveWithCheck(true);
                    idolSubMissionUIArr[i].DisableRewardContents();
                }
                else
                {
                    idolPiecesUIArr[i].gameObject.SetActiveWithCheck(false);
                    // Only x and y come from the icon; the piece keeps its own z.
                    idolPiecesUIArr[i].transform.position = new Vector3(idolPiecesUIArr[i].missionSpriteIcon.transform.position.x, idolPiecesUIArr[i].missionSpriteIcon.transform.position.y, idolPiecesUIArr[i].transform.position.z);

                    idolSubMissionUIArr[i].EnableRewardContents();
                }
            }
        }
    }

    /// <summary>
    /// None falls back to the manager's current quest. Any other unlisted value leaves all content
    /// as it is, but rows and pieces are still refreshed.
    /// </summary>
    private void EnableUIContent(IdolQuestManager.IdolQuests currentIdolQuest)
    {
        if(currentIdolQuest == IdolQuestManager.IdolQuests.None)
        {
            currentIdolQuest = MonoSingleton<IdolQuestManager>.Instance.CurrentIdolQuest;
        }

        switch(currentIdolQuest)
        {
            case IdolQuestManager.IdolQuests.GoldenRayIdol:
                {
                    goldenRayContent.SetActive(true);
                    burrowerCrabContent.SetActive(false);
                    evmevanMiniCrabContent.SetActive(false);
                }

                break;

            case IdolQuestManager.IdolQuests.BurrowerCrabIdol:
                {
                    goldenRayContent.SetActive(false);
                    burrowerCrabContent.SetActive(true);
                    evmevanMiniCrabContent.SetActive(false);
                }

                break;

            case IdolQuestManager.IdolQuests.MiniCrabIdol:
                {
                    goldenRayContent.SetActive(false);
                    burrowerCrabContent.SetActive(false);
                    evmevanMiniCrabContent.SetActive(true);
                }

                break;
        }

        // UpdateUI does nothing while the popup is inactive, but InitIdolPieces always runs.
        UpdateUI();

        InitIdolPieces();
    }

    private void UpdateUI()
    {
        UpdateUIHandler();
    }

    /// <summary>
    /// bypassCheck lets the rows refresh while the popup is still inactive before showing.
    /// Event-driven calls skip a hidden popup, which is refreshed on show instead. Objectives that
    /// are not keys are ignored.
    /// </summary>
    private void UpdateUIHandler(bool bypassCheck = false)
    {
        if(MonoSingleton<IdolQuestManager>.Instance.ActiveMainMission == null)
        {
            return;
        }

        if(!gameObject.activeSelf && !bypassCheck)
        {
            return;
        }

        MissionManager.Objective objective = MonoSingleton<IdolQuestManager>.Instance.ActiveMainMission.MissionObjective;

        IdolEventMission idolMission = MonoSingleton<MissionManager>.Instance.GetIdolEventMissionQuest(objective);

        IdolSubMissionUI[] idolSubMissionUIArr = null;

        if(idolQuestDict.ContainsKey(objective))
        {
            idolSubMissionUIArr = idolQuestDict[objective].idolSubMissionUIArr;

            if(idolSubMissionUIArr == null)
            {
                UnityEngine.Debug.LogError("Idol SubMission UI is null, Objective is " + objective.ToString());

                return;
            }

            for(int i = 0; i < idolSubMissionUIArr.Length; ++i)
            {
                // Each row fetches its sub-mission by objective, so row order need not follow
                // MissionList.
                idolSubMissionUIArr[i].UpdateProgress(idolMission.ObjectiveToSubMission(idolSubMissionUIArr[i].objective));
            }
        }
    }

    private void UpdateIdolPiecesWhenUiIsOn()
    {
        if(MonoSingleton<IdolQuestManager>.Instance.ActiveMainMission == null)
        {
            return;
        }

        if(!gameObject.activeSelf)
        {
            return;
        }

        // The running routine re-checks progress, so a completion that arrives while it runs does
        // not start a second one.
        if(!hasCalledUpdateIdolPiecesWhileOpenRoutine)
        {
            StartCoroutine(UpdateIdolPiecesWhileOpenRoutine());
        }
    }

    /// <summary>
    /// A piece is pending when more sub-missions are complete than main progress counts, or when
    /// the main target is met but the main mission is not yet completed. For example, 2
    /// sub-missions done with progress at 1 means one piece to animate.
    /// </summary>
    private void UpdateIdolPiecesHandler(bool bypassCheck = false)
    {
        if(MonoSingleton<IdolQuestManager>.Instance.ActiveMainMission == null)
        {
            return;
        }

        if(!gameObject.activeSelf && !bypassCheck)
        {
            return;
        }

        IdolEventMission idolMission = MonoSingleton<MissionManager>.Instance.GetIdolEventMissionQuest(MonoSingleton<IdolQuestManager>.Instance.ActiveMainMission.MissionObjective);

        // Check if the sub missions are complete but the popup of the sub missions didnt show
        if(idolMission.MainMission.IsMissionComplete)
        {
            return;
        }

        // Play the idol piece animation
        if(idolMission.SubMissionCompletionCount > idolMission.MainMission.CurrentProgress || idolMission.MainMission.IsTargetComplete)
        {
            if(!hasCalledUpdateIdolPieceRoutine)
            {
                StartCoroutine(UpdateIdolPieceRoutine());
            }
        }

        return;
    }

    /// <summary>
    /// This is the same pending check as UpdateIdolPiecesHandler, but it waits for the piece
    /// routine. The flag clears only after that routine and a 0.1 s pause, so events arriving
    /// meanwhile start nothing new.
    /// </summary>
    private IEnumerator UpdateIdolPiecesWhileOpenRoutine()
    {
        hasCalledUpdateIdolPiecesWhileOpenRoutine = true;

        IdolEventMission idolMission = MonoSingleton<MissionManager>.Instance.GetIdolEventMissionQuest(MonoSingleton<IdolQuestManager>.Instance.ActiveMainMission.MissionObjective);

        // Check if the sub missions are complete but the popup of the sub missions didnt show
        if(!idolMission.MainMission.IsMissionComplete)
        {
            // Play the idol piece animation
            if(idolMission.SubMissionCompletionCount > idolMission.MainMission.CurrentProgress || idolMission.MainMission.IsTargetComplete)
            {
                if(!hasCalledUpdateIdolPieceRoutine)
                {
                    yield return UpdateIdolPieceRoutine();
                }
            }
        }

        // Delay it just a little
        yield return new WaitForSeconds(0.1f);

        hasCalledUpdateIdolPiecesWhileOpenRoutine = false;

        yield break;
    }

    /// <summary>
    /// Buttons stay disabled for the whole run. Each pass takes the first sub-mission whose target
    /// is met but which is not yet completed, grants its first reward, completes it, animates its
    /// piece, and then advances the main mission by 1. The loop ends when main progress equals the
    /// sub-mission completion count. For example, with 3 sub-missions done and progress at 1, it
    /// makes two passes.
    /// </summary>
    private IEnumerator UpdateIdolPieceRoutine()
	{
        IdolEventMission idolMission;
        int missionIndex;

        hasCalledUpdateIdolPieceRoutine = true;

        DisableButtons();

        idolMission = MonoSingleton<MissionManager>.Instance.GetIdolEventMissionQuest(MonoSingleton<IdolQuestManager>.Instance.ActiveMainMission.MissionObjective);

        bool hasSubMissionsComplete = true;

        while(idolMission.SubMissionCompletionCount > idolMission.MainMission.CurrentProgress)
        {
			if(idolQuestDict.ContainsKey(idolMission.MainMission.MissionObjective))
			{
				missionIndex = -1;

				for (int i = 0; i < idolMission.MissionList.Count; ++i)
				{
					if (idolMission.MissionList[i].IsTargetComplete && !idolMission.MissionList[i].IsMissionComplete)
					{
						missionIndex = i;

                        // The reward is granted and the sub-mission completed before animating, so
                        // the next pass's search skips it and picks the next one.
                        MonoSingleton<RewardManager>.Instance.GiveReward(idolMission.MissionList[missionIndex].Rewards[0]);
                        idolMission.MissionList[missionIndex].Complete();

                        break;
					}
				}

                // Skip the animation when there are no mission completed
                if(missionIndex == -1)
                {
                    hasSubMissionsComplete = false;
                }
                else
                {
                    // Update the idol piece
                    IdolPiecesUI idolPiece = idolQuestDict[idolMission.MainMission.MissionObjective].idolPiecesUIArr[missionIndex];

                    // Copying the icon's scale can change the flip, so the flips read here are set
                    // again after the copy. The scale tween targets ±1 per axis, so the piece ends
                    // at unit size with the same flip.
                    int xDirAdjust = 1;

                    if(idolPiece.idolPieceSprite.FlipX)
                    {
                        xDirAdjust = -1;
                    }

                    int yDirAdjust = 1;

                    if(idolPiece.idolPieceSprite.FlipY)
                    {
                        yDirAdjust = -1;
                    }

                    idolPiece.idolPieceSprite.scale = idolPiece.missionSpriteIcon.scale;
                    idolPiece.idolPieceSprite.FlipX = (xDirAdjust == -1 ? true : false);
                    idolPiece.idolPieceSprite.FlipY = (yDirAdjust == -1 ? true : false);

                    idolPiece.gameObject.SetActive(true);

                    yield return new WaitForSeconds(0.3f);

                    idolPieceEffect.PlayEffect(idolPiece.transform);

                    float moveDuration = 2f;

                    MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.BUY_GEM, false, 1f);

                    // SetEase on a sequence eases its whole timeline. With moveDuration 2: scale
                    // runs 0–0.2 s, move runs 0.2–2.2 s, emission stops at 1.9 s, the collect
                    // sound plays at 2.1 s, and the punch runs 2.3–2.6 s, so the sequence lasts
                    // 2.6 s.
                    Sequence idolPieceSequence = DOTween.Sequence()
                        .Insert(0f, DOTweenUtils.DOToScale(idolPiece.idolPieceSprite, new Vector3(xDirAdjust, yDirAdjust, 0f), 0.2f))
                        .Insert(0.2f, idolPiece.transform.DOLocalMove(new Vector3(idolPiece.TargetPosition.x, idolPiece.TargetPosition.y, 0f), moveDuration, false))
                        .SetEase(Ease.InOutCubic)
                        .Insert(moveDuration + 0.3f, idolPiece.transform.DOPunchScale(new Vector3(0.3f, 0.3f, 0f), 0.3f, 3, 0.3f))
                        .InsertCallback(moveDuration * 0.95f, () => idolPieceEffect.StopAllEmission())
                        .InsertCallback(moveDuration * 1.05f, () => MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.COLLECT_ACHIEVEMENT, false, 1f));

                    yield return idolPieceSequence.WaitForCompletion();

                    // The gravity effect starts at the piece's final x/y at z -5. Its amount is
                    // the sub-mission's first reward amount cast to int.
                    MonoSingleton<UIManager>.Instance.ShowReceiveRewardGravityEffect((int)idolMission.MissionList[missionIndex].Rewards[0].amount, 50, null, 0, 0, 0, null, new Vector3(idolPiece.transform.position.x, idolPiece.transform.position.y, -5f));

                    // Disable the UI contents and the reward contents
                    if(idolQuestDict.ContainsKey(idolMission.MainMission.MissionObjective))
                    {
                        IdolSubMission​UI idolSubMission = idolQuestDict[idolMission.MainMission.MissionObjective].idolSubMissionUIArr[missionIndex];

                        idolSubMission.DisableRewardContents();
                    }
                }
			}
			else
			{
				break;
			}

			MonoSingleton<MissionManager>.Instance.TriggerMissionObjective(idolMission.MainMission.MissionObjective, 1);
        }

        EnableButtons();

        // Only complete the quest if the main mission is complete as well
        if(idolMission.MainMission.IsTargetComplete)
        {
            if(hasSubMissionsComplete)
            {
                yield return new WaitForSeconds(0.6f);
            }

            // Complete the Quest after a timer
            MonoSingleton<IdolQuestManager>.Instance.CompleteQuest();
        }

        // Runs after every pass of this routine, even when nothing animated, so rewards and
        // completions given above are saved.
        MonoSingleton<GameManager>.Instance.SaveGame(true);

        hasCalledUpdateIdolPieceRoutine = false;

        yield break;
    }

    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();

        // The popup is still inactive here, so the check must be bypassed.
        UpdateUIHandler(true);
    }

    public override void ShowPopUp(bool isSilent = false)
    {
        base.ShowPopUp(isSilent);

        // Pieces earned while the popup was closed start animating when it is shown.
        UpdateIdolPiecesHandler(true);
    }

	private void DoDebug()
	{
        MissionManager.Mission idolMission = MonoSingleton<IdolQuestManager>.Instance.ActiveMainMission;

        DebugEx.EditorLogFormat("Current Idol Quest : {0}\tState : {1}\tCurrent Progress : {2}/{3}", idolMission.MissionObjective.ToString(), (idolMission.IsMissionComplete ? "Complete" : "Ongoing"), idolMission.CurrentProgress, idolMission.Target);
	}
}

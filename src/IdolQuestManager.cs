using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The active quest is kept in MissionManager.idolQuestActivated. This class reads and writes it
/// there rather than holding its own copy.
/// </summary>
public class IdolQuestManager : MonoSingleton<IdolQuestManager> {
	#region SaveData
	public class IdolQuestSaveData {
		public MissionSaveData mainMission;
		public MissionSaveData[] subMissions;
	}

	public class IdolQuestManagerSaveData {
		public IdolQuestManager.IdolQuestSaveData GoldenRayIdolMission;
		public IdolQuestManager.IdolQuestSaveData BurrowerCrabIdolMission;
		public IdolQuestManager.IdolQuestSaveData EvmevanMiniCrabIdolMission;
	}
	#endregion

	#region IdolEventMission
	public enum IdolQuests {
		None,
		GoldenRayIdol,
		BurrowerCrabIdol,
		MiniCrabIdol
	}

	public event Action OnGoldenRayIdolSubUpdate;
	public event Action OnBurrowerCrabIdolSubUpdate;
	public event Action OnEvmevanMiniCrabIdolSubUpdate;

	public event Action OnActiveIdolQuestComplete;
	public event Action OnActiveSubMissionComplete;

	public event Action<IdolQuests> OnReceiveIdolQuest;

	bool hasCompletedAllIdolMission = false;

	#region Idol Event Mission properties

	public bool IsIdolQuestActive {
		get {
			return CurrentIdolQuest != IdolQuests.None;
		}
	}
	public IdolQuests CurrentIdolQuest {
		get {
			return MonoSingleton<MissionManager>.Instance.idolQuestActivated;
		}
	}
	public MissionManager.Mission ActiveMainMission {
		get {
			switch(CurrentIdolQuest) {
				case IdolQuests.GoldenRayIdol:
					return MonoSingleton<MissionManager>.Instance.goldenRayIdolQuest.MainMission;
				case IdolQuests.BurrowerCrabIdol:
					return MonoSingleton<MissionManager>.Instance.burrowerCrabIdolQuest.MainMission;
				case IdolQuests.MiniCrabIdol:
					return MonoSingleton<MissionManager>.Instance.evmevanMiniCrabIdolQuest.MainMission;
			}
			return null;
		}
	}
	/// <summary>
	/// Stays false until InitQuest has run. The mini crab quest is the last one handed out, so its
	/// completion is taken as all quests done.
	/// </summary>
	public bool IsLastIdolQuestCompleted {
		get {
			if(!dataLoaded) {
				return false;
			}

			if(MonoSingleton<MissionManager>.Instance.evmevanMiniCrabIdolQuest.MainMission.IsMissionComplete) {
				return true;
			} else {
				return false;
			}
		}
	}
	bool isInitialized = false;
	#endregion

	bool dataLoaded = false;
	bool hasCalledCompleteQuestRoutine = false;
	bool hasPlacedRayTracker = false;
	bool hasPlacedBurrowerTracker = false;
	bool hasPlacedMiniCrabTracker = false;

	#region Functions
	/// <summary>
	/// Hooks the drop check to monster deaths only once. The tracker flags are reset only here.
	/// </summary>
	public void Initialize() {
		if(isInitialized) {
			return;
		}
		hasPlacedRayTracker = false;
		hasPlacedBurrowerTracker = false;
		hasPlacedMiniCrabTracker = false;

		MonsterSystem.Instance.OnMonsterDied += DropIdolQuestIfEligible;
		isInitialized = true;
	}

	/// <summary>
	/// The data must be loaded before this runs, because IsLastIdolQuestCompleted reads false until
	/// dataLoaded is set.
	/// </summary>
	public void InitQuest() {
		dataLoaded = true;

		if(IsLastIdolQuestCompleted) {
			MonsterSystem.Instance.OnMonsterDied -= DropIdolQuestIfEligible;
		}

		// An unfinished active quest has its missions registered again. A finished one is cleared
		// instead. A value outside the enum returns before the button refresh.
		if(CurrentIdolQuest != IdolQuests.None) {
			IdolEventMission activeIdolEvent = null;
			switch(CurrentIdolQuest) {
				case IdolQuests.GoldenRayIdol:
					activeIdolEvent = MonoSingleton<MissionManager>.Instance.goldenRayIdolQuest;
					break;
				case IdolQuests.BurrowerCrabIdol:
					activeIdolEvent = MonoSingleton<MissionManager>.Instance.burrowerCrabIdolQuest;
					break;
				case IdolQuests.MiniCrabIdol:
					activeIdolEvent = MonoSingleton<MissionManager>.Instance.evmevanMiniCrabIdolQuest;
					break;
				default:
					return;
			}
			if(!activeIdolEvent.MainMission.IsMissionComplete) {
				MonoSingleton<MissionManager>.Instance.RegisterMission(activeIdolEvent.MainMission);
				activeIdolEvent.RegisterAllSubMission();
				TrackQuest(activeIdolEvent.MainMission);
			} else {
				MonoSingleton<MissionManager>.Instance.idolQuestActivated = IdolQuests.None;
			}
		}

		MonoSingleton<GameManager>.Instance.CheckIdolQuestButton();

	}

	/// <summary>
	/// Co-op and daily boss kills never drop a quest, and nothing drops while a quest is active.
	/// </summary>
	public void DropIdolQuestIfEligible(Monster monster) {
		if(monster.type == Monster.Type.CoopBoss || monster.type == Monster.Type.CoopNormal || monster.type == Monster.Type.DailyBoss) {
			return;
		}

		if(IsIdolQuestActive) {
			return;
		}

		// Before the first prestige the golden ray quest needs Progress from 50 to 449. At 450 or
		// more the burrower quest is given even if golden ray is unfinished, and below 50 nothing
		// drops. For example, Progress 120 gives GoldenRay and 500 gives BurrowerCrab.
		if(PlayerSystem.Instance.PrestigeCount == 0) {
			if(!MonoSingleton<MissionManager>.Instance.goldenRayIdolQuest.MainMission.IsMissionComplete) {
				if((int)PlayerSystem.Instance.Progress >= 50 && (int)PlayerSystem.Instance.Progress < 450) {
					MonoSingleton<MissionManager>.Instance.idolQuestActivated = IdolQuests.GoldenRayIdol;
					ReceiveIdolQuestHandler(CurrentIdolQuest);
				} else if((int)PlayerSystem.Instance.Progress >= 450 && !MonoSingleton<MissionManager>.Instance.burrowerCrabIdolQuest.MainMission.IsMissionComplete) {
					MonoSingleton<MissionManager>.Instance.idolQuestActivated = IdolQuests.BurrowerCrabIdol;
					ReceiveIdolQuestHandler(CurrentIdolQuest);
				}
			} else if(!MonoSingleton<MissionManager>.Instance.burrowerCrabIdolQuest.MainMission.IsMissionComplete) {
				MonoSingleton<MissionManager>.Instance.idolQuestActivated = IdolQuests.BurrowerCrabIdol;
				ReceiveIdolQuestHandler(CurrentIdolQuest);
			} else if(!MonoSingleton<MissionManager>.Instance.evmevanMiniCrabIdolQuest.MainMission.IsMissionComplete) {
				MonoSingleton<MissionManager>.Instance.idolQuestActivated = IdolQuests.MiniCrabIdol;
				ReceiveIdolQuestHandler(CurrentIdolQuest);
			}
		} else {
			// After prestige the burrower quest drops only once golden ray is done. While golden
			// ray is unfinished, only the mini crab quest can drop.
			if(MonoSingleton<MissionManager>.Instance.goldenRayIdolQuest.MainMission.IsMissionComplete) {
				if(!MonoSingleton<MissionManager>.Instance.burrowerCrabIdolQuest.MainMission.IsMissionComplete) {
					MonoSingleton<MissionManager>.Instance.idolQuestActivated = IdolQuests.BurrowerCrabIdol;
					ReceiveIdolQuestHandler(CurrentIdolQuest);
				} else if(!MonoSingleton<MissionManager>.Instance.evmevanMiniCrabIdolQuest.MainMission.IsMissionComplete) {
					MonoSingleton<MissionManager>.Instance.idolQuestActivated = IdolQuests.MiniCrabIdol;
					ReceiveIdolQuestHandler(CurrentIdolQuest);
				}
			} else if(!MonoSingleton<MissionManager>.Instance.evmevanMiniCrabIdolQuest.MainMission.IsMissionComplete) {
				MonoSingleton<MissionManager>.Instance.idolQuestActivated = IdolQuests.MiniCrabIdol;
				ReceiveIdolQuestHandler(CurrentIdolQuest);
			}
		}
	}

	/// <summary>
	/// Tracking, crab-level sync, setting the active quest and a forced save all happen before the
	/// effect. Missions are registered with MissionManager only when the effect reaches its
	/// waypoint.
	/// </summary>
	void ReceiveIdolQuestHandler(IdolQuests currentIdolQuest) {
		if(currentIdolQuest == IdolQuests.None) {
			return;
		}

		IdolEventMission idolEvent = null;
		EffectsManager.Effects effect = EffectsManager.Effects.IdolQuestObtain_GoldenRay;
		string idolName = null;

		switch(currentIdolQuest) {
			case IdolQuests.GoldenRayIdol:
				idolEvent = MonoSingleton<MissionManager>.Instance.goldenRayIdolQuest;
				effect = EffectsManager.Effects.IdolQuestObtain_GoldenRay;
				idolName = "GoldenRay";
				break;
			case IdolQuests.BurrowerCrabIdol:
				idolEvent = MonoSingleton<MissionManager>.Instance.burrowerCrabIdolQuest;
				effect = EffectsManager.Effects.IdolQuestObtain_BurrowerCrab;
				idolName = "BurrowCrab";
				break;
			case IdolQuests.MiniCrabIdol:
				idolEvent = MonoSingleton<MissionManager>.Instance.evmevanMiniCrabIdolQuest;
				effect = EffectsManager.Effects.IdolQuestObtain_MiniCrab;
				idolName = "MiniCrab";
				break;
		}
		if(idolEvent != null) {
			TrackQuest(idolEvent.MainMission);
			InitializeMissionValues(idolEvent.MissionList);
			MonoSingleton<MissionManager>.Instance.idolQuestActivated = currentIdolQuest;

			MonoSingleton<GameManager>.Instance.SaveGame(isForced: true);

			MonoSingleton<EffectsManager>.Instance.PlayEffect(effect, onAnimationWaypointReachedCallback: () => {
				idolEvent.RegisterAllMissions();
				MonoSingleton<GameManager>.Instance.CheckIdolQuestButton();
			});

			AnalyticsManager.SendDesignEvent("Missions:IdolQuest:" + idolName + ":Start");
		}

		// Raised even when the quest value matched no case.
		OnReceiveIdolQuest?.Invoke(CurrentIdolQuest);
	}

	public void CompleteQuest() {
		if(CurrentIdolQuest == IdolQuests.None) {
			return;
		}

		// The flag is cleared as soon as the effect has started, not when its waypoint callback
		// runs.
		if(!hasCalledCompleteQuestRoutine) {
			StartCoroutine(CompleteQuestRoutine());
		}
	}

	public IEnumerator CompleteQuestRoutine() {
		hasCalledCompleteQuestRoutine = true;
		MonoSingleton<PopUpManager>.Instance.GetPopUp(PopUpManager.PopUpType.IDOLQUEST).DisableButtons();
		MonoSingleton<PopUpManager>.Instance.HidePopUp(PopUpManager.PopUpType.IDOLQUEST, true);
		// Waits for the quest popup to be fully hidden, then pauses 0.5 s before the effect.
		yield return new WaitUntil(() => {
			return !MonoSingleton<PopUpManager>.Instance.GetPopUp(PopUpManager.PopUpType.IDOLQUEST).gameObject.activeSelf;
		});
		yield return new WaitForSeconds(0.5f);
		EffectsManager.Effects effect = EffectsManager.Effects.IdolQuestObtain_GoldenRay;

		switch(CurrentIdolQuest) {
			case IdolQuests.GoldenRayIdol:
				effect = EffectsManager.Effects.IdolQuestComplete_GoldenRay;
				break;
			case IdolQuests.BurrowerCrabIdol:
				effect = EffectsManager.Effects.IdolQuestComplete_BurrowerCrab;
				break;
			case IdolQuests.MiniCrabIdol:
				effect = EffectsManager.Effects.IdolQuestComplete_MiniCrab;
				break;
		}

		// Reward, completion, unregistering, clearing the active quest and the save all run in the
		// waypoint callback. CurrentIdolQuest is read there, so it must still hold the finished
		// quest at that moment.
		MonoSingleton<EffectsManager>.Instance.PlayEffect(effect, onAnimationWaypointReachedCallback: () => {
			string IdolName = null;
			IdolEventMission completedIdolEvent = null;
			switch(CurrentIdolQuest) {
				case IdolQuests.GoldenRayIdol:
					completedIdolEvent = MonoSingleton<MissionManager>.Instance.goldenRayIdolQuest;
					MonoSingleton<PowerUpManager>.Instance.massiveGoldSpecialPowerUp.Activate();
					IdolName = "GoldenRay";
					break;
				case IdolQuests.BurrowerCrabIdol:
					completedIdolEvent = MonoSingleton<MissionManager>.Instance.burrowerCrabIdolQuest;
					MonoSingleton<PowerUpManager>.Instance.burrowCrabSpecialPowerUp.Activate();
					IdolName = "BurrowCrab";
					break;
				case IdolQuests.MiniCrabIdol:
					completedIdolEvent = MonoSingleton<MissionManager>.Instance.evmevanMiniCrabIdolQuest;
					SpecialCreatureSystem.Instance.UnlockCreatureSlot(SpecialCreatureSystem.CreatureType.MiniEvmevanCrab);
					MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.BabyCrabUnlocked);
					IdolName = "MiniCrab";
					break;
			}
			completedIdolEvent.MainMission.Complete();
			MonoSingleton<MissionManager>.Instance.UnregisterMission(completedIdolEvent.MainMission);
			MonoSingleton<MissionManager>.Instance.idolQuestActivated = IdolQuests.None;
			MonoSingleton<GameManager>.Instance.SaveGame(true);
			MonoSingleton<GameManager>.Instance.CheckIdolQuestButton();
			MonoSingleton<PopUpManager>.Instance.GetPopUp(PopUpManager.PopUpType.IDOLQUEST).EnableButtons();

			AnalyticsManager.SendDesignEvent("Missions:IdolQuest:" + IdolName + ":Complete");
		});
		MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.CHEST_BURST);

		hasCalledCompleteQuestRoutine = false;
	}

	/// <summary>
	/// Adds the completion handler to each kind of main mission at most once per session.
	/// Objectives outside the three idol fragments are ignored.
	/// </summary>
	public void TrackQuest(MissionManager.Mission mainMission) {
		switch(mainMission.MissionObjective) {
			case MissionManager.Objective.GoldenRayFragments:
				if(hasPlacedRayTracker) {
					return;
				}
				mainMission.OnTargetComplete += () => {
					OnActiveIdolQuestComplete?.Invoke();
				};
				hasPlacedRayTracker = true;
				break;
			case MissionManager.Objective.BurrowerCrabFragments:
				if(hasPlacedBurrowerTracker) {
					return;
				}
				mainMission.OnTargetComplete += () => {
					OnActiveIdolQuestComplete?.Invoke();
				};
				hasPlacedBurrowerTracker = true;
				break;
			case MissionManager.Objective.MiniCrabFragments:
				if(hasPlacedMiniCrabTracker) {
					return;
				}
				mainMission.OnTargetComplete += () => {
					OnActiveIdolQuestComplete?.Invoke();
				};
				hasPlacedMiniCrabTracker = true;
				break;
		}
	}

	/// <summary>
	/// Every registered sub-mission calls this on each progress change. Only the active quest's
	/// event is raised.
	/// </summary>
	public void CallActionDelegates() {
		switch(CurrentIdolQuest) {
			case IdolQuests.GoldenRayIdol:
				OnGoldenRayIdolSubUpdate?.Invoke();
				break;
			case IdolQuests.BurrowerCrabIdol:
				OnBurrowerCrabIdolSubUpdate?.Invoke();
				break;
			case IdolQuests.MiniCrabIdol:
				OnEvmevanMiniCrabIdolSubUpdate?.Invoke();
				break;
		}
	}

	/// <summary>
	/// Tops up crab-level sub-missions so their progress equals the current crab upgrade level. For
	/// example, level 7 with progress 3 adds 4, while progress above the level gives a negative
	/// amount.
	/// </summary>
	void InitializeMissionValues(System.Collections.Generic.List<MissionManager.Mission> missionList) {
		for(int i = 0; i < missionList.Count; i++) {
			if(missionList[i].MissionObjective == MissionManager.Objective.CrabLevelUpgraded) {
				missionList[i].IncreaseProgress(PlayerCreatureSystem.Instance.GetCrabUpgradeLevel() - missionList[i].CurrentProgress);
			}
		}
	}

	/// <summary>
	/// Picks the first unfinished quest in fixed order, regardless of Progress or prestige. It only
	/// sets the active quest and raises the event, with no tracking, registering or save.
	/// </summary>
	public void ObtainQuest() {
		if(IsIdolQuestActive || hasCompletedAllIdolMission) {
			return;
		}

		if(!MonoSingleton<MissionManager>.Instance.goldenRayIdolQuest.MainMission.IsMissionComplete) {
			MonoSingleton<MissionManager>.Instance.idolQuestActivated = IdolQuests.GoldenRayIdol;
			OnReceiveIdolQuest?.Invoke(CurrentIdolQuest);
		} else if(!MonoSingleton<MissionManager>.Instance.burrowerCrabIdolQuest.MainMission.IsMissionComplete) {
			MonoSingleton<MissionManager>.Instance.idolQuestActivated = IdolQuests.BurrowerCrabIdol;
			OnReceiveIdolQuest?.Invoke(CurrentIdolQuest);
		} else if(!MonoSingleton<MissionManager>.Instance.evmevanMiniCrabIdolQuest.MainMission.IsMissionComplete) {
			MonoSingleton<MissionManager>.Instance.idolQuestActivated = IdolQuests.MiniCrabIdol;
			OnReceiveIdolQuest?.Invoke(CurrentIdolQuest);
		}
	}

	/// <summary>
	/// InitQuest runs while the old quest is still active, so it registers that quest's fresh
	/// missions before the active value is cleared.
	/// </summary>
	public void RemoveQuest() {
		MonoSingleton<MissionManager>.Instance.goldenRayIdolQuest.WipeData();
		MonoSingleton<MissionManager>.Instance.burrowerCrabIdolQuest.WipeData();
		MonoSingleton<MissionManager>.Instance.evmevanMiniCrabIdolQuest.WipeData();

		MonoSingleton<IdolQuestManager>.Instance.InitQuest();

		MonoSingleton<MissionManager>.Instance.idolQuestActivated = IdolQuests.None;
		MonoSingleton<GameManager>.Instance.CheckIdolQuestButton();
		MonoSingleton<GameManager>.Instance.SaveGame(isForced: true);
	}

	/// <summary>
	/// Fills up to no unfinished sub-missions to their target, in list order. For example, with no
	/// = 5 and 2 already done, the next 5 unfinished ones are filled.
	/// </summary>
	public void CompleteIdolQuest(int no = 5) {
		if(CurrentIdolQuest == IdolQuests.None) {
			return;
		}

		IdolEventMission activeMission = null;
		switch(CurrentIdolQuest) {
			case IdolQuests.GoldenRayIdol:
				activeMission = MonoSingleton<MissionManager>.Instance.goldenRayIdolQuest;
				break;
			case IdolQuests.BurrowerCrabIdol:
				activeMission = MonoSingleton<MissionManager>.Instance.burrowerCrabIdolQuest;
				break;
			case IdolQuests.MiniCrabIdol:
				activeMission = MonoSingleton<MissionManager>.Instance.evmevanMiniCrabIdolQuest;
				break;
		}
		if(!activeMission.MainMission.IsMissionComplete) {
			int counter = 0;
			foreach(MissionManager.Mission subMission in activeMission.MissionList) {
				if(counter >= no) {
					break;
				}
				if(subMission != null && !subMission.IsTargetComplete) {
					subMission.IncreaseProgress(subMission.Target);
					counter++;
				}
			}
			OnActiveSubMissionComplete?.Invoke();
			// The quest-complete event needs 5 finished sub-missions, whatever the length of
			// subMissionData.
			if(activeMission.SubMissionCompletionCount >= 5) {
				OnActiveIdolQuestComplete?.Invoke();
			}
		}
	}
	#endregion
	#endregion
}

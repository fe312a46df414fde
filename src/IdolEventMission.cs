using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class IdolEventMission {
	public MissionData mainMissionData;
	public MissionData[] subMissionData;

	public Action<MissionManager.Mission> OnSubMissionUpdate;
	public Action OnSubMissionTargetComplete;

	int subMissionCompletionCount = 0;

	MissionManager.Mission mainMission;
	List<MissionManager.Mission> missionList;
	bool isInitialized = false;

	/// <summary>
	/// Builds runtime missions from the serialized data once. Later calls keep the existing
	/// instances and their progress.
	/// </summary>
	public void Initialize() {
		if(isInitialized) {
			return;
		}
		mainMission = new MissionManager.Mission(mainMissionData);
		missionList = new List<MissionManager.Mission>();
		for(int i = 0; i < subMissionData.Length; i++) {
			var mission = new MissionManager.Mission(subMissionData[i]);
			missionList.Add(mission);
		}

		isInitialized = true;
	}

	/// <summary>
	/// Always rebuilds from data, dropping progress and any handlers on the old instances. It
	/// registers nothing with MissionManager.
	/// </summary>
	public void WipeData() {
		mainMission = new MissionManager.Mission(mainMissionData);
		missionList = new List<MissionManager.Mission>();
		for(int i = 0; i < subMissionData.Length; i++) {
			var mission = new MissionManager.Mission(subMissionData[i]);
			missionList.Add(mission);
		}
	}

	/// <summary>
	/// Recounted on every read. missionList must already exist, so Initialize or WipeData has to
	/// run first.
	/// </summary>
	public int SubMissionCompletionCount {
		get {
			subMissionCompletionCount = 0;
			for(int i = 0; i < missionList.Count; i++) {
				if(missionList[i].IsTargetComplete) {
					subMissionCompletionCount++;
				}
			}
			return subMissionCompletionCount;
		}
	}

	public List<MissionManager.Mission> MissionList {
		get {
			return missionList;
		}
	}

	public MissionManager.Mission MainMission {
		get {
			return mainMission;
		}
	}

	/// <summary>
	/// Returns the first sub-mission with that objective, or null if none has it.
	/// </summary>
	public MissionManager.Mission ObjectiveToSubMission(MissionManager.Objective objective) {
		foreach(var mission in missionList) {
			if(mission.MissionObjective == objective) {
				return mission;
			}
		}

		return null;
	}

	public void ClearAllSubMissionProgress() {
		for(int i = 0; i < missionList.Count; i++) {
			if(missionList[i].CurrentProgress > 0) {
				missionList[i].ClearProgress();
			}
		}
	}

	public void RegisterAllMissions() {
		MonoSingleton<MissionManager>.Instance.RegisterMission(mainMission);
		RegisterAllSubMission();
	}

	public void RegisterAllSubMission() {
		if(mainMission.CurrentProgress > 0) {
			mainMission.ClearProgress();
		}

		for(int i = 0; i < missionList.Count; i++) {
			RegisterSubMission(missionList[i]);
		}
	}

	private void RegisterSubMission(MissionManager.Mission mission) {
		MonoSingleton<MissionManager>.Instance.RegisterMission(mission);
		mission.OnProgressChange += MonoSingleton<IdolQuestManager>.Instance.CallActionDelegates;
		// On completion the sub-mission leaves MissionManager and stops forwarding progress before
		// listeners are told.
		mission.OnTargetComplete += () => {
			UnRegisterSubMission(mission);
			OnSubMissionTargetComplete?.Invoke();
		};
	}

	private void UnRegisterSubMission(MissionManager.Mission mission) {
		MonoSingleton<MissionManager>.Instance.UnregisterMission(mission);
		mission.OnProgressChange -= MonoSingleton<IdolQuestManager>.Instance.CallActionDelegates;
	}
}

using System.Collections.Generic;
using Newtonsoft.Json;

public class PlayerCreatureSlot : CreatureSlot {
	private const string LOCALIZATION_SHEET_NAME = "PlayerCreatures";

	public List<int> EvolutionSelections;

	private CreatureData _creatureData;

	public PlayerCreatureSlot() {
		this.EvolutionSelections = new List<int>();

		PlayerSystem.Instance.OnProgressUpdated += PlayerProgressUpdated;
	}

	/// <summary>
	/// One selection is stored per evolution tier reached, so the count is the tier.
	/// </summary>
	public int CurrentTier {
		get {
			return EvolutionSelections.Count;	
		}
	}
		
	public EvolutionTierData NextEvolutionTierData {
		get {
			return ((PlayerCreatureSlotBaseSetting)BaseSetting).evolutions.GetNextTier(EvolutionSelections);
		}
	}

	public EvolutionTierData CurrentEvolutionTierData {
		get {
			return ((PlayerCreatureSlotBaseSetting)BaseSetting).evolutions.GetCurrentTier(EvolutionSelections);
		}
	}

	public EvolutionData CurrentEvolutionData {
		get {
			return ((PlayerCreatureSlotBaseSetting)BaseSetting).evolutions.GetCurrentEvolutionData(EvolutionSelections);
		}
	}

	public bool IsNextEvolutionLevelRequirementMet {
		get {
			// False when there is no next tier, which is the case at the last evolution.
			if (NextEvolutionTierData != null) {
				if (NextEvolutionTierData.levelRequirement <= Level) {
					return true;
				}
				else {
					return false;
				}
			}
			else {
				return false;
			}
		}
	}

	public override string CreatureName {
		get {
			string key = string.Format("{0}_{1}", this.CreatureData.shortKey, "name");

			return Language.Get(key, LOCALIZATION_SHEET_NAME);
		}
	}

	public override string CreatureDescription {
		get {
			return Language.Get(((PlayerCreatureSlotBaseSetting)BaseSetting).descriptionKey, LOCALIZATION_SHEET_NAME);
		}
	}

	public override CreatureData CreatureData {
		get {
			return _creatureData;
		}
	}

	public int UnlockProgressRequirement {
		get {
			return ((PlayerCreatureSlotBaseSetting)BaseSetting).unlockProgressRequirement;
		}
	}

	public void ChangeCreatureData(CreatureData newCreatureData) {
		_creatureData = newCreatureData;
	}

	public EvolutionData[] GetSelectedEvolutionData() {
		return ((PlayerCreatureSlotBaseSetting)BaseSetting).evolutions.GetSelectedEvolutionData(EvolutionSelections);
	}

	public override string GetSaveGameData() {
		// The base JSON is round-tripped through the subclass data so base fields are kept and
		// Evols is added on top.
		PlayerCreatureSlotSaveData data = JsonConvert.DeserializeObject<PlayerCreatureSlotSaveData>(base.GetSaveGameData());

		data.Evols = this.EvolutionSelections;

		return JsonConvert.SerializeObject(data);
	}

	public override void LoadSaveGameData(int versionNumber, string dataString) {
		// The base load runs first so Level is restored before evolution requirements are checked.
		base.LoadSaveGameData(versionNumber, dataString);

		if(IsLocked) {
			// Any prestige unlocks the slot regardless of progress.
			if(PlayerSystem.Instance.Progress > UnlockProgressRequirement || PlayerSystem.Instance.PrestigeCount > 0) {
				Unlock();
			}
		}

		PlayerCreatureSlotSaveData data = JsonConvert.DeserializeObject<PlayerCreatureSlotSaveData>(dataString);

		for(int i = 0; i < data.Evols.Count; i++) {
			// Each check is for the tier after those already replayed. Once one fails, every later
			// saved selection is dropped too, because level and tier no longer change.
			if (IsNextEvolutionLevelRequirementMet)
			{
				EvolutionSelections.Add(data.Evols[i]);
				foreach (var stat in CurrentEvolutionData.statBonus)
				{
					AddStat(stat);
				}
				Stat stat2 =new Stat(Stat.Type.AllPlayerCreatureBonusFromAutoDamage,
					CurrentEvolutionData.dpsToDamageIncrease);
				GlobalStatSystem.Instance.AddStat(stat2);
			}
		}
	}

	private void PlayerProgressUpdated() {
		// Progress must be strictly greater than the requirement, and a requirement of 0 never
		// unlocks here.
		if(IsLocked && PlayerSystem.Instance.Progress > UnlockProgressRequirement && UnlockProgressRequirement > 0) {
			Unlock();

			CreatureSpawnManager.Instance.PlayerCreatureUnlockedBurstSpawn(this);

			UIManager.Instance.ShowCrabUnlockedMessage(this);
		}
	}
}

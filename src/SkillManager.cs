using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Holds learned skills, upgrade levels and the skill point balance, feeds their stats into
/// GlobalStatSystem, and saves itself under the "Skill" key.
/// </summary>
public class SkillManager : MonoSingleton<SkillManager>, ISaveGameDataHandler
{
	[Serializable]
	public class Skill
	{
		public int id;
		public bool learned;
		public SkillSettings settings;

		public Stat SkillStat
		{
            get;
            private set;
		}

		public void Init()
		{
			SkillStat = new Stat(settings.stat);
		}

		public void Init (SkillSettings _settings)
		{
			settings = _settings;
			SkillStat = new Stat (_settings.stat);
		}
	}

	[Serializable]
	public class UpgradeSkill
	{
		public int id;

		public UpgradeSkillSettings settings;

		private Stat skillStat;

		public Stat SkillStat
		{
			get
			{
				// Amount is rebuilt from the level on every read, so it scales linearly: level 3
				// with a base amount of 5 gives 15, and level 0 gives 0.
				skillStat.amount = Level * settings.stat.amount;
				return skillStat;
			}
		}

		private ObscuredInt level;

		public int Level 
		{
			get 
			{
				return level;
			}
		}

		public int CostPerLevel {
			get {
				return settings.costPerLevel;
			}
		}

		public void Init()
		{
			skillStat = new Stat(settings.stat.type, 0);
		}

		public void Upgrade()
		{
			level = level + 1;
		}

		public void SetLevel(int level)
		{
			this.level = level;
		}
	}

	[Serializable]
	public class ShopSkill
	{
		public int id;

		public ShopSkillSettings settings;

		public UnityEvent skillCallback;

		public int Cost
		{
            get
            {
                return settings.Cost;
            }
		}

		public void Activate()
		{
			skillCallback.Invoke();
		}
	}


    public event Action OnSkillPointsUpdated;

	public List<Skill> skillList;
	public List<UpgradeSkill> upgradeSkillList;
	public List<ShopSkill> shopSkillList;

	private Dictionary<int, Skill> skillDictionary;
	private Dictionary<int, UpgradeSkill> upgradeSkillDictionary;

	private List<int> learnedSkillIds = new List<int>();

	private int count = 0;

    public ObscuredInt SkillPoints { get; private set; }
    public int SkillPointsSpent { get; private set; }
	public bool HasFreeReset { get; private set; }

	public void Load()
	{
		SaveGameSystem.Instance.RegisterSaveGameData ("Skill", this);
	}

	protected override void init ()
	{
		base.init ();

		SkillPointsSpent = 0;
		HasFreeReset = false;

		InitDictionary ();
	}

	private void InitDictionary()
	{
		skillDictionary = new Dictionary<int, Skill> ();
		for (int i = 0; i < skillList.Count; i++) {
			skillList [i].Init ();
			// On a duplicate id the first entry stays in the lookup. Later duplicates are still
			// initialised but cannot be found by id.
			if (!skillDictionary.ContainsKey (skillList [i].id)) {
				skillDictionary.Add (skillList [i].id, skillList [i]);
			} else {
				Debug.LogWarning ("Skill ID Duplicate!");
			}
		}

		upgradeSkillDictionary = new Dictionary<int, UpgradeSkill> ();
		for (int i = 0; i < upgradeSkillList.Count; i++) {
			upgradeSkillList [i].Init ();
			if (!upgradeSkillDictionary.ContainsKey (upgradeSkillList [i].id)) {
				upgradeSkillDictionary.Add (upgradeSkillList [i].id, upgradeSkillList [i]);
			} else {
				Debug.LogWarning ("Upgrade Skill ID Duplicate!");
			}
		}
	}

	/// <summary>
	/// Returns null for an unknown id.
	/// </summary>
	public Skill FindSkillByID(int skillId)
	{
		if (skillDictionary.ContainsKey (skillId)) {
			return skillDictionary [skillId];
		}
		return null;
	}

	public bool LearnSkill(Skill skill)
	{
		// Returns false without changing anything when the skill is already learned or the balance
		// is too low.
		if (!skill.learned && SkillPoints >= skill.settings.cost) {
			AddSkillPoints (-skill.settings.cost);
			skill.learned = true;
			MonoSingleton<GlobalStatSystem>.Instance.AddStat(skill.SkillStat);
			learnedSkillIds.Add (skill.id);
			SkillPointsSpent += skill.settings.cost;
			return true;
		}

		return false;
	}


	public void ResetAllSkills()
	{

		int skillPoints = 0;

		for (int i = 0; i < skillList.Count; i++) {
			// Skills with an id of 0 or below keep their learned flag and stat and are not
			// refunded.
			if (skillList [i].learned && skillList[i].id > 0) {
				skillPoints += skillList[i].settings.cost;
				skillList [i].learned = false;
                MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(skillList[i].SkillStat);
			}
		}

		AddSkillPoints (skillPoints);

		learnedSkillIds.RemoveAll (id => id > 0);
		SkillPointsSpent = 0;
	}

	public void RemoveFreeReset()
	{
		HasFreeReset = false;
	}

	public void AddFreeReset()
	{
		HasFreeReset = true;
	}

	public void AddSkillPoints (int value)
	{
		// The balance is floored at zero, so subtracting more than the balance empties it.
		int total = SkillPoints + value;

		if (total < 0) {
			total = 0;
		}

		SkillPoints = total;
		count++;

		if (count >= 5) {
			ObscuredInt points = SkillPoints;
			points.RandomizeCryptoKey ();
			SkillPoints = points;
			count = 0;
		}

		if (OnSkillPointsUpdated != null) {
			OnSkillPointsUpdated ();
		}
	}

	/// <summary>
	/// Adds the stats of learned skills and of upgrade skills above level 0 back to
	/// GlobalStatSystem. Learned flags, levels and points are left unchanged.
	/// </summary>
	public void PrestigeReset()
	{
		for (int i = 0; i < learnedSkillIds.Count; i++) {
			if (skillDictionary.ContainsKey(learnedSkillIds [i])) {
				Skill skill = skillDictionary [learnedSkillIds [i]];
				if (skill.learned) {
					MonoSingleton<GlobalStatSystem>.Instance.AddStat(skill.SkillStat);
				}
			}
		}

		for (int i = 0; i < upgradeSkillList.Count; i++) {
			if (upgradeSkillList [i].Level > 0) {
				MonoSingleton<GlobalStatSystem>.Instance.AddStat (upgradeSkillList [i].SkillStat);
			}
		}
	}

	public UpgradeSkill FindUpgradeSkillByID(int skillId)
	{
		if (upgradeSkillDictionary.ContainsKey (skillId)) {
			return upgradeSkillDictionary [skillId];
		}
		return null;
	}

	public void UpgradeSkillLevel (UpgradeSkill upgradeSkill)
	{
		// Remove runs before Upgrade so the stat being removed still carries the old level's
		// amount. SkillStat rewrites the same instance on each read, so reordering these calls
		// changes what is removed and what is added.
		MonoSingleton<GlobalStatSystem>.Instance.RemoveStat (upgradeSkill.SkillStat);
		upgradeSkill.Upgrade ();
		MonoSingleton<GlobalStatSystem>.Instance.AddStat (upgradeSkill.SkillStat);
	}

	public string GetSaveGameData ()
	{
		SkillManagerSaveData saveData = new SkillManagerSaveData ();
		saveData.Points = SkillPoints;
		saveData.LearnedSkills = new List<int>(learnedSkillIds);

		saveData.UpgradeSkills = new List<UpgradeSkillSaveData> ();
		for (int i = 0; i < upgradeSkillList.Count; i++) {
			UpgradeSkillSaveData data = new UpgradeSkillSaveData ();
			data.Id = upgradeSkillList [i].id;
			data.Level = upgradeSkillList [i].Level;

			saveData.UpgradeSkills.Add (data);
		}

		saveData.FreeReset = HasFreeReset;

		return JsonConvert.SerializeObject(saveData);
	}

	public void LoadSaveGameData (int versionNumber, string dataString)
	{
		SkillManagerSaveData saveData = JsonConvert.DeserializeObject<SkillManagerSaveData> (dataString);
		// Saves older than version 41 that have any learned skill are granted a free reset.
		if (versionNumber < 41) {
			if (saveData.LearnedSkills.Count > 0) {
				saveData.FreeReset = true;
			}
		}
		
		SkillPoints = saveData.Points;

		learnedSkillIds = new List<int> (saveData.LearnedSkills);

		SkillPointsSpent = 0;
		HasFreeReset = saveData.FreeReset;

		// SkillPointsSpent is not saved; it is rebuilt here from skill costs. Ids with no matching
		// skill stay in learnedSkillIds and are saved again, but grant no stat and add no spent
		// points.
		for (int i = 0; i < learnedSkillIds.Count; i++) {
			if (skillDictionary.ContainsKey (learnedSkillIds [i])) {
				Skill skill = skillDictionary [learnedSkillIds [i]];
				skill.learned = true;
				MonoSingleton<GlobalStatSystem>.Instance.AddStat(skill.SkillStat);
				SkillPointsSpent += skill.settings.cost;
			}
		}

		if (saveData.UpgradeSkills != null) {
			for (int i = 0; i < saveData.UpgradeSkills.Count; i++) {
				if (upgradeSkillDictionary.ContainsKey (saveData.UpgradeSkills [i].Id)) {
					UpgradeSkill upgradeSkill = upgradeSkillDictionary [saveData.UpgradeSkills [i].Id];
					upgradeSkill.SetLevel (saveData.UpgradeSkills [i].Level);
					// Skills at level 0 add no stat, the same rule PrestigeReset uses.
					if (upgradeSkill.Level > 0) {
						MonoSingleton<GlobalStatSystem>.Instance.AddStat (upgradeSkill.SkillStat);
					}
				}
			}
		}

		// For saves before version 10, when the current save version is at least 10, the
		// collected-points statistic is set to spent plus unspent points.
		if (versionNumber < 10) {
			if (MonoSingleton<GameVersion>.Instance.GetSaveVersionNumber () >= 10) {
				MonoSingleton<StatisticsManager>.Instance.GetStatisticProgress (StatisticsManager.AllTimeStatisticsType.AccumulatedSkillPointsCollected).SetProgress (MonoSingleton<SkillManager>.Instance.SkillPointsSpent + MonoSingleton<SkillManager>.Instance.SkillPoints);
			}
		}

		// Collected points count spent, unspent and upgrade points: 30 spent, a balance of 5 and
		// one upgrade costing 2 at level 4 give 43. This step only ever raises the statistic,
		// never lowers it.
		if (versionNumber < 18) {
			if (MonoSingleton<GameVersion>.Instance.GetSaveVersionNumber () >= 18) {
				int total = MonoSingleton<SkillManager>.Instance.SkillPointsSpent + MonoSingleton<SkillManager>.Instance.SkillPoints;
				for (int i = 0; i < upgradeSkillList.Count; i++) {
					total += upgradeSkillList [i].CostPerLevel * upgradeSkillList [i].Level;
				}

				if (Convert.ToInt32 (MonoSingleton<StatisticsManager>.Instance.GetStatistic (StatisticsManager.AllTimeStatisticsType.AccumulatedSkillPointsCollected)) < total) {
					MonoSingleton<StatisticsManager>.Instance.GetStatisticProgress (StatisticsManager.AllTimeStatisticsType.AccumulatedSkillPointsCollected).SetProgress (total);
				}
			}
		}
	}
}

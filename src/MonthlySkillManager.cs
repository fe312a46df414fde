using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The monthly event's skills. The MONTHLY event's data (MonthlySkillChosenData) names the month's
/// skill ids: all but the last fill a square bingo card, the last is the final skill. Each monthly
/// skill point activates the next card skill in an order drawn from the saved seed; once the card
/// is full, points upgrade the final skill. Everything resets when the month's event id changes.
/// </summary>
public class MonthlySkillManager : MonoSingleton<MonthlySkillManager>, ISaveGameDataHandler
{
	private const string EVENT_CODE = "MONTHLY";

	public class MonthlySkill : BingoCard.IBingoItem
	{
		private MonthlySkillSettings settings;
		protected int level;

		public MonthlySkill(MonthlySkillSettings settings, int itemIndex)
		{
			this.settings = settings;
			ItemIndex = itemIndex;
		}

		public event Action<BingoCard.IBingoItem> OnCompleted;

		public int ItemIndex { get; private set; }
		public bool IsCompleted { get { return level > 0; } }
		public string Name { get { return settings.Name; } }
		public string Description { get { return string.Format(settings.DescriptionFormat, Array.ConvertAll(settings.stats, stat => (object)stat.amount)); } }
		public tk2dSpriteData Icon { get { return settings.icon; } }
		public tk2dSpriteData InactiveIcon { get { return settings.inactiveIcon; } }
		public Stat[] SkillStats { get { return settings.stats; } }
		public MonthlySkillSettings.ColorType ColorType { get { return settings.colorType; } }

		public void Complete()
		{
			level++;
			if (OnCompleted != null)
			{
				OnCompleted(this);
			}
		}
	}

	/// <summary>
	/// Each activation adds a level, and each level grants the skill's stats again.
	/// </summary>
	public class MonthlyUpgradeSkill : MonthlySkill
	{
		public MonthlyUpgradeSkill(MonthlySkillSettings settings) : base(settings, -1) { }

		public int UpgradeLevel { get { return level; } }
	}

	public event Action OnSkillPointsUpdated;

	private string savedEventId;
	private int seed;
	private int[] activationOrder = new int[0];
	private List<Stat> appliedStats = new List<Stat>();
	private Dictionary<Stat.Type, int> statAmounts = new Dictionary<Stat.Type, int>();

	public int SkillPoints { get; private set; }
	public int ActivatedSkillsCount { get; private set; }
	public int MonthlyCollectedSkillPoints { get { return SkillPoints + ActivatedSkillsCount; } }
	public string CurrentUniqueEventCode { get { return savedEventId; } }
	public BingoCard<MonthlySkill> MonthlyBingoCard { get; private set; }
	public MonthlyUpgradeSkill FinalSkill { get; private set; }

	protected override void init()
	{
		base.init();
		MonthlyBingoCard = new BingoCard<MonthlySkill>(0, 0, new MonthlySkill[0]);
		SaveGameSystem.Instance.RegisterSaveGameData("MonthlySkill", this);
		MonoSingleton<EventsManager>.Instance.OnEventLoaded += CheckEventHandler;
		MonoSingleton<EventsManager>.Instance.OnEventUpdated += CheckEventHandler;
		CheckEventHandler();
	}

	private void CheckEventHandler()
	{
		EventsManager.Event monthlyEvent = MonoSingleton<EventsManager>.Instance.GetEventByEventCode(EVENT_CODE);
		if (monthlyEvent == null)
		{
			return;
		}
		if (monthlyEvent.id != savedEventId)
		{
			savedEventId = monthlyEvent.id;
			SkillPoints = 0;
			ActivatedSkillsCount = 0;
			seed = UnityEngine.Random.Range(0, int.MaxValue);
			BuildCard(monthlyEvent);
			if (OnSkillPointsUpdated != null)
			{
				OnSkillPointsUpdated();
			}
		}
		else if (FinalSkill == null)
		{
			BuildCard(monthlyEvent);
		}
	}

	/// <summary>
	/// Builds the month's card and the final skill, then replays the saved activations.
	/// </summary>
	private void BuildCard(EventsManager.Event monthlyEvent)
	{
		for (int i = 0; i < appliedStats.Count; i++)
		{
			MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(appliedStats[i]);
		}
		appliedStats.Clear();
		statAmounts.Clear();
		MonthlySkillChosenData chosenData = string.IsNullOrEmpty(monthlyEvent.serverEventDataString) ? null : JsonConvert.DeserializeObject<MonthlySkillChosenData>(monthlyEvent.serverEventDataString);
		Dictionary<int, MonthlySkillSettings> settingsById = Resources.LoadAll<MonthlySkillSettings>("MonthlySkills").ToDictionary(settings => settings.id);
		MonthlySkillSettings[] skillSettings = chosenData == null || chosenData.BingoSkillIdList == null ? new MonthlySkillSettings[0] : chosenData.BingoSkillIdList.Where(settingsById.ContainsKey).Select(id => settingsById[id]).ToArray();
		if (skillSettings.Length == 0)
		{
			return;
		}
		int width = (int)Math.Sqrt(skillSettings.Length - 1);
		MonthlySkill[] skills = new MonthlySkill[width * width];
		for (int i = 0; i < skills.Length; i++)
		{
			skills[i] = new MonthlySkill(skillSettings[i], i);
		}
		MonthlyBingoCard = new BingoCard<MonthlySkill>(width, width, skills);
		FinalSkill = new MonthlyUpgradeSkill(skillSettings[skillSettings.Length - 1]);
		System.Random random = new System.Random(seed);
		activationOrder = Enumerable.Range(0, skills.Length).OrderBy(i => random.Next()).ToArray();
		for (int i = 0; i < ActivatedSkillsCount; i++)
		{
			ApplySkill(i);
		}
	}

	public void AddSkillPoints(int amount)
	{
		SkillPoints += amount;
		if (OnSkillPointsUpdated != null)
		{
			OnSkillPointsUpdated();
		}
	}

	/// <summary>
	/// Spends one point on the next card skill, or on the final skill once the card is full.
	/// Returns the activated skill, or null without a point or a card.
	/// </summary>
	public MonthlySkill ActivateSkill()
	{
		if (SkillPoints < 1 || FinalSkill == null)
		{
			return null;
		}
		SkillPoints--;
		ActivatedSkillsCount++;
		if (OnSkillPointsUpdated != null)
		{
			OnSkillPointsUpdated();
		}
		return ApplySkill(ActivatedSkillsCount - 1);
	}

	private MonthlySkill ApplySkill(int activationIndex)
	{
		MonthlySkill skill = activationIndex < activationOrder.Length ? MonthlyBingoCard.GetItem(activationOrder[activationIndex]) : FinalSkill;
		for (int i = 0; i < skill.SkillStats.Length; i++)
		{
			Stat stat = new Stat(skill.SkillStats[i]);
			appliedStats.Add(stat);
			statAmounts[stat.type] = GetDictionaryAmount(stat.type) + stat.amount;
			MonoSingleton<GlobalStatSystem>.Instance.AddStat(stat);
		}
		skill.Complete();
		return skill;
	}

	/// <summary>
	/// The total amount of a stat type that the activated monthly skills grant.
	/// </summary>
	public int GetDictionaryAmount(Stat.Type type)
	{
		int amount;
		statAmounts.TryGetValue(type, out amount);
		return amount;
	}

	public string GetSaveGameData()
	{
		return JsonConvert.SerializeObject(new MonthlySkillManagerSaveData
		{
			EventId = savedEventId,
			Points = SkillPoints,
			Seed = seed,
			Activated = ActivatedSkillsCount
		});
	}

	public void LoadSaveGameData(int versionNumber, string dataString)
	{
		MonthlySkillManagerSaveData saveData = JsonConvert.DeserializeObject<MonthlySkillManagerSaveData>(dataString);
		if (saveData == null)
		{
			return;
		}
		savedEventId = saveData.EventId;
		SkillPoints = saveData.Points;
		ActivatedSkillsCount = saveData.Activated;
		seed = saveData.Seed ?? 0;
		FinalSkill = null;
		CheckEventHandler();
	}
}

using UnityEngine;
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
#pragma warning disable 0108

/// <summary>
/// Holds one creature slot's level, lock state, skins and bonus stats. Only Level goes through the
/// JSON save string.
/// </summary>
public class CreatureSlot : ISaveGameDataHandler {

  #region Stats

  // bonus stats from external factors
  public int DamageIncrease;
  public BigNumber FinalDamage = new BigNumber();
  public int CriticalChanceIncrease;
  public int FinalCriticalChance;
  public int CriticalDamageIncrease;
  public int FinalCriticalDamage;
  public BigNumber FinalCriticalExtraDamage = new BigNumber();
  public int DodgeChanceIncrease;
  public int FinalDodgeChance;
  public int SpeedIncrease;
  public float FinalSpeed;
  public int DamageVsBoss;
  public int FinalDamageVsBoss;
  public int SkillDamageIncrease;
  public int SkillSpeedIncrease;
  public int SelfDestruct;
  public int Thorn;
  protected List<Stat> statList = new List<Stat>();

  #endregion

  #region Events

  public event Action<CreatureSlot> OnLocked;
  public event Action<CreatureSlot> OnUnlocked;
  public event Action<CreatureSlot> OnStatsRecalculated;
  public event Action<CreatureSlot> OnCreatureChanged;
  public event Action<CreatureSlot> OnStatsChanged;
  public event Action<CreatureSlot> OnUpgraded;

  #endregion

  /// <summary>
  /// A new slot starts at level 0 and locked.
  /// </summary>
  public CreatureSlot() {
    Level = 0;
    isLocked = true;
  }

  public UpgradeSystem.CreatureUpgradeType CreatureType { get; set; }

  public ObscuredInt Level { get; protected set; }

  public virtual CreatureSlotBaseSetting BaseSetting { get; set; }

  public virtual bool UseAlternateDamageFormula { get { return false; } }

  public virtual bool UseAlternateCostFormula { get { return false; } }

  public virtual int Id { get { return BaseSetting.id; } }

  public virtual Creature.Family CreatureFamily { get { return BaseSetting.family; } }

  public string CreatureFamilyName {
    get {
      switch (CreatureFamily) {
        case global::Creature.Family.Krill: return Language.Get("ui_text_family1", "Game");
        case global::Creature.Family.Crab: return Language.Get("ui_text_family2", "Game");
        case global::Creature.Family.Lobster: return Language.Get("ui_text_family3", "Game");
      }
      return string.Empty;
    }
  }

  public string CreatureFamilyNameColored {
    get {
      switch (CreatureFamily) {
        case global::Creature.Family.Krill: return string.Format(Language.Get("ui_textformat_family1_colored", "Game"),
                                                         Tk2dExtensions.ToTk2dTextColorCode(ColorSettingManager.Instance.uiTextCrabFamily1Color),
                                                         Tk2dExtensions.ToTk2dTextColorCode(Color.white));
        case global::Creature.Family.Crab: return string.Format(Language.Get("ui_textformat_family2_colored", "Game"),
                                                        Tk2dExtensions.ToTk2dTextColorCode(ColorSettingManager.Instance.uiTextCrabFamily2Color),
                                                        Tk2dExtensions.ToTk2dTextColorCode(Color.white));
        case global::Creature.Family.Lobster: return string.Format(Language.Get("ui_textformat_family3_colored", "Game"),
                                                           Tk2dExtensions.ToTk2dTextColorCode(ColorSettingManager.Instance.uiTextCrabFamily3Color),
                                                           Tk2dExtensions.ToTk2dTextColorCode(Color.white));
      }
      return string.Empty;
    }
  }

  public virtual CreatureData CreatureData { get { return BaseSetting.creatureData; } }

  public virtual string CreatureName { get { return CreatureData.name; } }

  public virtual string CreatureDescription { get { return string.Empty; } }

  public virtual tk2dSpriteData CreatureThumbnailSprite { get { return CreatureData.upgradeThumbnail; } }

  public virtual GameObject Creature { get { return CreatureData.creature; } }

  public virtual string CreaturePrefabName { get { return Creature.name; } }

  public virtual double BaseDamage { get { return BaseSetting.baseDamage; } }

  public virtual float BaseSpeed { get { return BaseSetting.baseSpeed; } }

  public virtual int BaseCriticalChance { get { return BaseSetting.baseCriticalChance; } }

  public virtual int BaseCriticalDamage { get { return BaseSetting.baseCriticalDamage; } }

  public virtual int BaseDodge { get { return BaseSetting.baseDodge; } }

  /// <summary>
  /// The percentage becomes a multiplier that never drops below 1. For example, 150 gives 1.5, and
  /// 60 gives 1 rather than 0.6.
  /// </summary>
  public float FinalCriticalDamageMultiplier { get { return Mathf.Max(FinalCriticalDamage / 100f, 1f); } }

  /// <summary>
  /// For example, 25 gives 1.25 and 0 gives 1. A negative value lowers damage against bosses.
  /// </summary>
  public float FinalDamageVsBossMultiplier { get { return 1f + (FinalDamageVsBoss / 100f); } }

  #region Tools

  protected bool isLocked;

  public virtual bool IsLocked { get { return isLocked; } }

  public virtual bool IsEnabled { get { return !IsLocked; } }

  public virtual string SelectedSkin { get; protected set; }

  protected Dictionary<string, CreatureSkinData> skinDataDictionary;

  #endregion

  #region Methods

  public virtual void Lock() {
    // The early return means OnLocked fires only when the state actually changes.
    if (isLocked) { return; }

    isLocked = true;
    if (OnLocked != null) { OnLocked(this); }
  }

  public virtual void Unlock() {
    // The early return means OnUnlocked fires only when the state actually changes.
    if (!isLocked) { return; }

    isLocked = false;
    if (OnUnlocked != null) { OnUnlocked(this); }
  }

  public virtual void Upgrade(int levels) {
    // levels is not checked, so a negative value lowers the level. OnUpgraded fires before
    // OnStatsChanged. SetLevel fires only the latter.
    Level += levels;

    // Trigger event.
    if (OnUpgraded != null) { OnUpgraded(this); }
    if (OnStatsChanged != null) { OnStatsChanged(this); }
  }

  public void SetLevel(int level) {
    Level = (ObscuredInt)level;

    // Trigger event.
    if (OnStatsChanged != null) { OnStatsChanged(this); }
  }

  public void TriggerCreatureChanged() { if (OnCreatureChanged != null) { OnCreatureChanged(this); } }

  public void TriggerStatsRecalculated() { if (OnStatsRecalculated != null) { OnStatsRecalculated(this); } }

  public void TriggerStatsChanged() { if (OnStatsChanged != null) { OnStatsChanged(this); } }

  // Called by Controller to add stat.
  public virtual void AddStat(Stat stat) {
    // If the stat already exists, return.
    if (statList.Contains(stat)) return;

    // Update stats.
    var result = true;
    // Duplicates are detected through Stat equality. Types that UpdateStat does not know leave
    // this slot unchanged and go to GlobalStatSystem, so statList holds only creature stats.
    result = UpdateStat(stat.type, stat.amount);

    if (result == true) {
      // Add stat to the list.
      statList.Add(stat);

      // Trigger event.
      if (OnStatsChanged != null) { OnStatsChanged(this); }
    } else {
      // If the stat is not a creature stat, add the stat to the GlobalStatSystem.
      GlobalStatSystem.Instance.AddStat(stat);
    }
  }

  // Called by Controller to remove stat.
  public virtual void RemoveStat(Stat stat) {
    // If the stat does not exist, remove it from the GlobalStatSystem and return.
    if (!statList.Contains(stat)) {
      // A stat missing from statList was routed to GlobalStatSystem when added, so it is removed
      // there.
      GlobalStatSystem.Instance.RemoveStat(stat);
      return;
    }

    // Update stats.
    var result = true;
    // The negated amount undoes exactly what AddStat applied.
    result = UpdateStat(stat.type, -stat.amount);

    if (result == true) {
      // Remove stat from the list.
      statList.Remove(stat);

      // Trigger event.
      if (OnStatsChanged != null) { OnStatsChanged(this); }
    } else {
      // If the stat is not a creature stat, remove the stat from the GlobalStatSystem.
      GlobalStatSystem.Instance.RemoveStat(stat);
    }
  }

  /// <summary>
  /// Returns false and changes nothing for any type not listed. Add and remove use that result to
  /// route the stat elsewhere.
  /// </summary>
  public virtual bool UpdateStat(Stat.Type type, int amount) {
    var result = true;
    switch (type) {
      case Stat.Type.CreatureCriticalChanceIncrease: CriticalChanceIncrease += amount; break;
      case Stat.Type.CreatureCriticalDamageIncrease: CriticalDamageIncrease += amount; break;
      case Stat.Type.CreatureDamageIncrease: DamageIncrease += amount; break;
      case Stat.Type.CreatureDodgeChanceIncrease: DodgeChanceIncrease += amount; break;
      case Stat.Type.CreatureSpeedIncrease: SpeedIncrease += amount; break;
      case Stat.Type.CreatureDamageVsBoss: DamageVsBoss += amount; break;
      case Stat.Type.CreatureSkillDamageIncrease: SkillDamageIncrease += amount; break;
      case Stat.Type.CreatureSkillSpeedIncrease: SkillSpeedIncrease += amount; break;
      case Stat.Type.CreatureSelfDestruct: SelfDestruct += amount; break;
      case Stat.Type.CreatureThorn: Thorn += amount; break;
      default: result = false; break;
    }
    return result;
  }

  /// <summary>
  /// All bonus fields are zeroed and statList is emptied.
  /// </summary>
  public virtual void Reset() {
    // Reset variables.
    Level = 0;
    isLocked = true;
    DamageIncrease = 0;
    CriticalChanceIncrease = 0;
    CriticalDamageIncrease = 0;
    DodgeChanceIncrease = 0;
    SpeedIncrease = 0;
    DamageVsBoss = 0;
    SkillDamageIncrease = 0;
    SkillSpeedIncrease = 0;
    SelfDestruct = 0;
    Thorn = 0;
    statList.Clear();

    // Trigger event.
    if (OnStatsChanged != null) { OnStatsChanged(this); }
  }

  public CreatureSkinData GetSkinData(string skinName) {
    // A null key is rejected here because a Dictionary lookup with null throws.
    if (skinName == null) { return null; }

    // The dictionary is built lazily on first lookup, and again if it is still empty.
    if (skinDataDictionary == null || skinDataDictionary.Count == 0) {
      InitSkinDataDictionary();
    }

    if (skinDataDictionary.ContainsKey(skinName)) { return skinDataDictionary[skinName]; }

    return null;
  }

  protected virtual void InitSkinDataDictionary() {
    if (skinDataDictionary == null) { skinDataDictionary = new Dictionary<string, CreatureSkinData>(); }

    // When skin names repeat, the first entry in skinDataList wins.
    if (skinDataDictionary.Count == 0) {
      for (var i = 0; i < BaseSetting.skinDataList.Length; i++) {
        if (!skinDataDictionary.ContainsKey(BaseSetting.skinDataList[i].name)) {
          skinDataDictionary.Add(BaseSetting.skinDataList[i].name, BaseSetting.skinDataList[i]);
        }
      }
    }
  }

  /// <summary>
  /// Lock state, selected skin and bonuses are not written, so after a load they come from the
  /// defaults.
  /// </summary>
  public virtual string GetSaveGameData() {
    return JsonConvert.SerializeObject(new CreatureSlotSaveData {
      Lvl = Level
    });
  }

  public virtual void LoadSaveGameData(int versionNumber, string dataString) {
    var dataClass = JsonConvert.DeserializeObject<CreatureSlotSaveData>(dataString);
    Level = dataClass.Lvl;
  }
  #endregion
}

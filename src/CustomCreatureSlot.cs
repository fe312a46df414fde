using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// Custom creature slot that also saves final stats and spawns on a random timer while unlocked.
/// </summary>
public class CustomCreatureSlot : CreatureSlot, IAutoSpawnCreatureSlot {

  public float minSpawnInterval;
  public float maxSpawnInterval;

  /// <summary>
  /// The string save still holds only Level. The full final stats are saved through
  /// GetSaveGameDataClass.
  /// </summary>
  public override string GetSaveGameData() {
    return base.GetSaveGameData();
  }

  public override void LoadSaveGameData(int versionNumber, string dataString) {
    base.LoadSaveGameData(versionNumber, dataString);
  }

  public CreatureSlotSaveData GetSaveGameDataClass() {
    return new CustomCreatureSlotSaveData {
      Lvl = Level,
      Damage = FinalDamage,
      CritRate = FinalCriticalChance,
      CritDamage = FinalCriticalDamage,
      Dodge = FinalDodgeChance,
      Speed = FinalSpeed,
    };
  }

  public void LoadSaveGameDataClass(CreatureSlotSaveData dataClass) {
    // Any other save class is ignored and the slot keeps its current values.
    if (dataClass is CustomCreatureSlotSaveData) {
      var customCreatureSaveGame = dataClass as CustomCreatureSlotSaveData;
      Level = customCreatureSaveGame.Lvl;
      FinalDamage = customCreatureSaveGame.Damage;
      FinalCriticalChance = customCreatureSaveGame.CritRate;
      FinalCriticalDamage = customCreatureSaveGame.CritDamage;
      FinalDodgeChance = customCreatureSaveGame.Dodge;
      FinalSpeed = customCreatureSaveGame.Speed;
    }
  }

  public float AutoSpawnInterval {
    // A new random value is drawn on every read, so each spawn interval differs.
    get { return UnityEngine.Random.Range(minSpawnInterval, maxSpawnInterval); }
  }

  public bool IsAutoSpawnEnabled {
    get { return IsEnabled; }
  }
}

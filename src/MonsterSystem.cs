using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Lazily created singleton. It keeps one pool per monster prefab path, loaded per area (the
/// current one and the one ahead), spawns the monsters, remembers the last one spawned as the
/// active monster and relays their deaths. It also picks the special co-op boss of the day.
/// </summary>
public class MonsterSystem {

    private const float MONSTER_BODY_RADIUS = 150f;

    public event Action<Monster> OnMonsterDied;
    public event Action<Monster> OnMonsterDeactivated;
    public event Action<Monster> OnMonsterSettled;
    public event Action<Monster> OnBossTimerExpired;

    private static MonsterSystem instance;

    private Dictionary<string, ObjectPool> monsterPools = new Dictionary<string, ObjectPool>();
    private AreaSetting currentAreaSetting;

    public static MonsterSystem Instance
    {
        get
        {
            if (instance == null) {
                instance = new MonsterSystem ();
            }
            return instance;
        }
    }

    public static void DestroyInstance() {
        instance = null;
    }

    public Monster ActiveMonster { get; private set; }

    public CoopMonsterData CurrentSpecialMonsterData { get; private set; }

    #region Loading

    public void LoadAreaMonster(AreaSettingManager areaSettingManager, AreaSetting currentAreaSetting, AreaSetting nextAreaSetting) {
        this.currentAreaSetting = currentAreaSetting;
        foreach (var path in GetMonsterPrefabPaths (currentAreaSetting, nextAreaSetting)) {
            GetMonsterPool (path, false);
        }
    }

    /// <summary>
    /// Same as LoadAreaMonster, but each new pool fills over frames on the manager.
    /// </summary>
    public IEnumerator LoadAreaMonsterAsyncCoroutine(AreaSettingManager areaSettingManager, AreaSetting currentAreaSetting, AreaSetting nextAreaSetting) {
        this.currentAreaSetting = currentAreaSetting;
        foreach (var path in GetMonsterPrefabPaths (currentAreaSetting, nextAreaSetting)) {
            if (!monsterPools.ContainsKey (path)) {
                yield return areaSettingManager.StartCoroutine (GetMonsterPool (path, true).LoadAsyncCoroutine ());
            }
        }
    }

    IEnumerable<string> GetMonsterPrefabPaths(params AreaSetting[] areaSettings) {
        foreach (var areaSetting in areaSettings) {
            if (areaSetting == null) {
                continue;
            }
            var paths = new List<string> { areaSetting.bossPrefabPath, areaSetting.goldenMonsterPrefabPath, areaSetting.goldenBossPrefabPath };
            foreach (var monsterSet in areaSetting.monsterSets) {
                paths.AddRange (monsterSet.monstersPrefabPath);
            }
            foreach (var path in paths) {
                if (!string.IsNullOrEmpty (path)) {
                    yield return path;
                }
            }
        }
    }

    ObjectPool GetMonsterPool(string path, bool isAsync) {
        ObjectPool pool;
        if (!monsterPools.TryGetValue (path, out pool)) {
            pool = ObjectPoolManager.Instance.CreatePool (path, PrepareMonsterPrefab (Resources.Load<GameObject> (path)), null, 1,
                ObjectPool.GrowMode.AutoGrow, true, MonsterInstantiatedHandler, isAsync, !isAsync);
            monsterPools.Add (path, pool);
        }
        return pool;
    }

    /// <summary>
    /// A monster prefab needs its Monster on a trigger body that the creatures run into.
    /// </summary>
    static GameObject PrepareMonsterPrefab(GameObject prefab) {
        if (prefab.GetComponent<Monster> () == null) {
            var body = prefab.AddComponent<CircleCollider2D> ();
            body.isTrigger = true;
            body.radius = MONSTER_BODY_RADIUS;
            var monster = prefab.AddComponent<Monster> ();
            monster.circleCollider = body;
            monster.bodyRadius = MONSTER_BODY_RADIUS;
        }
        return prefab;
    }

    void MonsterInstantiatedHandler(GameObject monsterObject) {
        var monster = monsterObject.GetComponent<Monster> ();
        monster.OnDied += MonsterDiedHandler;
        monster.OnDeactivated += MonsterDeactivatedHandler;
    }

    #endregion

    #region Spawning

    public Monster SpawnMonster(Vector3 position, Monster.Type type, int level, bool isInvulnerable) {
        return Spawn (GetMonsterPrefabPath (type), position, type, level, isInvulnerable);
    }

    /// <summary>
    /// level is the co-op difficulty. An active event brings its own monsters.
    /// </summary>
    public Monster SpawnCoopMonster(Vector3 position, Monster.Type type, int level, bool isEventMonster = false) {
        var settings = MonsterSettings.Instance;
        CoopMonsterData monsterData;
        if (type == Monster.Type.CoopBoss) {
            monsterData = isEventMonster ? settings.coopEventSpecialMonsterData : CurrentSpecialMonsterData;
        } else {
            monsterData = isEventMonster ? settings.coopEventNormalMonsterData : settings.coopNormalMonsterData;
        }
        // The fight destroys its monster when it ends, so each is a new copy of the prefab.
        var monsterObject = UnityEngine.Object.Instantiate (PrepareMonsterPrefab (Resources.Load<GameObject> (monsterData.monsterPrefabPath)));
        MonsterInstantiatedHandler (monsterObject);
        return Place (monsterObject.GetComponent<Monster> (), position, type, level, false);
    }

    /// <summary>
    /// Bosses come from the current area's boss prefab, golden monsters from its golden ones and
    /// every other monster from a random one of its monster sets.
    /// </summary>
    string GetMonsterPrefabPath(Monster.Type type) {
        switch (type) {
        case Monster.Type.Boss:
        case Monster.Type.MiniBoss:
        case Monster.Type.DailyBoss:
            return currentAreaSetting.bossPrefabPath;
        case Monster.Type.Golden:
            return currentAreaSetting.goldenMonsterPrefabPath;
        case Monster.Type.GoldenBoss:
            return currentAreaSetting.goldenBossPrefabPath;
        default:
            return currentAreaSetting.monsterSets.Choice ().monstersPrefabPath.Choice ();
        }
    }

    Monster Spawn(string path, Vector3 position, Monster.Type type, int level, bool isInvulnerable) {
        return Place (GetMonsterPool (path, false).RequestObject ().GetComponent<Monster> (), position, type, level, isInvulnerable);
    }

    Monster Place(Monster monster, Vector3 position, Monster.Type type, int level, bool isInvulnerable) {
        monster.transform.position = position;
        monster.type = type;
        monster.level = level;
        monster.maxHealth = FormulaCalculations.CalculateMonsterHealth (level, type);
        monster.CurrentMovementState = Monster.MovementState.Entering;
        monster.gameObject.SetActive (true);
        monster.PreEnable (isInvulnerable);
        ActiveMonster = monster;
        monster.StartCoroutine (SettleCoroutine (monster));
        return monster;
    }

    /// <summary>
    /// A monster settles once whoever brought it in has stopped moving it (the frame after its
    /// spawn when nothing moves it).
    /// </summary>
    IEnumerator SettleCoroutine(Monster monster) {
        do {
            yield return null;
        } while (DOTween.IsTweening (monster.transform));
        monster.CurrentMovementState = Monster.MovementState.Stationary;
        if (OnMonsterSettled != null) {
            OnMonsterSettled (monster);
        }
    }

    #endregion

    #region Events

    void MonsterDiedHandler(Monster monster) {
        if (OnMonsterDied != null) {
            OnMonsterDied (monster);
        }
    }

    void MonsterDeactivatedHandler(Monster monster) {
        if (OnMonsterDeactivated != null) {
            OnMonsterDeactivated (monster);
        }
    }

    public void TriggerBossTimerExpired(Monster monster) {
        if (OnBossTimerExpired != null) {
            OnBossTimerExpired (monster);
        }
    }

    #endregion

    /// <summary>
    /// The special co-op boss changes every day through the list; during the event it is the
    /// event boss. Returns whether it changed.
    /// </summary>
    public bool RecheckCurrentCoopBossData(DateTime serverUtcTime, bool isEventActive) {
        var settings = MonsterSettings.Instance;
        var monsterData = isEventActive ? settings.coopEventSpecialMonsterData
            : settings.coopSpecialMonsterDataList [(int)((serverUtcTime.Date - DateTime.MinValue).TotalDays % settings.coopSpecialMonsterDataList.Length)];
        if (monsterData == CurrentSpecialMonsterData) {
            return false;
        }
        CurrentSpecialMonsterData = monsterData;
        return true;
    }
}

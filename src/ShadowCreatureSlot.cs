using System;
using UnityEngine;

/// <summary>
/// Mirrors a base player creature slot: data, setting and level come from the base, and this slot's
/// own fields hold only the extra shadow bonuses added on top.
/// </summary>
public class ShadowCreatureSlot : PlayerCreatureSlot
{
    private const int CREATURE_POOL_INITIAL_SIZE = 20;

    #region ShadowStuff

    public int ShadowDamageIncrease;

    public int ShadowCriticalChanceIncrease;

    public int ShadowCriticalDamageIncrease;

    public int ShadowDodgeChanceIncrease;
    public int ShadowSpeedIncrease;
    public int ShadowDamageVsBoss;
    public int ShadowSkillDamageIncrease;
    public int ShadowSkillSpeedIncrease;
    public int ShadowSelfDestruct;
    public int ShadowThorn;

    public ObjectPool CreaturePool { get; protected set; }

    public PlayerCreatureSlot BaseCreatureSlot { get; protected set; }

    public override CreatureData CreatureData
    {
        get
        {
            if (BaseCreatureSlot != null)
            {
                return BaseCreatureSlot.CreatureData;
            }

            return null;
        }
    }

    public override CreatureSlotBaseSetting BaseSetting
    {
        get
        {
            if (BaseCreatureSlot != null)
            {
                return BaseCreatureSlot.BaseSetting;
            }

            return null;
        }

        // Assignments are ignored; the setting always follows the base slot.
        set { }
    }

    public override string CreaturePrefabName
    {
        // A base name "x" gives "x_Shadow".
        get { return base.CreaturePrefabName + "_Shadow"; }
    }

    /// <summary>
    /// baseCreatureSlot must not be null. Handlers on the previous base are removed first so its
    /// events stop recalculating this slot.
    /// </summary>
    public void AssignBaseCreatureSlot(PlayerCreatureSlot baseCreatureSlot)
    {
        if (BaseCreatureSlot != null)
        {
            BaseCreatureSlot.OnStatsChanged -= BaseCreatureSlotStatsChangedHandler;
            BaseCreatureSlot.OnCreatureChanged -= BaseCreatureSlotCreatureChangedHandler;
            BaseCreatureSlot.OnUnlocked -= BaseCreatureSlotUnlockedHandler;
            BaseCreatureSlot.OnStatsRecalculated -= BaseCreatureSlotStatsRecalculated;
        }

        BaseCreatureSlot = baseCreatureSlot;

        // The pool is rebuilt because the prefab name follows the new base's creature data.
        UpdateCreaturePool();

        // If the base is still locked, this slot unlocks later through the base's OnUnlocked
        // event.
        if (!BaseCreatureSlot.IsLocked)
        {
            Unlock();
        }

        BaseCreatureSlot.OnStatsChanged += BaseCreatureSlotStatsChangedHandler;
        BaseCreatureSlot.OnCreatureChanged += BaseCreatureSlotCreatureChangedHandler;
        BaseCreatureSlot.OnUnlocked += BaseCreatureSlotUnlockedHandler;
        BaseCreatureSlot.OnStatsRecalculated += BaseCreatureSlotStatsRecalculated;
    }

    public void UpdateCreaturePool()
    {
        if (CreaturePool != null)
        {
            // The old pool is destroyed by name before the new one is created, so a stale pool is
            // not kept.
            ObjectPoolManager.Instance.DestroyPool(CreaturePool.poolName);
        }

        // The pool starts with 20 objects and grows on demand. Each new object points back to this
        // shadow slot, not to the base.
        CreaturePool = ObjectPoolManager.Instance.CreatePool(CreaturePrefabName, Creature,
            GameManager.Instance.creaturesContainer, CREATURE_POOL_INITIAL_SIZE, ObjectPool.GrowMode.AutoGrow, true,
            newCreatureObject => { newCreatureObject.GetComponent<Creature>().OriginCreatureSlot = this; }, true, true);
    }


    private void BaseCreatureSlotStatsRecalculated(CreatureSlot slot)
    {
        RecalculateStats();
    }

    private void BaseCreatureSlotUnlockedHandler(CreatureSlot slot)
    {
        Unlock();
    }

    private void BaseCreatureSlotCreatureChangedHandler(CreatureSlot slot)
    {
        UpdateCreaturePool();
    }

    private void BaseCreatureSlotStatsChangedHandler(CreatureSlot slot)
    {
        RecalculateStats();
    }

    public void RecalculateStats()
    {
        // Each value is the base's value plus the shadow bonus; for example, base DamageIncrease
        // 50 and ShadowDamageIncrease 20 give 70. The final values are then computed from these
        // sums.
        Level = BaseCreatureSlot.Level;
        DamageIncrease = BaseCreatureSlot.DamageIncrease + ShadowDamageIncrease;
        CriticalChanceIncrease = BaseCreatureSlot.CriticalChanceIncrease + ShadowCriticalChanceIncrease;
        CriticalDamageIncrease = BaseCreatureSlot.CriticalDamageIncrease + ShadowCriticalDamageIncrease;
        DodgeChanceIncrease = BaseCreatureSlot.DodgeChanceIncrease + ShadowDodgeChanceIncrease;
        SpeedIncrease = BaseCreatureSlot.SpeedIncrease + ShadowSpeedIncrease;
        DamageVsBoss = BaseCreatureSlot.DamageVsBoss + ShadowDamageVsBoss;
        SkillDamageIncrease = BaseCreatureSlot.SkillDamageIncrease + ShadowSkillDamageIncrease;
        SkillSpeedIncrease = BaseCreatureSlot.SkillSpeedIncrease + ShadowSkillSpeedIncrease;
        SelfDestruct = BaseCreatureSlot.SelfDestruct + ShadowSelfDestruct;
        Thorn = BaseCreatureSlot.Thorn + ShadowThorn;

        FinalDamage = FormulaCalculations.CalculateCreatureDamage(this, Level, true);
        FinalCriticalChance = FormulaCalculations.CalculateCriticalChance(this);
        FinalCriticalDamage = FormulaCalculations.CalculateCriticalDamage(this);
        FinalDodgeChance = FormulaCalculations.CalculateDodge(this);
        FinalDamageVsBoss = FormulaCalculations.CalculateDamageVsBoss(this);
        FinalSpeed = FormulaCalculations.CalculateSpeed(this);
    }

    public override void AddStat(Stat stat)
    {
        // A stat already in the list is ignored, so the same Stat is never counted twice.
        if (statList.Contains(stat))
        {
            return;
        }

        var added = true;
        switch (stat.type)
        {
            case Stat.Type.CreatureCriticalChanceIncrease:
                ShadowCriticalChanceIncrease += stat.amount;
                break;

            case Stat.Type.CreatureCriticalDamageIncrease:
                ShadowCriticalDamageIncrease += stat.amount;
                break;

            case Stat.Type.CreatureDamageIncrease:
                ShadowDamageIncrease += stat.amount;
                break;

            case Stat.Type.CreatureDodgeChanceIncrease:
                ShadowDodgeChanceIncrease += stat.amount;
                break;

            case Stat.Type.CreatureSpeedIncrease:
                ShadowSpeedIncrease += stat.amount;
                break;

            case Stat.Type.CreatureDamageVsBoss:
                ShadowDamageVsBoss += stat.amount;
                break;

            case Stat.Type.CreatureSkillDamageIncrease:
                ShadowSkillDamageIncrease += stat.amount;
                break;

            case Stat.Type.CreatureSkillSpeedIncrease:
                ShadowSkillSpeedIncrease += stat.amount;
                break;

            case Stat.Type.CreatureSelfDestruct:
                ShadowSelfDestruct += stat.amount;
                break;

            case Stat.Type.CreatureThorn:
                ShadowThorn += stat.amount;
                break;

            // Types not listed here are neither applied nor stored.
            default:
                added = false;
                break;
        }

        if (added)
        {
            statList.Add(stat);

            RecalculateStats();
        }
    }

    public override void RemoveStat(Stat stat)
    {
        // Only stats that were previously added can be removed, and the amount is subtracted
        // exactly as AddStat added it.
        if (!statList.Contains(stat))
        {
            return;
        }

        var removed = true;
        switch (stat.type)
        {
            case Stat.Type.CreatureCriticalChanceIncrease:
                ShadowCriticalChanceIncrease -= stat.amount;
                break;

            case Stat.Type.CreatureCriticalDamageIncrease:
                ShadowCriticalDamageIncrease -= stat.amount;
                break;

            case Stat.Type.CreatureDamageIncrease:
                ShadowDamageIncrease -= stat.amount;
                break;

            case Stat.Type.CreatureDodgeChanceIncrease:
                ShadowDodgeChanceIncrease -= stat.amount;
                break;

            case Stat.Type.CreatureSpeedIncrease:
                ShadowSpeedIncrease -= stat.amount;
                break;

            case Stat.Type.CreatureDamageVsBoss:
                ShadowDamageVsBoss -= stat.amount;
                break;

            case Stat.Type.CreatureSkillDamageIncrease:
                ShadowSkillDamageIncrease -= stat.amount;
                break;

            case Stat.Type.CreatureSkillSpeedIncrease:
                ShadowSkillSpeedIncrease -= stat.amount;
                break;

            case Stat.Type.CreatureSelfDestruct:
                ShadowSelfDestruct -= stat.amount;
                break;

            case Stat.Type.CreatureThorn:
                ShadowThorn -= stat.amount;
                break;

            default:
                removed = false;
                break;
        }

        if (removed)
        {
            statList.Remove(stat);

            RecalculateStats();
        }
    }

    #endregion
}

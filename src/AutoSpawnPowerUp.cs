using UnityEngine;

public class AutoSpawnPowerUp : PowerUp
{
    public Talent selectedTalent;
    public int spawnsPerSecondBase;
    public int spawnsPerSecondIncreasePerLevel;
    public int damageIncreaseBase;
    public int damageIncreasePerLevel;
    public Area spawnArea;

    private float previousSpawnTime = 0f;
    private float spawnInterval = 0f;

    private Talent currentInstanceTalent;
    private Stat damageBuff;
    private Stat talentDodgeBuff;
    private Stat talentCriticalBuff;
    private Stat talent2CriticalRateBuff;
    private Stat talent2CriticalDamageBuff;
    private Stat talent3DamageBuff;
    private Stat talent3BossDamageBuff;
    private Stat activatedCount;

    protected override bool Init() {
        if (base.Init()) {
            damageBuff = new Stat();
            damageBuff.type = Stat.Type.CreatureSkillDamageIncrease;

            talentDodgeBuff = new Stat(Stat.Type.CreatureDodgeChanceIncrease, 20);
            talentCriticalBuff = new Stat(Stat.Type.CreatureCriticalDamageIncrease, 100);
            talent2CriticalRateBuff = new Stat(Stat.Type.CreatureCriticalChanceIncrease, 15);
            talent2CriticalDamageBuff = new Stat(Stat.Type.CreatureCriticalDamageIncrease, 50);
            talent3DamageBuff = new Stat(Stat.Type.CreatureDamageIncrease, 25);
            talent3BossDamageBuff = new Stat(Stat.Type.CreatureDamageVsBoss, 25);

            activatedCount = new Stat();
            activatedCount.type = Stat.Type.ActivatedSkillCount;
            activatedCount.amount = 1;

            return true;
        }

        return false;
    }

    protected override void Update() {
        base.Update();

        if (IsActive) {
            // Catch-up schedule: one spawn at time 0, then one per interval until the schedule
            // passes activeDuration, so a long frame can spawn several at once. At 4 per second
            // the interval is 0.25, so by 0.6 three have spawned.
            while (previousSpawnTime < activeDuration) {
                SpawnCreature();
                previousSpawnTime += spawnInterval;
            }
        }
    }

    protected override void ActivateInternal() {
        base.ActivateInternal();

        // The talent is copied so Deactivate removes the buffs that were added, even if
        // selectedTalent changes while active.
        currentInstanceTalent = (Talent)selectedTalent;
        previousSpawnTime = 0;
        // With 0 spawns per second the float division gives infinity, so only the spawn at time 0
        // happens. Level changes apply from the next activation.
        spawnInterval = 1f / GetSpawnsPerSecond();
        damageBuff.amount = GetDamageIncrease();

        // The same Stat object goes to every shadow slot, and Deactivate removes that same object
        // from each.
        foreach (CreatureSlot shadowCreatureSlot in PlayerCreatureSystem.Instance.ShadowCreatureSlots) {
            shadowCreatureSlot.AddStat(damageBuff);
        }

        // Each talent buffs one shadow slot, at index 0, 1 or 2, so at least three slots are
        // needed; None adds nothing.
        switch ((Talent)currentInstanceTalent) {
            case Talent.SpeedAndCritical:
                PlayerCreatureSystem.Instance.ShadowCreatureSlots[0].AddStat(talentDodgeBuff);
                PlayerCreatureSystem.Instance.ShadowCreatureSlots[0].AddStat(talentCriticalBuff);

                break;
            case Talent.SelfDestruct:
                PlayerCreatureSystem.Instance.ShadowCreatureSlots[1].AddStat(talent2CriticalRateBuff);
                PlayerCreatureSystem.Instance.ShadowCreatureSlots[1].AddStat(talent2CriticalDamageBuff);

                break;
            case Talent.DodgeAndThorn:
                PlayerCreatureSystem.Instance.ShadowCreatureSlots[2].AddStat(talent3DamageBuff);
                PlayerCreatureSystem.Instance.ShadowCreatureSlots[2].AddStat(talent3BossDamageBuff);

                break;
        }

        GlobalStatSystem.Instance.AddStat(activatedCount);

        AudioManager.Instance.PlaySoundEffect(Audio.SHADOW_SWARM_SPAWN);
    }

    public override void Deactivate() {
        base.Deactivate();

        foreach (CreatureSlot shadowCreatureSlot in PlayerCreatureSystem.Instance.ShadowCreatureSlots) {
            shadowCreatureSlot.RemoveStat(damageBuff);
        }

        switch ((Talent)currentInstanceTalent) {
            case Talent.SpeedAndCritical:
                PlayerCreatureSystem.Instance.ShadowCreatureSlots[0].RemoveStat(talentDodgeBuff);
                PlayerCreatureSystem.Instance.ShadowCreatureSlots[0].RemoveStat(talentCriticalBuff);

                break;
            case Talent.SelfDestruct:
                PlayerCreatureSystem.Instance.ShadowCreatureSlots[1].RemoveStat(talent2CriticalRateBuff);
                PlayerCreatureSystem.Instance.ShadowCreatureSlots[1].RemoveStat(talent2CriticalDamageBuff);

                break;
            case Talent.DodgeAndThorn:
                PlayerCreatureSystem.Instance.ShadowCreatureSlots[2].RemoveStat(talent3DamageBuff);
                PlayerCreatureSystem.Instance.ShadowCreatureSlots[2].RemoveStat(talent3BossDamageBuff);

                break;
        }

        GlobalStatSystem.Instance.RemoveStat(activatedCount);
    }

    public override float CalculateActualDuration() {
        // A base duration of 10 with a 50 increase gives 15.
        return base.CalculateActualDuration() * (1 + GlobalStatSystem.Instance.SkillAutoSpawnDurationIncrease / 100f);
    }

    public override float CalculateActualCooldown() {
        // A base cooldown of 60 with a 25 reduction gives 45; a reduction of 100 or more gives
        // zero or less.
        return base.CalculateActualCooldown() * (1 - GlobalStatSystem.Instance.SkillAutoSpawnCooldownReduce / 100f);
    }

    //Util

    public int GetSpawnsPerSecond() {
        // Level 1 or below yields the base; base 2 with 1 per level at level 5 gives 6.
        return spawnsPerSecondBase + (Mathf.Max(0, level - 1) * spawnsPerSecondIncreasePerLevel);
    }

    public int GetDamageIncrease() {
        return damageIncreaseBase + (Mathf.Max(0, level - 1) * damageIncreasePerLevel);
    }

    public override string GetDescriptionDynamicValueString() {
        // The increase is shown offset by 100, so 30 is shown as 130.
        return (GetDamageIncrease() + 100).ToString();
    }

    public override string GetNextLevelDifferenceValueString() {
        return damageIncreasePerLevel.ToString();
    }

    private void SpawnCreature() {
        CreatureSpawnManager.Instance.SpawnShadowCreature(spawnArea.GetRandomPosition());
    }

    protected override void SetTalent(int talent) {
        selectedTalent = (Talent)talent;
        base.SetTalent(talent);
    }

    protected override int GetTalent() {
        return (int)selectedTalent;
    }

    public override string GetTalentAnalyticsName() {
        switch (selectedTalent) {
            case Talent.SpeedAndCritical:
                return "ShadowSwarm:AmethystSwarm";
            case Talent.SelfDestruct:
                return "ShadowSwarm:EmeraldSwarm";
            case Talent.DodgeAndThorn:
                return "ShadowSwarm:GarnetSwarm";
        }

        return base.GetTalentAnalyticsName();
    }

    public enum Talent {
        None,
        SpeedAndCritical,
        SelfDestruct,
        DodgeAndThorn
    }
}

using UnityEngine;

public class ExtraAutoCreaturePowerUp : PowerUp
{
    private const int EXTRA_CRAB_AMOUNT = 1;

    public Talent selectedTalent;
    public int damageIncreaseBase;
    public int damageIncreasePerLevel;
    public float talentIncreasedSpawnSpeedMultiplier;
    public float talentIncreasedDurationMultiplier;
    public float talentIncreasedVsBossMultiplier;

    private Talent currentInstanceTalent;
    private bool currentInstanceEnhanced;
    private Stat extraAutoCreatureBuff;
    private Stat increasedQueenCriticalExtraDamageBuff;
    private Stat talentIncreasedQueenSpawnSpeedBuff;
    private Stat talentIncreasedQueenVsBossBuff;
    private Stat skillIncreasedSpeedBuff;
    private Stat skillIncreasedDamageBuff;
    private Stat activatedCount;

    protected override bool Init() {
        if (base.Init()) {
            increasedQueenCriticalExtraDamageBuff = new Stat();
            increasedQueenCriticalExtraDamageBuff.type = Stat.Type.AllAutoCreatureCriticalExtraDamage;

            talentIncreasedQueenSpawnSpeedBuff = new Stat();
            talentIncreasedQueenSpawnSpeedBuff.type = Stat.Type.AllAutoCreatureSpawnSpeedIncrease;
            // Stored in hundredths, rounded: a 0.5 multiplier becomes 50.
            talentIncreasedQueenSpawnSpeedBuff.amount = Mathf.RoundToInt(talentIncreasedSpawnSpeedMultiplier * 100);

            talentIncreasedQueenVsBossBuff = new Stat();
            talentIncreasedQueenVsBossBuff.type = Stat.Type.AllAutoCreatureDamageVsBoss;
            talentIncreasedQueenVsBossBuff.amount = Mathf.RoundToInt(talentIncreasedVsBossMultiplier * 100);

            // Fixed at 100; only the damage part scales, with SkillExtraAutoEnhance.
            skillIncreasedSpeedBuff = new Stat(Stat.Type.AllAutoCreatureSkillSpeedIncrease, 100);
            skillIncreasedDamageBuff = new Stat();
            skillIncreasedDamageBuff.type = Stat.Type.AllAutoCreatureSkillDamageIncrease;

            activatedCount = new Stat();
            activatedCount.type = Stat.Type.ActivatedSkillCount;
            activatedCount.amount = 1;

            return true;
        }

        return false;
    }

    protected override void ActivateInternal() {
        base.ActivateInternal();

        currentInstanceTalent = (Talent)selectedTalent;

        // The integer increase is scaled by 100, so 3 gives 300. It is recomputed on each
        // activation so it follows the level.
        increasedQueenCriticalExtraDamageBuff.amount = GetDamageIncrease() * 100;
        GlobalStatSystem.Instance.AddStat(increasedQueenCriticalExtraDamageBuff);

        // None and IncreasedDuration add no stat here; IncreasedDuration acts through
        // CalculateActualDuration.
        if (currentInstanceTalent == Talent.IncreasedQueenSpawnSpeed) {
            GlobalStatSystem.Instance.AddStat(talentIncreasedQueenSpawnSpeedBuff);
        } else if (currentInstanceTalent == Talent.IncreasedQueenVsBoss) {
            GlobalStatSystem.Instance.AddStat(talentIncreasedQueenVsBossBuff);
        }

        // Enhancement is decided once per activation and remembered, so Deactivate removes exactly
        // the stats added even if SkillExtraAutoEnhance changes meanwhile.
        currentInstanceEnhanced = GlobalStatSystem.Instance.SkillExtraAutoEnhance > 0;

        if (currentInstanceEnhanced) {
            skillIncreasedDamageBuff.amount = GlobalStatSystem.Instance.SkillExtraAutoEnhance;
            GlobalStatSystem.Instance.AddStat(skillIncreasedSpeedBuff);
            GlobalStatSystem.Instance.AddStat(skillIncreasedDamageBuff);
        }

        // Only creatures already active and spawned from an AutoCreature slot get the effect;
        // later spawns do not.
        foreach (var creature in CreatureSpawnManager.Instance.allActiveCreatures) {
            if (creature.OriginCreatureSlot.CreatureType == UpgradeSystem.CreatureUpgradeType.AutoCreature) {
                var effectObject = ObjectPoolManager.Instance.GetPool("QueenFrenzy").RequestObject();
                creature.AttachEffect("QueenFrenzy", effectObject.GetComponent<AttachedEffect>(), true);

                var frenzyEffect = effectObject.GetComponent<QueenFrenzyEffect>();
                frenzyEffect.SetIsEnhanced(currentInstanceEnhanced);

                // The pooled object is attached and configured before it is activated.
                effectObject.SetActive(true);
            }
        }

        GlobalStatSystem.Instance.AddStat(activatedCount);

        AudioManager.Instance.PlaySoundEffect(Audio.QUEEN_FRENZY_ACTIVATE);
    }

    public override void Deactivate() {
        base.Deactivate();

        GlobalStatSystem.Instance.RemoveStat(increasedQueenCriticalExtraDamageBuff);

        if (currentInstanceTalent == Talent.IncreasedQueenSpawnSpeed) {
            GlobalStatSystem.Instance.RemoveStat(talentIncreasedQueenSpawnSpeedBuff);
        } else if (currentInstanceTalent == Talent.IncreasedQueenVsBoss) {
            GlobalStatSystem.Instance.RemoveStat(talentIncreasedQueenVsBossBuff);
        }

        if (currentInstanceEnhanced) {
            GlobalStatSystem.Instance.RemoveStat(skillIncreasedSpeedBuff);
            GlobalStatSystem.Instance.RemoveStat(skillIncreasedDamageBuff);
        }

        // Removal is asked of every active creature, not just AutoCreature ones.
        foreach (Creature creature in CreatureSpawnManager.Instance.allActiveCreatures) {
            creature.RemoveEffect("QueenFrenzy");
        }

        GlobalStatSystem.Instance.RemoveStat(activatedCount);
    }

    public override float CalculateActualDuration() {
        float actualDuration = base.CalculateActualDuration();

        // Uses the current selection, not the activation's copy. Factors multiply: 10 seconds with
        // a 0.5 talent and a 20 increase gives 10 × 1.5 × 1.2 = 18.
        if (selectedTalent == Talent.IncreasedDuration) {
            return actualDuration * (1 + talentIncreasedDurationMultiplier)
                * (1 + GlobalStatSystem.Instance.SkillExtraAutoDurationIncrease / 100f);
        }

        return actualDuration * (1 + GlobalStatSystem.Instance.SkillExtraAutoDurationIncrease / 100f);
    }

    public override float CalculateActualCooldown() {
        // A reduction of 25 turns a base cooldown of 60 into 45.
        return base.CalculateActualCooldown() * (1 - GlobalStatSystem.Instance.SkillExtraAutoCooldownReduce / 100f);
    }

    //Util

    public int GetDamageIncrease() {
        // Level 1 or below yields the base; each further level adds damageIncreasePerLevel.
        return damageIncreaseBase + (Mathf.Max(0, level - 1) * damageIncreasePerLevel);
    }

    public override string GetDescriptionDynamicValueString() {
        return GetDamageIncrease().ToString();
    }

    public override string GetNextLevelDifferenceValueString() {
        return damageIncreasePerLevel.ToString();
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
            case Talent.IncreasedQueenSpawnSpeed:
                return "QueenFrenzy:EmpoweredGenes";
            case Talent.IncreasedDuration:
                return "QueenFrenzy:RelentlessAssault";
            case Talent.IncreasedQueenVsBoss:
                return "QueenFrenzy:AlphaHunter";
        }

        return base.GetTalentAnalyticsName();
    }

    public enum Talent {
        None,
        IncreasedQueenSpawnSpeed,
        IncreasedDuration,
        IncreasedQueenVsBoss
    }
}

using UnityEngine;

public class CriticalPowerUp : PowerUp
{
    public Talent selectedTalent;
    public int criticalRateBase;
    public int criticalRateIncreasePerLevel;
    public float talentConstantDamagePerSecond;
    public float talentSlowAttackCooldownSpeed;
    public float talentCriticalDamageIncreaseAmount;

    private Talent currentInstanceTalent;
    private Stat criticalRateBuff;
    private Stat talentConstantDamageBuff;
    private Stat talentSlowAttackCooldownBuff;
    private Stat talentCriticalDamageBuff;
    private Stat activatedCount;
    private float nextPoisonTime;

    protected override bool Init() {
        if (base.Init()) {
            criticalRateBuff = new Stat();
            criticalRateBuff.type = Stat.Type.AllCreatureCriticalChanceIncrease;
            // Set here and again on each activation, so the amount follows the level at activation
            // time.
            criticalRateBuff.amount = GetCriticalRateAmount();

            talentConstantDamageBuff = new Stat();
            talentConstantDamageBuff.type = Stat.Type.ConstantDamageToMonster;
            // Fractional settings are stored in hundredths, rounded: 0.5 per second becomes 50.
            talentConstantDamageBuff.amount = Mathf.RoundToInt(talentConstantDamagePerSecond * 100);

            talentSlowAttackCooldownBuff = new Stat();
            talentSlowAttackCooldownBuff.type = Stat.Type.BossTimerSpeedReduce;
            // The reduction is what the speed factor leaves out of 1: 0.7 becomes 30, and a factor
            // above 1 gives a negative amount.
            talentSlowAttackCooldownBuff.amount = Mathf.RoundToInt((1 - talentSlowAttackCooldownSpeed) * 100);

            talentCriticalDamageBuff = new Stat();
            talentCriticalDamageBuff.type = Stat.Type.AllCreatureCriticalDamageIncrease;
            // For example 0.25 becomes 25.
            talentCriticalDamageBuff.amount = Mathf.RoundToInt(talentCriticalDamageIncreaseAmount * 100);

            activatedCount = new Stat();
            activatedCount.type = Stat.Type.ActivatedSkillCount;
            activatedCount.amount = 1;

            return true;
        }

        return false;
    }

    protected override void ActivateInternal() {
        base.ActivateInternal();

        // The talent is copied so Deactivate removes the same stat and stops the same effect that
        // activation started.
        currentInstanceTalent = (Talent)selectedTalent;
        criticalRateBuff.amount = GetCriticalRateAmount();
        GlobalStatSystem.Instance.AddStat(criticalRateBuff);

        // Exactly one smoke effect plays per activation; None and any unlisted value use the basic
        // one.
        switch (currentInstanceTalent) {
            case Talent.ConstantDamageToMonster:
                GlobalStatSystem.Instance.AddStat(talentConstantDamageBuff);
                EffectsManager.Instance.PlayEffect(EffectsManager.Effects.SmokeScreen_Poison);
                break;
            case Talent.SlowAttackCooldown:
                GlobalStatSystem.Instance.AddStat(talentSlowAttackCooldownBuff);
                EffectsManager.Instance.PlayEffect(EffectsManager.Effects.SmokeScreen_Slow);
                break;
            case Talent.CriticalDamage:
                GlobalStatSystem.Instance.AddStat(talentCriticalDamageBuff);
                EffectsManager.Instance.PlayEffect(EffectsManager.Effects.SmokeScreen_CriticalDamage);
                break;
            default:
                EffectsManager.Instance.PlayEffect(EffectsManager.Effects.SmokeScreen_Basic);
                break;
        }

        GlobalStatSystem.Instance.AddStat(activatedCount);

        AudioManager.Instance.PlaySoundEffect(Audio.SMOKESCREEN_START);
    }

    protected override void Update() {
        base.Update();
        // Poison Cloud: each second the monster in view takes ConstantDamageToMonster hundredths
        // of the crabs' average damage, the measure the spiky vines' hits use.
        Monster monster = MonsterSystem.Instance.ActiveMonster;
        if (GlobalStatSystem.Instance.ConstantDamageToMonster > 0 && monster != null && Time.time >= nextPoisonTime) {
            nextPoisonTime = Time.time + 1f;
            monster.ReceiveDamage(PlayerCreatureSystem.Instance.AverageDamage * (GlobalStatSystem.Instance.ConstantDamageToMonster / 100f));
        }
    }

    public override void Deactivate() {
        base.Deactivate();

        GlobalStatSystem.Instance.RemoveStat(criticalRateBuff);

        // Mirrors activation using the copied talent, not the current selection.
        switch (currentInstanceTalent) {
            case Talent.ConstantDamageToMonster:
                GlobalStatSystem.Instance.RemoveStat(talentConstantDamageBuff);
                EffectsManager.Instance.StopEffect(EffectsManager.Effects.SmokeScreen_Poison);
                break;
            case Talent.SlowAttackCooldown:
                GlobalStatSystem.Instance.RemoveStat(talentSlowAttackCooldownBuff);
                EffectsManager.Instance.StopEffect(EffectsManager.Effects.SmokeScreen_Slow);
                break;
            case Talent.CriticalDamage:
                GlobalStatSystem.Instance.RemoveStat(talentCriticalDamageBuff);
                EffectsManager.Instance.StopEffect(EffectsManager.Effects.SmokeScreen_CriticalDamage);
                break;
            default:
                EffectsManager.Instance.StopEffect(EffectsManager.Effects.SmokeScreen_Basic);
                break;
        }

        GlobalStatSystem.Instance.RemoveStat(activatedCount);

        AudioManager.Instance.PlaySoundEffect(Audio.SMOKESCREEN_START);
    }

    public override float CalculateActualDuration() {
        return base.CalculateActualDuration() * (1 + GlobalStatSystem.Instance.SkillCriticalDurationIncrease / 100f);
    }

    public override float CalculateActualCooldown() {
        return base.CalculateActualCooldown() * (1 - GlobalStatSystem.Instance.SkillCriticalCooldownReduce / 100f);
    }

    //Util

    public int GetCriticalRateAmount() {
        // Level 1 or below yields the base; base 10 with 2 per level at level 4 gives 16.
        return criticalRateBase + (Mathf.Max(0, level - 1) * criticalRateIncreasePerLevel);
    }

    public override string GetDescriptionDynamicValueString() {
        return GetCriticalRateAmount().ToString();
    }

    public override string GetNextLevelDifferenceValueString() {
        return criticalRateIncreasePerLevel.ToString();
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
            case Talent.ConstantDamageToMonster:
                return "Smokescreen:PoisonCloud";
            case Talent.SlowAttackCooldown:
                return "Smokescreen:AmmoniaCloud";
            case Talent.CriticalDamage:
                return "Smokescreen:DenseCloud";
        }

        return base.GetTalentAnalyticsName();
    }

    /// <summary>
    /// Stops the same smoke effect Deactivate stops, chosen by the copied talent.
    /// </summary>
    private void StopEffect() {
        switch (currentInstanceTalent) {
            case Talent.ConstantDamageToMonster:
                EffectsManager.Instance.StopEffect(EffectsManager.Effects.SmokeScreen_Poison);
                break;
            case Talent.SlowAttackCooldown:
                EffectsManager.Instance.StopEffect(EffectsManager.Effects.SmokeScreen_Slow);
                break;
            case Talent.CriticalDamage:
                EffectsManager.Instance.StopEffect(EffectsManager.Effects.SmokeScreen_CriticalDamage);
                break;
            default:
                EffectsManager.Instance.StopEffect(EffectsManager.Effects.SmokeScreen_Basic);
                break;
        }
    }

    /// <summary>
    /// Only the effect is stopped here, before base.PrestigeReset runs; this method removes no
    /// stats.
    /// </summary>
    public override void PrestigeReset() {
        if (IsActive) {
            StopEffect();
        }

        base.PrestigeReset();
    }

    /// <summary>
    /// SetTalent casts stored integers to these values, so their order must stay fixed; 0 is None.
    /// </summary>
    public enum Talent {
        None,
        ConstantDamageToMonster,
        SlowAttackCooldown,
        CriticalDamage
    }
}

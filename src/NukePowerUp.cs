using UnityEngine;
using DG.Tweening;
using System.Collections;

/// <summary>
/// Crab ability. Each activation queues 1 + SkillNukeEnhance crabs, and one coroutine sends them
/// across the screen one after another.
/// </summary>
public class NukePowerUp : PowerUp
{
    public enum Talent
    {
        None,
        Mother,
        Commander,
        Guardian
    }

    public Talent selectedTalent = Talent.None;

    /// <summary>
    /// The damage will be the user's average damage times the multiplier.
    /// </summary>
    public int damageMultiplierBase;
    public int damageMultiplierIncreasePerLevel;
    public Transform crabTransform;
    public Transform crabClawTransform;

    public int talentMotherCrablingCount;

    public float talentCommanderSpeedIncrease;
    public float talentCommanderDamageIncrease;

    public float talentGuardianDodgeIncrease;
    public int talentGuardianDamageMultiplier;

    public AnimationCurve curve;

    /// <summary>
    /// Snapshot of selectedTalent taken at activation. Deactivate removes only the buffs this
    /// snapshot added, even if the talent changes while the crab is active.
    /// </summary>
    private Talent currentInstanceTalent = Talent.None;

    private Stat talentCommanderSpeedBuff;
    private Stat talentCommanderDamageBuff;

    private Stat talentGuardianShieldBuff;
    private Stat talentGuardianAutoShieldBuff;

    private Stat activatedCount;

    private int remainingCrabCount;

    private bool crabCoroutineRunning;

    public const float ENHANCED_MULTIPLIER = 10f;

    private ObjectPool _crabChildPool;
    private ObjectPool CrabChildPool
    {
        get
        {
            if (_crabChildPool == null)
            {
                _crabChildPool = ObjectPoolManager.Instance.GetPool("NukePowerUp_Child");
            }
            return _crabChildPool;
        }
    }

    /// <summary>
    /// The Stat objects are built once here. The same instances are passed to AddStat on activation
    /// and to RemoveStat in Deactivate.
    /// </summary>
    protected override bool Init ()
    {
        if (base.Init())
        {
            talentCommanderSpeedBuff = new Stat();
            talentCommanderSpeedBuff.type = Stat.Type.AllCreatureSkillSpeedIncrease;
            // Fractions become whole percents here, so 0.15 is stored as 15.
            talentCommanderSpeedBuff.amount = Mathf.RoundToInt(talentCommanderSpeedIncrease * 100);

            talentCommanderDamageBuff = new Stat();
            talentCommanderDamageBuff.type = Stat.Type.AllCreatureSkillDamageIncrease;
            talentCommanderDamageBuff.amount = Mathf.RoundToInt(talentCommanderDamageIncrease * 100);

            talentGuardianShieldBuff = new Stat();
            talentGuardianShieldBuff.type = Stat.Type.BubbleShieldOn;
            talentGuardianShieldBuff.amount = 1;

            talentGuardianAutoShieldBuff = new Stat();
            talentGuardianAutoShieldBuff.type = Stat.Type.AutoBubbleShieldOn;
            talentGuardianAutoShieldBuff.amount = 1;

            activatedCount = new Stat();
            activatedCount.type = Stat.Type.ActivatedSkillCount;
            activatedCount.amount = 1;

            return true;
        }
        return false;
    }

    public override void Activate()
    {
        // The crab count is raised before the base call because the base call reaches
        // ActivateInternal, which starts the coroutine that consumes this count. With
        // SkillNukeEnhance 2, three crabs are queued.
        remainingCrabCount += 1 + MonoSingleton<GlobalStatSystem>.Instance.SkillNukeEnhance;
        base.Activate();
    }

    public override void ActivateSpecial()
    {
        remainingCrabCount += 1 + MonoSingleton<GlobalStatSystem>.Instance.SkillNukeEnhance;
        base.ActivateSpecial();
    }

    /// <summary>
    /// When the ability is already active, the base call only extends the duration. The added crabs
    /// join the queue, and the coroutine is started again if it has already finished.
    /// </summary>
    public override void StackableActivate()
    {
        remainingCrabCount += 1 + MonoSingleton<GlobalStatSystem>.Instance.SkillNukeEnhance;
        base.StackableActivate();
        if (!crabCoroutineRunning && remainingCrabCount > 0)
        {
            StartCoroutine(ActivateCoroutine());
        }
    }

    protected override void ActivateInternal ()
    {
        base.ActivateInternal();

        currentInstanceTalent = selectedTalent;
        if (currentInstanceTalent == Talent.Guardian)
        {
            MonoSingleton<GlobalStatSystem>.Instance.AddStat(talentGuardianShieldBuff);
            MonoSingleton<GlobalStatSystem>.Instance.AddStat(talentGuardianAutoShieldBuff);

            // Only creatures without a shield get one. Both creature types use the same effect
            // key, but each draws from its own pool. Deactivate removes the two stats but leaves
            // these per-creature shields in place.
            foreach (Creature creature in MonoSingleton<CreatureSpawnManager>.Instance.allActiveCreatures)
            {
                if (!creature.hasBubbleShield)
                {
                    creature.hasBubbleShield = true;
                    if (creature.OriginCreatureSlot.CreatureType == UpgradeSystem.CreatureUpgradeType.PlayerCreature)
                    {
                        var obj = MonoSingleton<ObjectPoolManager>.Instance.GetPool("GeneticSplit_BubbleShield").RequestObject();
                        creature.AttachEffect("GeneticSplit_BubbleShield", obj.GetComponent<AttachedEffect>(), false);
                        obj.SetActive(true);
                    }
                    else if (creature.OriginCreatureSlot.CreatureType == UpgradeSystem.CreatureUpgradeType.AutoCreature)
                    {
                        var obj = MonoSingleton<ObjectPoolManager>.Instance.GetPool("GeneticSplit_BubbleShield_Queen").RequestObject();
                        creature.AttachEffect("GeneticSplit_BubbleShield", obj.GetComponent<AttachedEffect>(), false);
                        obj.SetActive(true);
                    }
                }
            }
        }
        else if (currentInstanceTalent == Talent.Commander)
        {
            MonoSingleton<GlobalStatSystem>.Instance.AddStat(talentCommanderSpeedBuff);
            MonoSingleton<GlobalStatSystem>.Instance.AddStat(talentCommanderDamageBuff);

            // Other creature types get no aura. Deactivate removes the aura from every active
            // creature by this single key.
            foreach (Creature creature in MonoSingleton<CreatureSpawnManager>.Instance.allActiveCreatures)
            {
                if (creature.OriginCreatureSlot.CreatureType == UpgradeSystem.CreatureUpgradeType.PlayerCreature)
                {
                    var obj = MonoSingleton<ObjectPoolManager>.Instance.GetPool("ColossalCrab_CommanderAura").RequestObject();
                    creature.AttachEffect("ColossalCrab_CommanderAura", obj.GetComponent<AttachedEffect>(), true);
                    obj.SetActive(true);
                }
                else if (creature.OriginCreatureSlot.CreatureType == UpgradeSystem.CreatureUpgradeType.AutoCreature)
                {
                    var obj = MonoSingleton<ObjectPoolManager>.Instance.GetPool("ColossalCrab_CommanderAura_Queen").RequestObject();
                    creature.AttachEffect("ColossalCrab_CommanderAura", obj.GetComponent<AttachedEffect>(), true);
                    obj.SetActive(true);
                }
            }
        }

        // Added for every talent and removed in Deactivate, so it counts activations that are
        // still running.
        MonoSingleton<GlobalStatSystem>.Instance.AddStat(activatedCount);

        Debug.Log("activate nuke internal");

        // The coroutine is not tied to the duration timer and can keep running after Deactivate.
        StartCoroutine(ActivateCoroutine());
    }

    public override void Deactivate ()
    {
        base.Deactivate();

        Debug.Log("deactivate nuke");

        if (currentInstanceTalent == Talent.Guardian)
        {
            MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(talentGuardianShieldBuff);
            MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(talentGuardianAutoShieldBuff);
        }
        else if (currentInstanceTalent == Talent.Commander)
        {
            MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(talentCommanderSpeedBuff);
            MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(talentCommanderDamageBuff);

            foreach (Creature creature in MonoSingleton<CreatureSpawnManager>.Instance.allActiveCreatures)
            {
                creature.RemoveEffect("ColossalCrab_CommanderAura");
            }
        }

        MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(activatedCount);
    }

    /// <summary>
    /// Mother uses a fixed 3.75 s per crab, which is 1.0 s rise plus 0.75 s of crablings plus 2.0 s
    /// exit. With SkillNukeEnhance 1 this gives 7.5 s.
    /// </summary>
    public override float CalculateActualDuration()
    {
        float actualDuration;

        switch (selectedTalent)
        {
            case Talent.Mother:
                actualDuration = 3.75f*(1 + MonoSingleton<GlobalStatSystem>.Instance.SkillNukeEnhance);
                break;
            default:
                actualDuration = defaultDuration*(1 + MonoSingleton<GlobalStatSystem>.Instance.SkillNukeEnhance);
                break;
        }
        
        return actualDuration;
    }

    public override float CalculateActualCooldown ()
    {
        // The reduction is a percent. A value of 20 gives 0.8 times the base cooldown, and 100
        // gives zero.
        return base.CalculateActualCooldown() * (1 - (MonoSingleton<GlobalStatSystem>.Instance.SkillNukeCooldownReduce / 100f));
    }

    protected int GetDamageMultiplier ()
    {
        // Levels 0 and 1 both give the base value. With base 10, an increase of 2 per level and
        // level 5, the result is 18.
        return damageMultiplierBase + Mathf.Max(0, (level - 1)) * damageMultiplierIncreasePerLevel;
    }

    public override string GetDescriptionDynamicValueString ()
    {
        return GetDamageMultiplier().ToString();
    }

    public override string GetNextLevelDifferenceValueString ()
    {
        return damageMultiplierIncreasePerLevel.ToString();
    }

    protected override void SetTalent (int talent)
    {
        // Talent ids are cast straight to the enum, so ids 0 to 3 map to None, Mother, Commander
        // and Guardian in that order.
        selectedTalent = (Talent)talent;
        base.SetTalent(talent);
    }

    protected override int GetTalent ()
    {
        return (int)selectedTalent;
    }

    public override string GetTalentAnalyticsName ()
    {
        switch (selectedTalent)
        {
            case Talent.Mother:
                return "ColossalCrab:CrabMother";
            case Talent.Commander:
                return "ColossalCrab:CrabCommander";
            case Talent.Guardian:
                return "ColossalCrab:CrabGuardian";

        }
        return base.GetTalentAnalyticsName();
    }

    IEnumerator ActivateCoroutine ()
    {
        // Each pass sends one crab. The count is re-read every pass, so crabs added mid-run are
        // also sent.
        crabCoroutineRunning = true;
        while (remainingCrabCount > 0)
        {
            yield return null;

            remainingCrabCount--;

            MonoSingleton<CreatureSpawnManager>.Instance.PlayKingMountMoveBehind();

            // The moves below are relative, so the crab is reset to the origin before each pass.
            // The previous crab ended 2400 or 2500 units up.
            crabTransform.localPosition = new Vector3(0, 0, 0);
            crabTransform.gameObject.SetActive(true);

            // The multiplier is recomputed for every crab, so a level change affects later crabs.
            var totalDamageMultiplier = GetDamageMultiplier();
            if (currentInstanceTalent == Talent.Guardian)
            {
                totalDamageMultiplier += talentGuardianDamageMultiplier;
            }

            var damage = PlayerCreatureSystem.Instance.AverageDamage * (BigNumber)totalDamageMultiplier;

            // The ×10 applies once for any enhance level above zero. With an average of 100 and a
            // multiplier of 18, damage is 1800, or 18000 when enhanced.
            if (MonoSingleton<GlobalStatSystem>.Instance.SkillNukeEnhance > 0)
            {
                damage *= (BigNumber)ENHANCED_MULTIPLIER;
            }

            // Damage is set before Init so Init sees the new value.
            crabTransform.GetComponent<SpecialCreature>().damage = damage;
            crabTransform.GetComponent<SpecialCreature>().Init();

            if (currentInstanceTalent == Talent.Commander)
            {
                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.COLOSSAL_CRAB_COMMANDER, false, 1f);
            }
            else if (currentInstanceTalent == Talent.Guardian)
            {
                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.COLOSSAL_CRAB_GUARDIAN, false, 1f);
            }
            else
            {
                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.COLOSSAL_CRAB_ACTIVATE, false, 1f);
            }

            if (currentInstanceTalent == Talent.Mother)
            {
                crabTransform.GetComponent<tk2dSpriteAnimator>().Play("colossal_crab_mother_move");
                crabClawTransform.GetComponent<tk2dSpriteAnimator>().Play("colossal_crab_mother_claw_closed");
                // Mother rises 700 units in 1 s, spawns crablings for 0.75 s, then moves 1800
                // units in 2 s. This timing is what the 3.75 s in CalculateActualDuration covers.
                yield return crabTransform.DOLocalMoveY(700, 1.0f).SetRelative().SetEase(Ease.OutSine).WaitForCompletion();
                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.COLOSSAL_CRAB_CHILD_SPAWN, false, 1f);
                crabTransform.GetComponent<tk2dSpriteAnimator>().Play("colossal_crab_mother_idle");
                crabClawTransform.GetComponent<tk2dSpriteAnimator>().Play("colossal_crab_mother_claw_open");
                yield return StartCoroutine(SpawnCrablingsCoroutine(0.75f));
                crabTransform.GetComponent<tk2dSpriteAnimator>().Play("colossal_crab_mother_move");
                yield return crabTransform.DOLocalMoveY(1800, 2.0f).SetRelative().SetEase(Ease.InQuart).WaitForCompletion();
            }
            else
            {
                yield return crabTransform.DOLocalMoveY(2400, 2.0f).SetRelative().SetEase(Ease.InCubic).WaitForCompletion();
            }
        }

        Debug.Log("nuking complete");
        // This runs only after the last queued crab has finished.
        MonoSingleton<CreatureSpawnManager>.Instance.PlayKingMountMoveCenter();
        crabTransform.gameObject.SetActive(false);
        crabCoroutineRunning = false;
    }

    /// <summary>
    /// Spreads talentMotherCrablingCount spawns evenly over the duration, with the first spawn at t
    /// = 0. For example, 5 crablings over 0.75 s spawn one every 0.15 s. The inner loop catches up
    /// when a long frame skips several intervals. Time stops while paused. With a count of 0 the
    /// interval is infinite, so exactly one crabling spawns.
    /// </summary>
    IEnumerator SpawnCrablingsCoroutine (float duration)
    {
        int numberOfCrablings = talentMotherCrablingCount;
        var t = 0.0f;
        var nextInterval = 0.0f;
        int count = 0;
        while (t < duration)
        {
            if (!isPaused)
            {
                while (t >= nextInterval)
                {
                    SpawnCrablingsInternal();

                    count++;
                    nextInterval += duration / numberOfCrablings;
                }
                t += Time.deltaTime;
            }

            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Builds a four-point Catmull-Rom path. The path starts 150 units from a point 50 below the
    /// crab, in a random direction within ±135° of up. It passes 350 units out in the same
    /// direction and ends 150–300 units from (0, 2350), on the side given by the sign of the start
    /// x.
    /// </summary>
    void SpawnCrablingsInternal ()
    {
        var time = Random.Range(2.4f, 3.0f);
        var obj = CrabChildPool.RequestObject();
        var crablingTransform = obj.transform;
        var v = Quaternion.Euler(0, 0, Random.Range(-135f, 135f));
        var path0 = crabTransform.localPosition + new Vector3(0, -50, 0) + v * Vector3.up * 150;
        var path3Dir = Quaternion.Euler(0, 0, 180 + Mathf.Sign(path0.x) * Random.Range(0f, 45f));
        var path3 = new Vector3(0, 2350, 0) + path3Dir * Vector3.up * Random.Range(150.0f, 300.0f);
        var diff = path3.y - crabTransform.localPosition.y;
        // The middle point sits halfway in height, with x spread by 3 × height gap / 1500. With
        // the crab at y 700 and the end near y 2150, x is multiplied by about 2.9.
        var path2 = new Vector3(path0.x * 3.0f * (diff / 1500), (path3.y + crabTransform.localPosition.y) / 2.0f, 0);
        var path1 = crabTransform.localPosition + v * Vector3.up * 350;
        Vector3[] path = { path0, path1, path2, path3 };

        crablingTransform.localPosition = path0;
        obj.SetActive(true);

        // Crablings deal a flat 2× average damage, regardless of level or talent multiplier.
        var damage = PlayerCreatureSystem.Instance.AverageDamage * (BigNumber)2.0f;

        if (MonoSingleton<GlobalStatSystem>.Instance.SkillNukeEnhance > 0)
        {
            damage *= (BigNumber)ENHANCED_MULTIPLIER;
        }

        obj.GetComponent<SpecialCreature>().damage = damage;

        // The crabling is deactivated when its 2.4–3.0 s path ends.
        crablingTransform.DOLocalPath(path, time, PathType.CatmullRom, PathMode.Full3D, 10, Color.green)
        .SetEase(Ease.InCubic).SetLookAt(0.01f, Vector3.right, Vector3.forward).OnComplete(() =>
            {
                crablingTransform.gameObject.SetActive(false);
            }
        );
    }
}

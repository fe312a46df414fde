using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// The duration is counted in Update with deltaTime, so it pauses. The cooldown uses
/// realtimeSinceStartup and is saved as server UTC time so it survives restarts.
/// </summary>
public class PowerUp : MonoBehaviour, ISaveGameDataHandler
{
    public enum State
	{
		Inactive,
		Active,
		ActiveSpecial
	}
	
	/// <summary>
	/// Far enough in the past that any cooldown under about 99999 s reads as elapsed.
	/// </summary>
	protected float previousActivatedTime = -99999.0f;
	/// <summary>
	/// This old date makes CheckCooldown compute a huge elapsed time, so no cooldown remains.
	/// </summary>
	protected System.DateTime lastActivatedDateTime = new System.DateTime(1900, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);

	public int level = 0;
	public PowerUpData powerUpData;

    public float defaultDuration;
    public float defaultCooldown;

    protected float actualDuration;
    protected float actualCooldown;

    protected float activeDuration;

	protected float currentInstanceDuration;
	protected float currentInstanceCooldown;

	private const float SPECIAL_DURATION_MULTIPLIER = 0.5f;
	
	protected bool isPaused;
	protected bool isInit;
	
	protected State currentState = State.Inactive;
    /// <summary>
    /// -1 means no talent has been chosen.
    /// </summary>
    protected int selectedTalentIndex = -1;

    #region Events
    public event System.Action OnUnlocked;
    public event System.Action OnTalentChanged;
    public event System.Action OnCooldownReset;
    public event System.Action OnUpgraded;
    public event System.Action OnDataLoaded;
    public event System.Action OnActivated;
    public event System.Action OnDeactivated;
    #endregion

    #region Properties
    public int TalentLevelRequirement
    {
        get
        {
            return 3;
        }
    }

    /// <summary>
    /// The value is recomputed on every read so changes to global stats show immediately.
    /// </summary>
    public float ActualDuration
    {
        get
        {
            RecalculateActualDurationAndCooldown();
            return actualDuration;
        }
    }

    public float ActualCooldown
    {
        get
        {
            RecalculateActualDurationAndCooldown();
            return actualCooldown;
        }
    }

	public bool IsActive
	{
		get
		{
			return currentState == State.Active || currentState == State.ActiveSpecial;
		}
	}

	public bool IsInCooldown
	{
		get
		{
			return CooldownRemaining > 0;
		}
	}
	
	public float DurationRemaining
	{
		get
		{
			return currentInstanceDuration - activeDuration;
		}
	}
	
	public float CooldownRemaining
	{
		get
		{
			// The result is capped between 0 and the full cooldown. With a 60 s cooldown,
			// activation at 100 and the time now 130, 30 s remain.
			return Mathf.Clamp(previousActivatedTime + currentInstanceCooldown - Time.realtimeSinceStartup, 0, currentInstanceCooldown);
		}
	}
	
	public float NormalizedDurationRemaining
	{
		get
		{
			return DurationRemaining / currentInstanceDuration;
		}
	}
	
	public float NormalizedCooldownRemaining
	{
		get
		{
			return CooldownRemaining / currentInstanceCooldown;
		}
	}
	
	public bool IsLocked
	{
		get
		{
			return level <= 0;
		}
	}
	
	public string Name
	{
		get
		{
            if (powerUpData == null)
            {
                return string.Empty;
            }
            return powerUpData.Name;
		}
    }
	
	public string ShortDescriptionFormat
	{
		get
		{
            if (powerUpData == null)
            {
                return string.Empty;
            }
            return powerUpData.ShortDescriptionFormat;
		}
	}
	
	public string NextLevelDifferenceFormat
	{
		get
		{
            if (powerUpData == null)
            {
                return string.Empty;
            }
            return powerUpData.NextLevelDifferenceFormat;
		}
	}

	public tk2dSpriteData IconSprite
	{
		get
		{
            if (powerUpData == null)
            {
                return new tk2dSpriteData();
            }
            return powerUpData.iconSprite;
		}
	}

    public double BaseCost
    {
        get
        {
            if (powerUpData == null)
            {
                return 0;
            }
            return powerUpData.baseCost;
        }
    }

    public double CostMultiplier
    {
        get
        {
            if (powerUpData == null)
            {
                return 0;
            }
            return powerUpData.costMultiplier;
        }
    }

    public PowerUpData.TalentData[] Talents
    {
        get
        {
            if (powerUpData == null)
            {
                return new PowerUpData.TalentData[0];
            }
            return powerUpData.talents;
        }
    }

    public bool IsTalentRequirementMet
    {
        get
        {
            // True only while no talent is chosen, so this means a talent can be picked now.
            return level >= TalentLevelRequirement && SelectedTalentIndex == -1;
        }
    }

    public int SelectedTalentIndex
    {
        get
        {
            return selectedTalentIndex;
        }
    }

	public virtual PowerUpData.TalentData SelectedTalentData
	{
		get
		{
            if (Talents.HasIndex(selectedTalentIndex))
            {
                return Talents[selectedTalentIndex];
            }
            return null;
		}
	}
    #endregion

    #region Public Methods
    /// <summary>
    /// Runs its body only once and returns false afterwards, so subclass overrides skip their own
    /// setup. The server-sync handler is unsubscribed before subscribing so it is never added
    /// twice.
    /// </summary>
    protected virtual bool Init ()
	{
		if (isInit)
		{
			return false;
		}

        actualDuration = CalculateActualDuration();
        actualCooldown = CalculateActualCooldown();

		currentInstanceDuration = actualDuration;
		currentInstanceCooldown = actualCooldown;

        isInit = true;

        MonoSingleton<TimeManager>.Instance.OnServerTimeSynced -= ServerTimeSyncedHandler;
        MonoSingleton<TimeManager>.Instance.OnServerTimeSynced += ServerTimeSyncedHandler;

        MonoSingleton<GameManager>.Instance.OnGamePaused += GameManagerGamePausedHandler;
        MonoSingleton<GameManager>.Instance.OnGameResumed += GameManagerGameResumedHandler;

        return true;
	}
	
	protected virtual void Start ()
	{
		Init();
		RecalculateActualDurationAndCooldown();
	}
	
	protected virtual void Update ()
	{
		if (IsActive && !isPaused)
		{
			if (activeDuration >= currentInstanceDuration)
			{
				Deactivate();
			}
			else
			{
				activeDuration += Time.deltaTime;
			}
		}
	}
	
	/// <summary>
	/// This is the only activation path that checks the cooldown and records the activation times,
	/// both realtime and server time.
	/// </summary>
	public virtual void Activate ()
	{
		if (!CanActivate())
		{
			return;
		}

		RecalculateActualDurationAndCooldown();

		activeDuration = 0;

		currentInstanceDuration = actualDuration;
		currentInstanceCooldown = actualCooldown;

		currentState = State.Active;
		previousActivatedTime = Time.realtimeSinceStartup;
		lastActivatedDateTime = MonoSingleton<TimeManager>.Instance.ServerUtcTime;

        ActivateInternal();
	}
	
	/// <summary>
	/// Ignores the cooldown and leaves previousActivatedTime unchanged. Half the duration is raised
	/// by a percent, so 10 s with an increase of 20 gives 6 s.
	/// </summary>
	public virtual void ActivateSpecial ()
	{
		if (IsActive)
		{
			return;
		}

		RecalculateActualDurationAndCooldown();

		activeDuration = 0;

		currentInstanceDuration = (actualDuration * SPECIAL_DURATION_MULTIPLIER) * (1 + MonoSingleton<GlobalStatSystem>.Instance.FairySkillDurationIncrease/100f);
		currentInstanceCooldown = actualCooldown;

		currentState = State.ActiveSpecial;

        ActivateInternal();
	}

	/// <summary>
	/// Ignores the cooldown and never records activation times. If already active, a full duration
	/// is added, so 4 s left plus a 10 s duration gives 14 s.
	/// </summary>
	public virtual void StackableActivate ()
	{
		RecalculateActualDurationAndCooldown();

		if (!IsActive)
		{
			activeDuration = 0;

			currentInstanceDuration = actualDuration;

			currentState = State.Active;

            ActivateInternal();
		}
		else
		{
			currentInstanceDuration += actualDuration;
		}
	}

	/// <summary>
	/// Resumes an activation that is still within its duration by counting elapsed time as already
	/// used. With a 30 s duration and activation 12 s ago, 18 s remain.
	/// </summary>
	public virtual void Reactivate ()
	{
		var difference = Time.realtimeSinceStartup - previousActivatedTime;

		if (difference >= actualDuration)
			return;

		activeDuration = difference;

		currentInstanceDuration = actualDuration;
		currentInstanceCooldown = actualCooldown;

		currentState = State.Active;

        ActivateInternal();
	}
    
    protected virtual void ActivateInternal()
    {
         // Covers activation paths that run before Start.
         if (!isInit)
        {
            var instanceDuration = currentInstanceDuration;
            Init();
            currentInstanceDuration = instanceDuration;
        }
    
        if (OnActivated != null)
        {
            OnActivated();
        }
    }
	
	public virtual void Deactivate ()
	{
		currentState = State.Inactive;

        if (OnDeactivated != null)
        {
            OnDeactivated();
        }
	}

    public virtual void RecalculateActualDurationAndCooldown ()
    {
        actualDuration = CalculateActualDuration();
        actualCooldown = CalculateActualCooldown();
    }

    public virtual float CalculateActualDuration ()
    {
        return defaultDuration;
    }

    public virtual float CalculateActualCooldown ()
    {
        return defaultCooldown;
    }

	public virtual bool CanActivate ()
	{
		return !(IsActive || CooldownRemaining > 0);
    }

    public virtual bool CheckIsStillActive ()
	{
        RecalculateActualDurationAndCooldown();
		return Time.realtimeSinceStartup - previousActivatedTime < actualDuration;
	}
	
	public void ResetCooldown ()
	{
		// float.MinValue clamps the remaining cooldown to 0.
		previousActivatedTime = float.MinValue;
		lastActivatedDateTime = new System.DateTime(1900, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);

        if (OnCooldownReset != null)
        {
            OnCooldownReset();
        }
	}

    public virtual string GetFormattedShortDescription ()
    {
        return string.Format(ShortDescriptionFormat, GetDescriptionDynamicValueString());
    }

    public virtual string GetDescriptionDynamicValueString ()
    {
        return string.Empty;
    }

    public virtual string GetFormattedNextLevelDifference ()
    {
        return string.Format(NextLevelDifferenceFormat, GetNextLevelDifferenceValueString());
    }

    public virtual string GetNextLevelDifferenceValueString ()
    {
        return string.Empty;
    }

    public virtual void Upgrade (int level)
    {
        var originalLevel = this.level;
        this.level += level;

        // Fires only on the first step from level 0.
        if (originalLevel == 0 && this.level > 0)
        {
            if (OnUnlocked != null)
            {
                OnUnlocked();
            }
        }

        if (OnUpgraded != null)
        {
            OnUpgraded();
        }
    }

    /// <summary>
    /// Stores the index into Talents but passes the talent id to SetTalent. An out-of-range index
    /// changes nothing and returns an empty string.
    /// </summary>
    public virtual string LearnTalent (int talentIndex)
    {
        if (Talents.HasIndex(talentIndex))
        {
            selectedTalentIndex = talentIndex;
            SetTalent(Talents[talentIndex].id);
            return GetTalentAnalyticsName();
        }
        return string.Empty;
    }

    public virtual string ResetTalent ()
    {
        selectedTalentIndex = -1;
        // The name is read before SetTalent(0) so it reports the talent being removed.
        var analyticsName = GetTalentAnalyticsName();
        SetTalent(0);
        return analyticsName;
    }

    protected virtual void SetTalent (int talent)
    {
        if (OnTalentChanged != null)
        {
            OnTalentChanged();
        }
    }

    protected virtual int GetTalent ()
    {
        return 0;
    }

    public virtual string GetTalentAnalyticsName ()
    {
        return string.Empty;
    }

    /// <summary>
    /// Saves the talent id, not the index.
    /// </summary>
    public virtual string GetSaveGameData ()
    {
        var data = new PowerUpSaveData
        {
            Lvl = level,
            Talent = GetTalent(),
            LastActivate = lastActivatedDateTime
        };
        return JsonConvert.SerializeObject(data);
    }

    public virtual void LoadSaveGameData (int versionNumber, string dataString)
    {
        var data = JsonConvert.DeserializeObject<PowerUpSaveData>(dataString);

        // The index is rebuilt by matching the saved id, and the last match wins. An unmatched id
        // leaves -1, while SetTalent still receives that id.
        selectedTalentIndex = -1;
        if (data.Talent > 0)
        {
            for (var i = 0; i < Talents.Length; i++)
            {
                if (Talents[i].id == data.Talent)
                {
                    selectedTalentIndex = i;
                }
            }
        }

        level = data.Lvl;
        SetTalent(data.Talent);
        lastActivatedDateTime = data.LastActivate;

		// Durations are recalculated before CheckCooldown so the restored instance values use
		// current stats.
		RecalculateActualDurationAndCooldown();

		currentInstanceCooldown = actualCooldown;
		currentInstanceDuration = actualDuration;
		
		CheckCooldown();

        // Fires on every load that has a level, not only on first unlock.
        if (level > 0)
        {
            if (OnUnlocked != null)
            {
                OnUnlocked();
            }
        }

        if (OnDataLoaded != null)
        {
            OnDataLoaded();
        }

        MonoSingleton<TimeManager>.Instance.OnServerTimeSynced -= ServerTimeSyncedHandler;
        MonoSingleton<TimeManager>.Instance.OnServerTimeSynced += ServerTimeSyncedHandler;
	}

    public virtual void PrestigeReset ()
    {
        level = 0;

        currentState = State.Inactive;

        selectedTalentIndex = -1;
        SetTalent(0);

        previousActivatedTime = float.MinValue;
        // One day before now, so cooldowns shorter than a day read as elapsed at the next
        // CheckCooldown.
        lastActivatedDateTime = MonoSingleton<TimeManager>.Instance.ServerUtcTime.AddDays(-1);
    }

	protected virtual void ServerTimeSyncedHandler ()
    {   
        CheckCooldown();
    }

	/// <summary>
	/// Maps the saved UTC time onto the realtimeSinceStartup timeline. At realtime 50, with
	/// activation 20 s ago by the server clock, the result is 30, so a 60 s cooldown has 40 s left.
	/// </summary>
	protected void CheckCooldown ()
	{
		var timezoneDifference = (MonoSingleton<TimeManager>.Instance.ServerUtcTime - lastActivatedDateTime).TotalSeconds;

		previousActivatedTime = Mathf.Clamp(Time.realtimeSinceStartup - System.Convert.ToSingle(timezoneDifference), float.MinValue, float.MaxValue);
	}

	public virtual void Pause ()
	{
		isPaused = true;
	}
	
	public virtual void Resume ()
	{
		isPaused = false;
	}

    protected virtual void GameManagerGameResumedHandler ()
    {
        Resume();
    }

    protected virtual void GameManagerGamePausedHandler ()
    {
        Pause();
    }
    #endregion
}

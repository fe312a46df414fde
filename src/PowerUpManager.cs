/*
 * Holds the basic power-ups, indexed by PowerUpType, together with their skill buttons and several
 * special power-ups. It forwards activation, pause, resume and prestige reset to them. It prices a
 * cooldown reset from the remaining cooldowns. It saves their state, plus the monster gold boost,
 * as one JSON string registered with SaveGameSystem under "PowerUp".
 */
using DG.Tweening;
using UnityEngine;
using Newtonsoft.Json;

public class PowerUpManager : MonoSingleton<PowerUpManager>, ISaveGameDataHandler
{
    #region Fields

    /// <summary>
    /// Each value's integer is used as an index into powerUps, so the array order must match this
    /// declaration (Nuke at 0 through Gold at 5).
    /// </summary>
    public enum PowerUpType
    {
          Nuke
        , AutoSpawn
        , Critical
        , ExtraAutoCreature
        , ExtraPlayerCreature
        , Gold
    }

    [Header("Components")]
    public SkillButton[] skillButtons;
    public PowerUp[] powerUps;
    public PowerUp speedBoostPowerUp;
    public GoldenMonsterBoostPowerUp goldenMonsterBoostPowerUp;
    public PowerUp massiveGoldSpecialPowerUp;
    public PowerUp instantKillSpecialPowerUp;
    public PowerUp refreshSkillSpecialPowerUp;
    public AutoTapSpecialPowerUp autoTapSpecialPowerUp;
    public MonsterGoldBoostSpecialPowerUp monsterGoldBoostSpecialPowerUp;

    public SpriteButton launchBurrowCrabButton;
    public BurrowCrabSpecialPowerUp burrowCrabSpecialPowerUp;

    /// <summary>
    /// Raised by ActivatePowerUp only. Special activation does not raise it.
    /// </summary>
    public event System.Action OnPowerUpActivated;
    #endregion

    #region MonoBehaviour
    void Start()
    {
    }

    public void PowerActivateAction()
    {
        if(OnPowerUpActivated != null)
            OnPowerUpActivated();
    }
    #endregion
    
    public void Load()
    {
        for (int i = 0; i < skillButtons.Length; i++)
        {
            skillButtons[i].AssignPowerUp(powerUps[i]);
        }

        launchBurrowCrabButton.OnClick += LaunchBurrowCrabButtonClickHandler;
        
        SaveGameSystem.Instance.RegisterSaveGameData("PowerUp", this);
    }

    private void LaunchBurrowCrabButtonClickHandler()
    {
        // The button stays disabled for one second after each launch, so repeated taps in that
        // window do not activate the power-up again.
        launchBurrowCrabButton.IsEnabled = false;
        burrowCrabSpecialPowerUp.Activate();
        DOVirtual.DelayedCall(1.0f, () =>
        {
            launchBurrowCrabButton.IsEnabled = true;
        });
    }
    
    public void ActivatePowerUp(PowerUpType type)
    {
        int typeId = (int)type;
        powerUps[typeId].Activate();

        // Goes through the singleton instance rather than this object. Both are the same if only
        // one manager exists.
        MonoSingleton<PowerUpManager>.Instance.PowerActivateAction();
    }
    
    public void ActivatePowerUpSpecial(PowerUpType type)
    {
        int typeId = (int)type;
        powerUps[typeId].ActivateSpecial();
    }
    
    public bool IsPowerUpActive(PowerUpType type)
    {
        int typeId = (int)type;
        return powerUps[typeId].IsActive;
    }
    
    public PowerUp GetPowerUp(PowerUpType type)
    {
        int typeId = (int)type;
        return powerUps[typeId];
    }

    /// <summary>
    /// Only the monster gold boost is checked here. If it is still running, it is reactivated.
    /// </summary>
    public void CheckAllSkillActive()
    {
        if (monsterGoldBoostSpecialPowerUp.CheckIsStillActive())
        {
            monsterGoldBoostSpecialPowerUp.Reactivate();
        }
    }

    public float CalculateResetCooldownCost()
    {
        float remainingCooldownSeconds = 0.0f;

        for (int i = 0; i < powerUps.Length; i++)
        {
            // Active power-ups add nothing. For example, two inactive ones with 30 and 90 seconds
            // left send 120 seconds to the cost formula.
            if (!powerUps[i].IsActive)
            {
                remainingCooldownSeconds += powerUps[i].CooldownRemaining;
            }
        }

        return FormulaCalculations.CalculateResetCooldownCost(remainingCooldownSeconds);
    }
    
    public void StackableActivateAllPowerUps()
    {
        for (int i = 0; i < skillButtons.Length; i++)
        {
            skillButtons[i].StackableActivate();
        }
    }
    
    public void PauseAllPowerUps()
    {
        for (int i = 0; i < powerUps.Length; i++)
        {
            powerUps[i].Pause();
        }
    }
    
    public void ResumeAllPowerUps()
    {
        for (int i = 0; i < powerUps.Length; i++)
        {
            powerUps[i].Resume();
        }
    }
    
    public string GetSaveGameData()
    {
        // BasicDatas keeps powerUps order, so each entry is matched back by index when loading.
        PowerUpManagerSaveData data = new PowerUpManagerSaveData();
        data.BasicDatas = new string[powerUps.Length];
        for (int i = 0; i < powerUps.Length; i++)
        {
            data.BasicDatas[i] = powerUps[i].GetSaveGameData();
        }

        data.BoostData = monsterGoldBoostSpecialPowerUp.GetSaveGameData();
        
        return JsonConvert.SerializeObject(data);
    }

    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        try
        {
            PowerUpManagerSaveData data = JsonConvert.DeserializeObject<PowerUpManagerSaveData>(dataString);
            
            // Saved entries beyond the current powerUps length are ignored. Power-ups with no
            // saved entry keep their current state.
            for (int i = 0; i < data.BasicDatas.Length; i++)
            {
                if (powerUps.Length > i)
                {
                    powerUps[i].LoadSaveGameData(versionNumber, data.BasicDatas[i]);
                }
            }

            if (!string.IsNullOrEmpty(data.BoostData))
            {
                monsterGoldBoostSpecialPowerUp.LoadSaveGameData(versionNumber, data.BoostData);
            }
        }
        catch (System.Exception)
        {
            Debug.LogWarningFormat("PowerUpManager.LoadSaveGameData : Error when loading game data.");
        }
    }
    
    /// <summary>
    /// Resets power-ups before their buttons. The special power-ups are not reset here.
    /// </summary>
    public void PrestigeReset()
    {
        foreach (var powerUpItem in powerUps)
        {
            powerUpItem.PrestigeReset();
        }

        for (int i = 0; i < skillButtons.Length; i++)
        {
            skillButtons[i].PrestigeReset();
        }
    }
}

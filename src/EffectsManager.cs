using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EffectsManager : MonoSingleton<EffectsManager>
{
    /// <summary>
    /// LoadAsyncCoroutine skips entries set to None.
    /// </summary>
    public enum EffectLoadType
    {
        None = -1,
        SceneObject,
        Pooled,
        LoadOnDemand
    }

    /// <summary>
    /// Unity stores effectType in effectEditorSettings by number, so add new effects only at the
    /// end.
    /// </summary>
    public enum Effects
    {
        SmokeScreen_Basic,
        SmokeScreen_Poison,
        SmokeScreen_Slow,
        SmokeScreen_CriticalDamage,
        Creature_Hit,
        Creature_Death,
        Monster_Death_Explosion,
        Fairy_Activate,
        Prestige,
        Creature_Spawn_A,
        Creature_Spawn_B,
        Creature_Spawn_C,
        Offline_Gold,
        Creature_LevelUp,
        AutoCreature_LevelUp,
        Creature_LearnSkill,
        Artifact_LevelUp,
        Artifact_LevelUp2,
        GoldenLeech_Tap,
        GoldenLeech_Explode,
        Achievement_CollectStar,
        Achievement_CollectGem,
        SpecialPowerUp_AutoTap,
        Monster_Roar,
        AutoCreature_Spawn_A,
        AutoCreature_Spawn_B,
        AutoCreature_Spawn_C,
        Burrow,
        QueenUnlock_A,
        QueenUnlock_B,
        QueenUnlock_C,
        Evolve_A,
        Evolve_B,
        Evolve_C,
        Creature_BloodStain,
        AutoCreature_BloodStain,
        ArtifactSet_Complete,
        TapperCrab,
        BuyEvmevanCrab,
        GunnerCrabHit,
        ExplodingFairy,
        Tournament_Start,
        Tournament_End,
        SkillTree_LearnBig,
        SkillTree_LearnMedium,
        SkillTree_LearnSmall,
        PearlCrab,
        GemReroll,
        SkillTree_LearnUpgrade,
        EvolutionGild,
        LaunchBurrowCrab,
        DirtBurst,
        BuyBurrowCrab,
        FairyEventTrigger,
        EasterEventReward,
        CoopSceneTransition,
        CoopSceneTransitionIn,
        CoopSceneTransitionOut,
        CoopRankUp,
        Monster_FreezeWave,
        FreezeObstacle_Break,
        CoopEventTrigger,
        CoopEventTriggerDouble,
        Compensation,
        CrackerEffect,
        FairyEventTriggerDouble,
        Coop2EventTrigger,
        Coop2EventTriggerDouble,
        Coop2EventComplete,
        IdolQuestObtain_GoldenRay,
        IdolQuestObtain_BurrowerCrab,
        IdolQuestObtain_MiniCrab,
        IdolQuestComplete_GoldenRay,
        IdolQuestComplete_BurrowerCrab,
        IdolQuestComplete_MiniCrab,
        BabyCrabUnlocked,
        NewBingoItem,
        BingoChestFly,
        BingoChestItem,
        BingoLineComplete,
    }

    private struct QueuedEffect
    {
        public VisualEffect effect;

        public Action onCompleteHandler;

        public Action onTriggerHandler;
    }

    [Serializable]
    public class EffectEditorSetting
    {
        public Effects effectType;

        public VisualEffect effectObject;

        public EffectLoadType effectLoadType;

        public int poolSize;

        public bool hideInHierarchy;

        public float lifetime;

        [Path(PathAttribute.PresetPath.Resources)]
        public string assetPath;
    }

    public abstract class EffectSetting
    {
        public abstract void Initialize();

        public abstract VisualEffect GetVisualEffect();

        /// <summary>
        /// The instance last handed out, without handing out or loading another; null when there is
        /// none.
        /// </summary>
        public virtual VisualEffect GetCurrentVisualEffect()
        {
            return GetVisualEffect();
        }
    }

    public class SceneObjectEffectSetting : EffectSetting
    {
        public VisualEffect sceneObject;

        public override void Initialize()
        {
        }

        public override VisualEffect GetVisualEffect()
        {
            return sceneObject;
        }
    }

    public class PooledEffectSetting : EffectSetting
    {
        public VisualEffectsPool pool;

        public override void Initialize()
        {
            pool.Initialize();
        }

        public override VisualEffect GetVisualEffect()
        {
            return pool.GetNext();
        }

        public override VisualEffect GetCurrentVisualEffect()
        {
            return pool.GetCurrent();
        }
    }

    /// <summary>
    /// Keeps one instance, created on first request and destroyed once lifetime seconds pass
    /// without a request.
    /// </summary>
    public class LoadOnDemandEffectSetting : EffectSetting
    {
        public string objectAssetPath;

        public float lifetime;

        private VisualEffect loadedEffect;

        private float loadedTime = -999f;

        /// <summary>
        /// Loads and instantiates the asset once at startup, then discards that instance.
        /// loadedEffect stays null until first requested.
        /// </summary>
        public override void Initialize()
        {
            GameObject original = UnityEngine.Object.Instantiate(Resources.Load(objectAssetPath)) as GameObject;
            UnityEngine.Object.Destroy(original);
        }

        /// <summary>
        /// Each call restarts the lifetime. With lifetime 5, an effect requested at t=10 is
        /// destroyed at the first one-second poll after t=15, and the next request loads it again.
        /// </summary>
        public override VisualEffect GetVisualEffect()
        {
            if (loadedEffect == null)
            {
                GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load(objectAssetPath)) as GameObject;
                loadedEffect = gameObject.GetComponent<VisualEffect>();
                MonoSingleton<PollingHelper>.Instance.OnOneSecondInterval += CheckLifetime;
            }
            loadedTime = Time.time;
            return loadedEffect;
        }

        private void CheckLifetime()
        {
            if (loadedTime + lifetime < Time.time)
            {
                UnityEngine.Object.Destroy(loadedEffect.gameObject);
                loadedEffect = null;
                MonoSingleton<PollingHelper>.Instance.OnOneSecondInterval -= CheckLifetime;
            }
        }

        /// <summary>
        /// Does not load. Returns null when the effect has not been requested yet or has expired.
        /// </summary>
        public VisualEffect GetLoadedEffect()
        {
            return loadedEffect;
        }

        public override VisualEffect GetCurrentVisualEffect()
        {
            return GetLoadedEffect();
        }
    }

    /// <summary>
    /// Fixed ring of inactive instances handed out in turn. With size 3, calls return 0, 1, 2, 0,
    /// so an instance may be reused while still playing. poolSize must be at least 1 for GetNext to
    /// return an instance.
    /// </summary>
    public class VisualEffectsPool
    {
        public VisualEffect effectObject;

        public int size;

        public bool hideInHierarchy;

        public Transform container;

        private VisualEffect[] objectsList;

        private int counter;

        public void Initialize()
        {
            objectsList = new VisualEffect[size];
            for (int i = 0; i < size; i++)
            {
                GameObject gameObject = UnityEngine.Object.Instantiate(effectObject.gameObject) as GameObject;
                if ((bool)container)
                {
                    gameObject.transform.SetParent(container);
                }
                if (hideInHierarchy)
                {
                    gameObject.transform.hideFlags = HideFlags.HideInHierarchy;
                }
                objectsList[i] = gameObject.GetComponent<VisualEffect>();
                gameObject.SetActive(false);
            }
            counter = 0;
        }

        public VisualEffect GetNext()
        {
            if (counter >= objectsList.Length)
            {
                counter = 0;
            }
            return objectsList[counter++];
        }

        /// <summary>
        /// The instance GetNext handed out last, or null before the first.
        /// </summary>
        public VisualEffect GetCurrent()
        {
            return counter > 0 ? objectsList[counter - 1] : null;
        }
    }

    public List<EffectEditorSetting> effectEditorSettings;

    private Dictionary<Effects, EffectSetting> effectSettingsList = new Dictionary<Effects, EffectSetting>();

    private List<QueuedEffect> visualEffectsQueue = new List<QueuedEffect>();

    private bool isPlayingEffect;

    private List<VisualEffect> resetParentsEffectsList = new List<VisualEffect>();

    private List<VisualEffect> resetParentsEffectsWaitingList = new List<VisualEffect>();

    /// <summary>
    /// Builds one setting per frame, spreading the loading over frames. Dictionary.Add throws on a
    /// duplicate effectType. The editor list is cleared at the end, so a second run adds nothing.
    /// </summary>
    public IEnumerator LoadAsyncCoroutine()
    {
        for (int effectEditorSettingIndex = 0; effectEditorSettingIndex < effectEditorSettings.Count; effectEditorSettingIndex++)
        {
            EffectSetting value = null;
            switch (effectEditorSettings[effectEditorSettingIndex].effectLoadType)
            {
                case EffectLoadType.SceneObject:
                    value = new SceneObjectEffectSetting
                    {
                        sceneObject = effectEditorSettings[effectEditorSettingIndex].effectObject
                    };
                    break;
                case EffectLoadType.Pooled:
                    value = new PooledEffectSetting
                    {
                        pool = new VisualEffectsPool
                        {
                            container = base.transform,
                            effectObject = effectEditorSettings[effectEditorSettingIndex].effectObject,
                            hideInHierarchy = effectEditorSettings[effectEditorSettingIndex].hideInHierarchy,
                            size = effectEditorSettings[effectEditorSettingIndex].poolSize
                        }
                    };
                    break;
                case EffectLoadType.LoadOnDemand:
                    value = new LoadOnDemandEffectSetting
                    {
                        lifetime = effectEditorSettings[effectEditorSettingIndex].lifetime,
                        objectAssetPath = effectEditorSettings[effectEditorSettingIndex].assetPath
                    };
                    break;
            }
            if (value != null)
            {
                value.Initialize();
                effectSettingsList.Add(effectEditorSettings[effectEditorSettingIndex].effectType, value);
            }
            yield return null;
        }
        effectEditorSettings.Clear();
    }

    /// <summary>
    /// Queued effects play one at a time. The head stays in the queue until its OnComplete fires.
    /// </summary>
    private void Update()
    {
        if (!isPlayingEffect && visualEffectsQueue.Count > 0)
        {
            isPlayingEffect = true;
            // Subscribed before playing, so a completion raised during PlayEffect is still seen.
            visualEffectsQueue[0].effect.OnComplete += QueuedEffectCompletedHandler;
            visualEffectsQueue[0].effect.PlayEffect(visualEffectsQueue[0].onCompleteHandler, visualEffectsQueue[0].onTriggerHandler);
        }
        // Parents are never reset inside the completion callback. Waiting entries move into this
        // list below and are reset on the following Update.
        for (int i = 0; i < resetParentsEffectsList.Count; i++)
        {
            resetParentsEffectsList[i].ResetParent();
        }
        resetParentsEffectsList.Clear();
        if (resetParentsEffectsWaitingList.Count > 0)
        {
            resetParentsEffectsList.AddRange(resetParentsEffectsWaitingList);
            resetParentsEffectsWaitingList.Clear();
        }
    }

    private void AddEffectToQueue(QueuedEffect queuedEffect)
    {
        visualEffectsQueue.Add(queuedEffect);
    }

    /// <summary>
    /// Assumes the effect that completed is the queue head.
    /// </summary>
    private void QueuedEffectCompletedHandler()
    {
        visualEffectsQueue[0].effect.OnComplete -= QueuedEffectCompletedHandler;
        visualEffectsQueue.RemoveAt(0);
        isPlayingEffect = false;
    }

    /// <summary>
    /// The first registration for a type wins. Later calls for the same type are ignored.
    /// </summary>
    public void AddSceneEffect(Effects effectType, VisualEffect effectObject)
    {
        if (!effectSettingsList.ContainsKey(effectType))
        {
            EffectSetting value = new SceneObjectEffectSetting
            {
                sceneObject = effectObject
            };
            value.Initialize();
            effectSettingsList.Add(effectType, value);
        }
    }

    /// <summary>
    /// Returns null when the type is unregistered or was not set up as a scene object.
    /// </summary>
    public VisualEffect GetSceneEffect(Effects effectType)
    {
        if (effectSettingsList.ContainsKey(effectType))
        {
            SceneObjectEffectSetting sceneObjectEffectSetting = effectSettingsList[effectType] as SceneObjectEffectSetting;
            if (sceneObjectEffectSetting != null)
            {
                return sceneObjectEffectSetting.GetVisualEffect();
            }
        }
        return null;
    }

    public VisualEffect GetLoadOnDemandEffect(Effects effectType)
    {
        if (effectSettingsList.ContainsKey(effectType))
        {
            LoadOnDemandEffectSetting loadOnDemandEffectSetting = effectSettingsList[effectType] as LoadOnDemandEffectSetting;
            if (loadOnDemandEffectSetting != null)
            {
                return loadOnDemandEffectSetting.GetLoadedEffect();
            }
        }
        return null;
    }

    /// <summary>
    /// Returns null for an unregistered type. A queued effect is placed now but plays only after
    /// earlier queued effects complete. With a parent given, the effect is scheduled for
    /// ResetParent once it completes.
    /// </summary>
    public VisualEffect PlayEffect(Effects effectType, Vector3? position = null, Quaternion? rotation = null, Vector3? scale = null, Transform parent = null, bool queue = false, Action onComplete = null, Action onAnimationWaypointReachedCallback = null)
    {
        if (effectSettingsList.ContainsKey(effectType))
        {
            VisualEffect visualEffect = effectSettingsList[effectType].GetVisualEffect();
            if (position.HasValue)
            {
                visualEffect.transform.position = position.Value;
            }
            if (rotation.HasValue)
            {
                visualEffect.transform.rotation = rotation.Value;
            }
            if (scale.HasValue)
            {
                visualEffect.transform.localScale = scale.Value;
            }
            if (parent != null)
            {
                visualEffect.ChangeParent(parent, true);
                visualEffect.OnCompleteEffect += ResetEffectParent;
            }
            if (!queue)
            {
                visualEffect.PlayEffect(onComplete, onAnimationWaypointReachedCallback);
            }
            else
            {
                QueuedEffect item = default(QueuedEffect);
                item.effect = visualEffect;
                item.onCompleteHandler = onComplete;
                item.onTriggerHandler = onAnimationWaypointReachedCallback;
                AddEffectToQueue(item);
            }
            return visualEffect;
        }
        return null;
    }

    /// <summary>
    /// Unsubscribes so each parent change schedules exactly one reset.
    /// </summary>
    private void ResetEffectParent(VisualEffect effect)
    {
        effect.OnCompleteEffect -= ResetEffectParent;
        resetParentsEffectsWaitingList.Add(effect);
    }

    public void StopEffect(Effects effectType)
    {
        if (effectSettingsList.ContainsKey(effectType))
        {
            // A pool stops the instance it handed out last, and an effect loaded on demand is
            // stopped only while it is loaded.
            VisualEffect visualEffect = effectSettingsList[effectType].GetCurrentVisualEffect();
            if (visualEffect != null)
            {
                visualEffect.StopEffect();
            }
        }
    }
}

/*
 * Base reward asset holding a type, an obscured fixed amount and an icon. Subclasses can override
 * GetRewardAmount to produce the amount another way.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class RewardItemData : ScriptableObject
{
    public enum RewardType
    {
        /// <summary>
        /// Because Dynamic is -1, GoldByMonster takes the value 0, which is the default.
        /// </summary>
        Dynamic = -1,
        GoldByMonster,
        Gem,
        Relic,
        Crystal,
        SkillPoint,
        Chest,
        EventChest,
        AmethystCrystalSet,
        EmeraldCrystalSet,
        GarnetCrystalSet,
        EventInstantChest,
        BurrowerCrab,
    }

    public RewardType type;
    public ObscuredInt amount;
    public tk2dSpriteData iconSpriteData;

    public virtual int GetRewardAmount()
    {
        return amount;
    }
}

/// <summary>
/// Stateless gold-purchase helpers. Each one takes gold only for the levels it actually applies.
/// </summary>
public class UpgradeSystem
{
    public UpgradeSystem()
    {
    }

    /// <summary>
    /// Buys up to upgradeLevels levels one at a time and stops at the first one that can't be
    /// afforded, so a partial purchase is normal. A null slot does nothing. Zero or negative levels
    /// skip the loop and call Upgrade(0) at no cost.
    /// </summary>
    public static void UpgradeCreature(CreatureSlot slot, int upgradeLevels)
    {
        if (slot != null)
        {
            int purchasedLevels = 0;
            BigNumber totalCost = new BigNumber();
            int currentLevel = (int)slot.Level;
            BigNumber resultCost = new BigNumber();

            for (int i = 0; i < upgradeLevels; i++)
            {
                // Get the cost for the next level based on the slot's current level, and increment the counter by how many levels we will upgrade.
                BigNumber upgradeCost = FormulaCalculations.CalculateCreatureUpgradeCost(slot, currentLevel + i);
                // "round" because changes in the number of categories may cause some floating point error.
                resultCost = BigNumber.Round(totalCost + upgradeCost);

                // Compare the total cost to the player's gold
                if (resultCost <= PlayerSystem.Instance.DisplayedGold && resultCost <= PlayerSystem.Instance.Gold)
                {
                    // Pass the check, register a new level and update the cost so we can check for the next level.
                    purchasedLevels += 1;
                    totalCost = resultCost;
                }
                else
                {
                    // Otherwise, we exit
                    break;
                }
            }

            // We arrive here because we have enough gold to pay for our levels.
            PlayerSystem.Instance.AddGold(-totalCost);
            // Displayed gold drops by the same amount as real gold. That is why the loop requires
            // the cost to fit within both.
            PlayerSystem.Instance.AddDisplayedGold(-totalCost);
            slot.Upgrade(purchasedLevels);
        }
    }

    /// <summary>
    /// Prices every level from the first player slot, then applies the purchased count to all
    /// player creatures. CreatureSlots must hold at least one slot.
    /// </summary>
    public static void UpdatePlayerCreatures(int upgradeLevels)
    {
        int purchasedLevels = 0;
        BigNumber totalCost = new BigNumber();
        CreatureSlot slot = PlayerCreatureSystem.Instance.CreatureSlots[0];
        int currentLevel = (int)slot.Level;
        BigNumber resultCost = new BigNumber();

        for (int i = 0; i < upgradeLevels; i++)
        {
            // Get the cost for the next level based on the slot's current level, and increment the counter by how many levels we will upgrade.
            BigNumber upgradeCost = FormulaCalculations.CalculatePlayerCreatureUpgradeCost(slot, currentLevel + i);
            // "round" because changes in the number of categories may cause some floating point error.
            resultCost = BigNumber.Round(totalCost + upgradeCost);

            // Compare the total cost to the player's gold
            if (resultCost <= PlayerSystem.Instance.DisplayedGold && resultCost <= PlayerSystem.Instance.Gold)
            {
                // Pass the check, register a new level and update the cost so we can check for the next level.
                purchasedLevels += 1;
                totalCost = resultCost;
            }
            else
            {
                // Otherwise, we exit
                break;
            }
        }

        // We arrive here because we have enough gold to pay for our levels.
        PlayerSystem.Instance.AddGold(-totalCost);
        PlayerSystem.Instance.AddDisplayedGold(-totalCost);
        PlayerCreatureSystem.Instance.UpgradeAllCreatures(purchasedLevels);
    }

    public static void UpgradePowerUp(PowerUp powerUp)
    {
        if (powerUp != null)
        {
            int purchasedLevels = 1;
            // Priced for the level after the current one, and only one level per call. If either
            // gold balance is short, nothing changes.
            BigNumber totalCost = FormulaCalculations.CalculatePowerUpUpgradeCost(powerUp, powerUp.level + purchasedLevels);
            if (PlayerSystem.Instance.DisplayedGold >= totalCost && PlayerSystem.Instance.Gold >= totalCost)
            {
                PlayerSystem.Instance.AddGold(-totalCost);
                PlayerSystem.Instance.AddDisplayedGold(-totalCost);
                powerUp.Upgrade(purchasedLevels);
            }
        }
    }

    public enum CreatureUpgradeType
    {
        PlayerCreature,
        AutoCreature,
        SpecialCreature,
        CustomCreature
    }
}

/*
 * PromotionManager's save: the running promotions and the ids of completed and expired ones.
 */
using System.Collections.Generic;

public class PromotionManagerSaveData
{
    public List<PromotionManager.Promotion> activePromotions;

    public List<string> completedPromotions;

    public List<string> expiredPromotions;
}

/*
 * One card in the evolution choice list. It stores an EvolutionData and draws its thumbnail, name
 * and up to as many stat bonus lines as there are text slots. Through the evolution manager it
 * also shows an evolved marker and a gild level with its background and frame.
 */
using UnityEngine;

public class PlayerCreatureEvolutionChoiceItem : MonoBehaviour
{
    private EvolutionData evolutionData;

    public tk2dSprite evolutionCreatureThumbnail;
    public tk2dTextMesh evolutionName;
    public tk2dTextMesh[] evolutionBonusStats;
    public GameObject panelContainer;
    public tk2dUIItem uiItem;
    public tk2dUILayout uiLayout;
    public tk2dBaseSprite evolvedMarker;
    public tk2dTextMesh gildLevelText;
    public GameObject gildBackground;
    public GameObject gildFrame;

    public EvolutionData GetEvolutionData()
    {
        return evolutionData;
    }

    /// <summary>
    /// Stores the data before drawing, because UpdateDisplayInfo reads the stored field for the
    /// evolution manager lookups.
    /// </summary>
    public void UpdateEvolutionData(EvolutionData evolutionData)
    {
        this.evolutionData = evolutionData;
        UpdateDisplayInfo(this.evolutionData);
    }

    /// <summary>
    /// Thumbnail, name and stats come from the argument, while the evolved marker and the gild
    /// level use the stored field. A direct call draws the stored creature's marker and gild state.
    /// </summary>
    public void UpdateDisplayInfo(EvolutionData evolutionData)
    {
        evolutionCreatureThumbnail.SetSprite(evolutionData.creatureData.upgradeThumbnail);
        evolutionName.SetText(evolutionData.CreatureName, true);

        // Text slots beyond the bonus count are hidden, and bonuses beyond the slot count are not
        // shown. For example, 3 slots with 2 bonuses hide the third slot.
        for (int i = 0; i < evolutionBonusStats.Length; i++)
        {
            if (evolutionData.statBonus.Length > i)
            {
                evolutionBonusStats[i].gameObject.SetActive(true);
                evolutionBonusStats[i].SetText(evolutionData.statBonus[i].GetShortDescription(true), true);
            }
            else
            {
                evolutionBonusStats[i].gameObject.SetActive(false);
            }
        }

        // The marker shows when the creature has been evolved at least once.
        if(MonoSingleton<EvolutionManager>.Instance.GetEvolutionCount(this.evolutionData.creatureData.shortKey) > 0)
        {
            evolvedMarker.gameObject.SetActive(true);
        }
        else 
        {
            evolvedMarker.gameObject.SetActive(false);
        }

        int gildLevel = MonoSingleton<EvolutionManager>.Instance.GetEvolutionCreatureInfo(this.evolutionData.creatureData.shortKey).gildLevel;
        gildLevelText.SetText(gildLevel.ToString(), true);
        // At gild level 0 the background and frame are hidden, but the text is still set to "0".
        if (gildLevel > 0)
        {
            gildBackground.SetActiveWithCheck(true);
            gildFrame.SetActiveWithCheck(true);
        }
        else 
        {
            gildBackground.SetActiveWithCheck(false);
            gildFrame.SetActiveWithCheck(false);
        }
        
    }

    public void TogglePanelContainer(bool show)
    {
        panelContainer.SetActive(show);
    }
}

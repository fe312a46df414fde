/*
 * Forwards clicks on one evolution stage button to OnItemClicked subscribers, passing the
 * EvolutionData last given to SetEvolutionData; clicks are dropped while that data is null.
 */
using UnityEngine;
using System;

public class PlayerCreatureDetailsPopUpEvolutionItem : MonoBehaviour
{
    public tk2dBaseSprite sprite;
    public tk2dUIItem uiItem;
    public GameObject gildLevelObject;
    public tk2dTextMesh gildLevelText;

    EvolutionData currentEvolutionData;
    public event Action<EvolutionData> OnItemClicked;

    void Start()
    {
        uiItem.OnClick += EvolutionItemClickHandler;
    }

    void EvolutionItemClickHandler()
    {
        if (currentEvolutionData != null && OnItemClicked != null)
        {
            OnItemClicked(currentEvolutionData);
        }
    }

    public void SetEvolutionData(EvolutionData evolutionData)
    {
        currentEvolutionData = evolutionData;
    }
}

/*
 * Serializable pairing of an idol quest with its empty and full sprite ids.
 */
using UnityEngine;

[System.Serializable]
public class IdolQuestIconUI 
{
    public IdolQuestManager.IdolQuests currentIdolQuest;
    public int emptySpriteId = -1;
    public int fullSpriteID = 1;
}

/*
 * Asset for one custom creature part: the slot it fills (body, left claw, right claw or legs), its
 * rarity, family, stat bonuses, UI icon, sprite and animation clip. Its name key is shortKey plus
 * "_name" with no prefix, read from the CustomCreatures sheet.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New CustomCreaturePartSetting", menuName = "CustomCreaturePartSettings", order = 1)]
public class CustomCreaturePartSettings : ScriptableObject
{
  	public const string LOCALIZATION_SHEET_NAME = "CustomCreatures";
  	public string shortKey;
  	public Stat[] statBonus;
  	public tk2dSpriteData uiIconSprite;
  	public Creature.Family family;
  	public Slot slot;
  	public Rarity rarity;
  	public tk2dSpriteAnimationClipData animationClip;
  	public tk2dSpriteData sprite;
  	
  	public enum Slot
  	{
    	Body,
    	ClawLeft,
    	ClawRight,
    	Legs
  	}
  
  	public enum Rarity
  	{
    	Common,
    	Rare,
    	Legendary
  	}
  	
  	public string Name
	{
		get
		{
			string key = string.Format("{0}_{1}", shortKey, "name");
			return Language.Get(key, LOCALIZATION_SHEET_NAME);
		}
	}
}

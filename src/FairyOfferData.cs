/*
 * Describes one fairy offer: its offer kind, weight, linked shop item identifiers, popup type and
 * icon. The title and description are read from the Fairy sheet under keys starting with
 * "fairyoffer_{shortKey}_".
 */
using UnityEngine;

public class FairyOfferData : ScriptableObject
{
	private const string LOCALIZATION_SHEET_NAME = "Fairy";
    	
	public Fairy.Offer offer;
	public int weight;

	public string shortKey;
	public string analyticsName;
	public string shopItemIdentifier;
	public string relatedShopItemIdentifier;

	public PopUpManager.PopUpType popUpType;

	public tk2dSpriteData iconSprite;

	public string OfferTitle
	{
		get
		{
			string key = string.Format("fairyoffer_{0}_{1}", shortKey, "title");
			return Language.Get(key, LOCALIZATION_SHEET_NAME);
		}
	}

	public string OfferDescriptionFormat
	{
		get
		{
			string key = string.Format("fairyoffer_{0}_{1}", shortKey, "description");
			return Language.Get(key, LOCALIZATION_SHEET_NAME);
		}
	}
}

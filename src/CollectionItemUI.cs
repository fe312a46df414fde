using UnityEngine;
using UnityEngine.Serialization;


/// <summary>
/// Collection item UI.
/// Parent to <see cref="CustomCreatureUI"/>
/// </summary>
public class CollectionItemUI : MonoBehaviour
{
	public tk2dTextMesh titleText;
	public GameObject normalUIContainer;
	/// <summary>
	/// Keeps values serialized under the old field name "creature" when scenes and prefabs load.
	/// </summary>
	[FormerlySerializedAs("creature")]
	public CustomCreatureUI creatureUI;
	public tk2dSprite rarityIconSprite;
	public tk2dTextMesh setAmountText;
	public AlertIcon itemAlertIcon;
	public GameObject selectedUIContainer;

	public tk2dTextMesh coreAmountText;
	public tk2dTextMesh leftAmountText;
	public tk2dTextMesh rightAmountText;
	public tk2dTextMesh legsAmountText;

	/// <summary>
	/// CollectionTabUI tints the creature with disabledColor when no full set can be made, and with
	/// enabledColor otherwise.
	/// </summary>
	[Header("Creature Set color")]
	public Color disabledColor;
	public Color enabledColor;

	public SpriteButton button;

	/// <summary>
	/// Starts unselected and colors all four part counts with the stat highlight color.
	/// ColorSettingManager must exist by this point.
	/// </summary>
	public void Init()
	{
		ShowSelectedUI(false);
		coreAmountText.color = MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor;
		leftAmountText.color = MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor;
		rightAmountText.color = MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor;
		legsAmountText.color = MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor;
	}

	public void ShowSelectedUI(bool selected)
	{
		selectedUIContainer.SetActiveWithCheck(selected);
	}
}

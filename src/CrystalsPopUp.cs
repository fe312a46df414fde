/*
 * Shows the player's crystals in three family sets plus a full-set total, each with its damage
 * bonus, its current multiplier and the next one. Init maps each item to its crystal index so
 * acquisition events can flag the right item. UpdateDisplay rereads everything from CrystalManager
 * on every show. Hiding clears the new-crystal flags in the manager and every alert icon together.
 */
using System.Collections.Generic;
using UnityEngine;

public class CrystalsPopUp : PopUp
{
    /// <summary>
    /// Item i in each set shows entry i of that crystal type's data array, so the data array must
    /// be at least as long.
    /// </summary>
    public CrystalsPopUpItem[] set1Items;
    public tk2dTextMesh set1SetProgressText;
    public tk2dTextMesh set1CrystalEffectText;
    public tk2dTextMesh set1SetEffectText;

    public CrystalsPopUpItem[] set2Items;
    public tk2dTextMesh set2SetProgressText;
    public tk2dTextMesh set2CrystalEffectText;
    public tk2dTextMesh set2SetEffectText;

    public CrystalsPopUpItem[] set3Items;
    public tk2dTextMesh set3SetProgressText;
    public tk2dTextMesh set3CrystalEffectText;
    public tk2dTextMesh set3SetEffectText;

    public tk2dTextMesh fullSetProgressText;
    public tk2dTextMesh fullSetEffectText;

    /// <summary>
    /// Maps each crystal index to its item across all three sets; filled once in Init.
    /// </summary>
    private Dictionary<int, CrystalsPopUpItem> items = new Dictionary<int, CrystalsPopUpItem>();


    public override bool Init()
    {
        if (base.Init())
        {
            for (int i = 0; i < set1Items.Length; i++)
            {
                CrystalData[] amethystCrystals = MonoSingleton<CrystalManager>.Instance.GetCrystalDataByType(CrystalManager.CrystalType.Amethyst);
                set1Items[i].Init();
                // Dictionary.Add throws on a repeated key, so crystal indexes must be unique
                // across the three types and Init must run only once.
                items.Add(amethystCrystals[i].crystalIndex, set1Items[i]);
            }
            for (int i = 0; i < set2Items.Length; i++)
            {
                CrystalData[] emeraldCrystals = MonoSingleton<CrystalManager>.Instance.GetCrystalDataByType(CrystalManager.CrystalType.Emerald);
                set2Items[i].Init();
                items.Add(emeraldCrystals[i].crystalIndex, set2Items[i]);
            }
            for (int i = 0; i < set3Items.Length; i++)
            {
                CrystalData[] garnetCrystals = MonoSingleton<CrystalManager>.Instance.GetCrystalDataByType(CrystalManager.CrystalType.Garnet);
                set3Items[i].Init();
                items.Add(garnetCrystals[i].crystalIndex, set3Items[i]);
            }

            UpdateDisplay();

            MonoSingleton<CrystalManager>.Instance.OnCrystalAcquired += CrystalAcquiredHandler;

            // Activating and then deactivating the object enables it once and leaves the pop-up
            // hidden.
            gameObject.SetActive(true);
            gameObject.SetActive(false);

            return true;
        }

        return false;
    }
    /// <summary>
    /// Sets the item's alert to match isNewCrystal; an index not mapped in Init throws
    /// KeyNotFoundException.
    /// </summary>
    private void CrystalAcquiredHandler(CrystalData crystalData)
    {
        if (crystalData.isNewCrystal)
        {
            items[crystalData.crystalIndex].SetAlertIconActive(true);
        }
        else
        {
            items[crystalData.crystalIndex].SetAlertIconActive(false);
        }
    }

    public override void HidePopUp(bool isSilent = false)
    {
        base.HidePopUp(isSilent);

        // Clears the manager's new flags along with every alert icon, so reopening shows no alerts
        // until another crystal arrives.
        MonoSingleton<CrystalManager>.Instance.UnsetAllNewCrystals();
        for (int i = 0; i < set1Items.Length; i++)
        {
            set1Items[i].SetAlertIconActive(false);
        }
        for (int i = 0; i < set2Items.Length; i++)
        {
            set2Items[i].SetAlertIconActive(false);
        }
        for (int i = 0; i < set3Items.Length; i++)
        {
            set3Items[i].SetAlertIconActive(false);
        }
    }
    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();

        UpdateDisplay();
    }

    private void UpdateDisplay()
    {
        // Each set is paired with a family colour: Amethyst with Krill, Emerald with Crab, Garnet
        // with Lobster. The colour code is embedded in the formatted text.
        UpdateSetDisplay(CrystalManager.CrystalType.Amethyst,
                         set1Items,
                         set1SetProgressText,
                         set1CrystalEffectText,
                         set1SetEffectText,
                         "ui_text_family1",
                         MonoSingleton<ColorSettingManager>.Instance.GetUiTextCrabFamilyColor(Creature.Family.Krill).ToTk2dTextColorCode()
                        );
        UpdateSetDisplay(CrystalManager.CrystalType.Emerald,
                         set2Items,
                         set2SetProgressText,
                         set2CrystalEffectText,
                         set2SetEffectText,
                         "ui_text_family2",
                         MonoSingleton<ColorSettingManager>.Instance.GetUiTextCrabFamilyColor(Creature.Family.Crab).ToTk2dTextColorCode()
                        );
        UpdateSetDisplay(CrystalManager.CrystalType.Garnet,
                         set3Items,
                         set3SetProgressText,
                         set3CrystalEffectText,
                         set3SetEffectText,
                         "ui_text_family3",
                         MonoSingleton<ColorSettingManager>.Instance.GetUiTextCrabFamilyColor(Creature.Family.Lobster).ToTk2dTextColorCode()
                        );

        int fullSetCount = MonoSingleton<CrystalManager>.Instance.GetCrystalFullSetCount(); 
        // Floored at 1, so with no full set the current value shows 1 rather than 0. The next-tier
        // value is requested for fullSetCount + 1 and shown unclamped; for example, count 2 shows
        // the current value and the one for 3.
        int fullSetDamageMultiplier = Mathf.Max(MonoSingleton<CrystalManager>.Instance.GetCrystalFullSetDamageMultiplier(), 1);
        
        // The argument order fixes the placeholders the localized string uses: 0 is the count, 1
        // the highlight colour code and 2 white.
        fullSetProgressText.SetText(
            string.Format(
                Language.Get("ui_popup_crystals_textformat_fullsetprogress", "Game"),
                fullSetCount,
                MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(),
                Color.white.ToTk2dTextColorCode()
            ),
            true
        );

        fullSetEffectText.SetText(
            string.Format(
                Language.Get("ui_popup_crystals_textformat_fullseteffect", "Game"),
                fullSetDamageMultiplier,
                MonoSingleton<CrystalManager>.Instance.GetCrystalFullSetDamageMultiplier(fullSetCount+1),
                MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor2.ToTk2dTextColorCode(),
                Color.white.ToTk2dTextColorCode()
            ),
            true
        );
    }

    private void UpdateSetDisplay(CrystalManager.CrystalType crystalType, CrystalsPopUpItem[] setItems, tk2dTextMesh setProgressText, tk2dTextMesh crystalEffectText, tk2dTextMesh setEffectText, string familyNameKey, string familyColorCode)
    {
        // Reads the type's data once and walks the items by position.
        CrystalData[] datas = MonoSingleton<CrystalManager>.Instance.GetCrystalDataByType(crystalType);
        for (int i = 0; i < setItems.Length; i++)
        {
            setItems[i].SetAmount(datas[i].crystalCount);

            // The icon is on only for a positive count, so a zero count shows the disabled sprite
            // while the amount still reads 0.
            if (datas[i].crystalCount > 0)
            {
                setItems[i].SetActive(true);
            }
            else
            {
                setItems[i].SetActive(false);
            }

            if (datas[i].isNewCrystal)
            {
                setItems[i].SetAlertIconActive(true);
            }
            else
            {
                setItems[i].SetAlertIconActive(false);
            }
        }

        // setCount drives both the progress line and the next-tier lookup at setCount + 1, as with
        // the full set.
        int setCount = MonoSingleton<CrystalManager>.Instance.GetCrystalSetCount(crystalType);
        int numBonusDamage = MonoSingleton<CrystalManager>.Instance.GetCrystalBonusDamageStatAmount(crystalType);
        int setDamageMultiplier = Mathf.Max(MonoSingleton<CrystalManager>.Instance.GetCrystalSetDamageMultiplier(crystalType), 1);

        setProgressText.SetText(
            string.Format(
                Language.Get("ui_popup_crystals_textformat_setprogress", "Game"),
                Language.Get(familyNameKey, "Game"),
                setCount,
                familyColorCode,
                MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(),
                Color.white.ToTk2dTextColorCode()
            ),
            true
        );

        setEffectText.SetText(
            string.Format(
                Language.Get("ui_popup_crystals_textformat_seteffect", "Game"),
                setDamageMultiplier,
                MonoSingleton<CrystalManager>.Instance.GetCrystalSetDamageMultiplier(setCount+1),
                MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor2.ToTk2dTextColorCode(),
                Color.white.ToTk2dTextColorCode()
            ),
            true
        );

        // The family colour code is last here, at index 4, unlike the progress line where it is
        // index 2.
        crystalEffectText.SetText(
            string.Format(
                Language.Get("ui_popup_crystals_textformat_crystaleffect", "Game"),
                numBonusDamage,
                Language.Get(familyNameKey, "Game"),
                MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(),
                Color.white.ToTk2dTextColorCode(),
                familyColorCode
            ),
            true
        );
    }
}

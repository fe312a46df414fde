/*
 * Keeps one instance of each pop-up prefab, keyed by PopUpType, and a stack of the ones now
 * showing. LoadAsyncCoroutine must run first: it creates the instances, parents them under
 * popUpContainer and runs their Init. ShowPopUp pushes a pop-up onto the stack and sets its depth
 * from its stack position. A pop-up leaves the stack when it raises OnPopUpHidden, which the
 * manager subscribes to on push and unsubscribes from on removal. Pop-ups marked willMinimizeBelow
 * send the pop-up below them to the back while they are on top, and bring it forward again when
 * they leave.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class PopUpManager : MonoSingleton<PopUpManager>
{
    #region Fields
    public enum PopUpType
    {
          MENU = 1
        , SETTINGS
        , ACHIEVEMENTS
        , EVOLUTIONS
        , CRYSTAL
        , STATISTICS
        , CREDITS
        , HELP
        , FOLLOW_US
        , PLAYER_CREATURE_DETAILS
        , AUTO_CREATURE_DETAILS
        , POWERUP_DETAILS
        , ARTIFACT_DETAILS
        , PRESTIGE
        , DAILY_DUNGEON
        , NOT_ENOUGH_GEM
        , DAILY_DUNGEON_REWARD
        , OFFLINE_GOLD
        , MONSTER_GOLD_BOOST
        , FAIRY_AD
        , GENERAL_MESSAGE
        , WELCOME_MESSAGE
        , RATE_APP
        , RESTART
        , CHANGE_ACCOUNT
        , ERROR
        , FAIRY_OFFER
        , INTERNET_REQUIRED
        , TOURNAMENT
        , FAIRY_OFFER_SPECIAL
        , FAIRY_OFFER_CHARGER_CRAB
        , FAIRY_OFFER_IAP_DISCOUNT
        , FAIRY_OFFER_IAP_BUNDLE
        , FAIRY_OFFER_CLAW_OF_MIDAS
        , SPECIAL_CREATURE_DETAILS
        , EVMEVAN_CRAB_LIMITED_OFFER
        , RESTORE_SUCCESSFUL
        , GIFT
        , LOGIN_EXIST_ERROR
        , CHANGE_NAME
        , AUTOSIZE_MESSAGE
        , TOURNAMENT_PRESTIGE
        , TOURNAMENT_INTERNET_REQUIRED
        , TOURNAMENT_LEAVE_CONFIRM
        , PEARL_VALUE_PACK_LIMITED_OFFER
        , LANGUAGES
        , ERROR_CODE
        , GARNET_GEMS_PACK_LIMITED_OFFER
        , EVMEVAN_CRAB_LIMITED_OFFER_PROMO
        , VIP_PACK_OFFER
        , VIP_PACK_CLAIM
        , SERVER_GIFT
        , BUY_SKIN
        , ENTRY_GIFT
        , EASTER_EVENT
        , VIP_PACK_OFFER_PROMO
        , COOP_BATTLE_START
        , COOP_BATTLE_WIN
        , COOP_BATTLE_FAIL
        , COOP_MAIN
        , CUSTOM_CREATURE_DETAILS
        , COOP_REPTILE
        , COOP_ALLIES
        , COOP_CHEST
        , TOURNAMENT_TIER_INFO
        , TOURNAMENT_TIER_PROMOTION
        , TOURNAMENT_TIER_UPDATE
        , TOURNAMENT_TIER_UPDATE_REWARDS
        , TOURNAMENT_CLAIM_OLD
        , CHEATER
        , CUSTOM_CREATURE_UNLOCKED
        , COOP_EVENTCHEST
        , GEMS_PACK_LIMITED_OFFER
        , COOP_EVENTCHEST_ENDED
        , COMPENSATION
        , COOP2_EVENT
        , SNOWFLAKE_AD
        , EVENTINSTANTCHEST
        , DYNAMIC_REWARD
        , IDOLQUEST
        , DAILY_DUNGEON_FAIL
        , DAILY_DUNGEON_WIN
        , EVENTBUG_BURSTSPAWN
        , EVENTBUG_REWARDS
        , KINGMOUNT_PREMIUM_SKILL
        , ANCIENT_SCARAB_POPUP
        , OFFLINE_PROGRESS
    }
    
    /// <summary>
    /// Parallel arrays: popUpListKeys[i] is the type of the prefab in popUpListValues[i]. A key
    /// with no matching prefab is skipped, and a repeated key makes Dictionary.Add throw during
    /// loading.
    /// </summary>
    [Header("PopUpManager Properties")]
    public PopUpType[] popUpListKeys;
    public PopUp[] popUpListValues;

    /// <summary>
    /// Types whose Init is called, in this order, once every instance exists. Types left out are
    /// instantiated but never initialised here.
    /// </summary>
    public PopUpType[] initOrderList;
    
    public Transform popUpContainer;
    /// <summary>
    /// Z distance between stacked pop-ups. With 50, the third pop-up on the stack sits at local z
    /// -100.
    /// </summary>
    public float zOrderGap = 50.0f;
    
    /// <summary>
    /// Filled only by LoadAsyncCoroutine, so every lookup misses until that coroutine has finished.
    /// </summary>
    private Dictionary<PopUpType, PopUp> popUpList = new Dictionary<PopUpType, PopUp>();

    /// <summary>
    /// The last element is the top. A pop-up appears in it at most once, because PushToStack
    /// refuses duplicates.
    /// </summary>
    private List<PopUp> popUpStack = new List<PopUp>();
    #endregion

    #region Properties
    public int StackCount
    {
        get { return popUpStack.Count; }
    }
    #endregion

    #region MonoBehaviour
    protected override void init()
    {
        base.init();
    }
    #endregion
    
    //Load Prefab and add into List
    public IEnumerator LoadAsyncCoroutine()
    {
        init();

        // Yields one frame after each instantiation, which spreads prefab creation over several
        // frames.
        for (int i = 0; i < popUpListKeys.Length; i++)
        {
            if (popUpListValues.HasIndex(i) && popUpListValues[i] != null)
            {
                PopUp newPopUp = Instantiate(popUpListValues[i]);
                newPopUp.gameObject.SetActive(false);
                newPopUp.transform.SetParent(popUpContainer);
                popUpList.Add(popUpListKeys[i], newPopUp);
                yield return null;
            }
        }

        for (int j = 0; j < initOrderList.Length; j++)
        {
            if (popUpList.ContainsKey(initOrderList[j]))
            {
                // Init may turn the object on, so it is deactivated again afterwards and every
                // pop-up starts hidden.
                popUpList[initOrderList[j]].Init();
                popUpList[initOrderList[j]].gameObject.SetActive(false);
            }
        }
    }

    public void ShowPopUp(PopUpType popUpType, bool isSilent = false)
    {
        if (popUpList.ContainsKey(popUpType))
        {
            PopUp popUp = popUpList[popUpType];
            // A pop-up that is already on the stack is neither moved nor shown again.
            if (PushToStack(popUp))
            {
                // Depth comes from the stack position after the push. The first pop-up gets z 0
                // and each later one sits zOrderGap further toward the camera.
                popUp.transform.SetLocalPositionZ(-(popUpStack.Count - 1) * zOrderGap);
                popUp.ShowPopUp(isSilent);
            }
        }
        else
        {
            Debug.LogFormat("PopUpType [{0}] not initialized.", popUpType.ToString());
        }
    }

    public void HidePopUp(PopUpType popUpType, bool _animateDown = false)
    {
        if (popUpList.ContainsKey(popUpType))
        {
            // A pop-up that is not showing is left alone. Removal from the stack is not done here
            // but when the pop-up raises OnPopUpHidden.
            if (popUpStack.Contains(popUpList[popUpType]))
            {
                popUpList[popUpType].HidePopUp(_animateDown);
            }
        }
        else
        {
            Debug.LogFormat("PopUpType [{0}] not initialized.", popUpType.ToString());
        }
    }

    public PopUp GetPopUp(PopUpType popUpType)
    {
        if (popUpList.ContainsKey(popUpType))
        {
            return popUpList[popUpType];
        }
        else
        {
            Debug.LogFormat("PopUpType [{0}] not initialized.", popUpType.ToString());
            return null;
        }
    }

    public bool PushToStack(PopUp popUp)
    {
        // Handle pop-up stack
        if (!popUpStack.Contains(popUp))
        {
            // Only a new pop-up marked willMinimizeBelow sends the current top back, and only if
            // that top allows minimising.
            if (popUp.willMinimizeBelow && popUpStack.Count > 0 && popUpStack[popUpStack.Count - 1].canMinimize)
            {
                popUpStack[popUpStack.Count - 1].SendToBack();
            }
            popUpStack.Add(popUp);
            // This subscription is how the stack learns that the pop-up closed itself. It is
            // removed again in RemovePopUpFromStack.
            popUp.OnPopUpHidden += PopUpHiddenHandler;
            return true;
        }
        return false;
    }
    
    public PopUp PopFromStack()
    {
        if (popUpStack.Count > 0)
        {
            PopUp popUp = popUpStack[popUpStack.Count - 1];
            // Returns null only if removal failed. That cannot happen for an element just read
            // from the stack.
            if (RemovePopUpFromStack(popUp))
            {
                return popUp;
            }
            return null;
        }
        return null;
    }
    
    public PopUp PeekStack()
    {
        if (popUpStack.Count > 0)
        {
            PopUp popUp = popUpStack[popUpStack.Count - 1];
            return popUp;
        }
        return null;
    }
    
    public bool RemovePopUpFromStack(PopUp popUp)
    {
        if (popUpStack.Contains(popUp))
        {
            // Removal works from any position, not only the top.
            popUpStack.Remove(popUp);
            // The removed pop-up's own willMinimizeBelow decides whether the new top is brought
            // forward.
            if (popUp.willMinimizeBelow && popUpStack.Count > 0 && popUpStack[popUpStack.Count - 1].canMinimize)
            {
                popUpStack[popUpStack.Count - 1].BringToFront();
            }
            popUp.OnPopUpHidden -= PopUpHiddenHandler;
            return true;
        }
        return false;
    }

    private void PopUpHiddenHandler(PopUp popUp)
    {
        RemovePopUpFromStack(popUp);
    }

    /// <summary>
    /// Unsubscribes before hiding, so PopUpHiddenHandler cannot change the list while the loop
    /// runs. Because of this, no BringToFront calls happen, and every pop-up is hidden silently.
    /// </summary>
    public void HideAllPopUps()
    {
        while (popUpStack.Count > 0)
        {
            var popUp = popUpStack[popUpStack.Count - 1];
            popUpStack.Remove(popUp);
            popUp.OnPopUpHidden -= PopUpHiddenHandler;
            popUp.HidePopUp(true);
        }
    }
}

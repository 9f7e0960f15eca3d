/*
 * Draws one forge slot of the smith screen in one of three tabs (available, forging or locked) and
 * handles the player's unlock and retrieve actions. EquipmentSelectorSmith calls Init once and
 * DisplaySlot on each refresh. DisplaySlot stores the ForgeSlot and the forging equipment, and
 * looks up the slot's timer by slot name; the DisplayTimer coroutine, started in OnEnable, counts
 * that timer down every second until the equipment can be collected. Unlocking and early retrieval
 * open a gem pop-up whose exchange callback updates GameManager's smith, then either redraws the
 * smith view or runs Retrieve again.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

public class EquipmentSmithSlot : MonoBehaviour
{
    /// <summary>
    /// Set by Init. It is used to redraw all slots after an unlock and to run the retrieval
    /// transition.
    /// </summary>
    private EquipmentSelectorSmith _equipmentSmith;

    private ForgeSlot _forgeSlot;

    /// <summary>
    /// Filled by DisplaySlot for a busy slot from the weapon or shield inventory. Retrieve and
    /// RetrieveSlot_OnForged depend on it.
    /// </summary>
    private UserEquipment _forgingEquipment;

    // Available slot UI
    [Header("Tabs")]
    public GameObject availableTab;
    public GameObject forgeTab;
    public GameObject lockTab;

    [Header("Available")]
    public Text availableSlotNb;

    // Busy slot UI
    [Header("Forge tab")]
    public GameObject timeLeftGO;
    public Button retrieveBtn;
    public Button retrieveSoonerBtn;
    public Image hammerSkin;
    public Image shieldSkin;
    public Text equipmentName;
    public Text forgeIndice;
    public Text retrievePrice;
    public Text timeLeft;
    /// <summary>
    /// Timer named after the slot. A null value is treated as forging finished, so the retrieve
    /// button is shown.
    /// </summary>
    private BKTimer _slotTimer;

    // Lock slot UI
    [Header("Lock tab")]
    public Text lockSlotNb;
    public Text unlockTitle;
    public Button unlockButton;
    public Text unlockPrice;

    public void Init(EquipmentSelectorSmith smith)
    {
        _equipmentSmith = smith;
    }

    public void DisplaySlot(ForgeSlot slot)
    {
        _forgeSlot = slot;
        // All tabs are hidden first, so only the tab matching the current state stays visible. A
        // slot with no lock tab assigned skips hiding it.
        availableTab.SetActive(false);
        forgeTab.SetActive(false);

        if (lockTab != null)
        {
            lockTab.SetActive(false);
        }

        // The slot label is a translated text with %slotNb% replaced by the slot number.
        string slotNbStr = TranslationManager.GetTranslationStatic("SmithSlotNumber", "Smith").Replace("%slotNb%", slot.slotNumber.ToSpaceString());

        switch (slot.slotState)
        {
            case ForgeSlot.State.Available:
                availableTab.SetActive(true);
                availableSlotNb.text = slotNbStr;
                // The pay-to-retrieve button is disabled when nothing is forging.
                retrieveSoonerBtn.enabled = false;
                /*
				 * FREE SLOT SETUP
				 *
				 * Avaible slot
				 *
				 */
                break;
            case ForgeSlot.State.Busy:
                forgeTab.SetActive(true);

                // Non-weapon slots look the id up among the owned shields.
                if (slot.equipmentType == EquipmentType.Weapon)
                {
                    _forgingEquipment = GameManager.instance.userWeapons.GetFromId(slot.forgingEquipmentId);
                }
                else
                {
                    _forgingEquipment = GameManager.instance.userShields.GetFromId(slot.forgingEquipmentId);
                }

                if (_forgingEquipment != null)
                {
                    Equipment equip = _forgingEquipment.GetEquipment();

                    if (equip != null)
                    {
                        // Only one of the two images is enabled, chosen by the type of the
                        // equipment definition.
                        if (equip.equipmentType == EquipmentType.Weapon)
                        {
                            hammerSkin.enabled = true;
                            hammerSkin.sprite = equip.Skin;
                            shieldSkin.enabled = false;
                        }
                        else
                        {
                            hammerSkin.enabled = false;
                            shieldSkin.sprite = equip.Skin;
                            shieldSkin.enabled = true;
                        }
                        equipmentName.text = equip.name;
                        // For example, a forgedCount of 2 shows "+2", and 0 shows nothing.
                        forgeIndice.text = _forgingEquipment.forgedCount > 0 ? "+" + _forgingEquipment.forgedCount : string.Empty;

                        // A running timer means forging is still in progress: the time-left panel
                        // shows, the free retrieve button hides and the gem button is enabled. No
                        // timer goes straight to the collect display.
                        _slotTimer = BKTimerManager.GetTimer(slot.name);

                        if (_slotTimer != null)
                        {
                            timeLeftGO.SetActive(true);
                            retrieveBtn.gameObject.SetActive(false);
                            retrieveSoonerBtn.enabled = true;
                        }
                        else
                        {
                            DisplayEquipmentForged();
                        }
                    }
                }
                else
                {
                    Debug.LogError("Forging equipment is null");
                }

                /*
				 * BUSY SLOT SETUP
				 *
				 * Forging slot
				 *
				 */
                break;
            case ForgeSlot.State.Locked:
                // pour que la slot s'affiche en lock on va désactiver le bouton et écrire locked en petit
                bool slotIsUnlockable = !(slot.slotNumber == 3 && GameManager.instance.smith.forgeSlot2.slotState == ForgeSlot.State.Locked);

                lockTab.SetActive(true);
                lockSlotNb.text = slotNbStr;
                // The price is filled even when the unlock button is hidden.
                unlockPrice.text = GameManager.instance.smith.GetUnlockPrice(slot.slotNumber).ToSpaceString();
                unlockButton.gameObject.SetActive(slotIsUnlockable);

                if (slotIsUnlockable)
                {
                    unlockTitle.text = TranslationManager.GetTranslationStatic("Unlock", "Common");
                }
                else
                {
                    unlockTitle.text = TranslationManager.GetTranslationStatic("Locked", "Common");
                }

                retrieveSoonerBtn.enabled = false;
                /*
				 * LOCKED SLOT SETUP
				 *
				 * Locked slot
				 *
				 */
                break;
        }

    }

    /// <summary>
    /// The countdown starts each time the slot becomes active while busy. RefreshSmith calls
    /// DisplaySlot before activating the smith view, so this sees the freshly stored slot and
    /// timer.
    /// </summary>
    void OnEnable()
    {
        if (_forgeSlot != null && _forgeSlot.slotState == ForgeSlot.State.Busy)
            StartCoroutine(DisplayTimer());
    }

    void OnDisable()
    {
        if (_forgeSlot != null && _forgeSlot.slotState == ForgeSlot.State.Busy)
            StopCoroutine(DisplayTimer());
    }

    /// <summary>
    /// With no timer, the retrieve button is shown at once. Otherwise, while the timer is set and
    /// time remains, the time left and the gem cost are rewritten once per second, and the cost is
    /// re-read on each pass.
    /// </summary>
    private IEnumerator DisplayTimer()
    {
        if (_slotTimer == null)
        {
            // Forgin time has passed, display the equipment
            DisplayEquipmentForged();
        }
        else
        {
            // Display the time left
            while (_slotTimer != null && _slotTimer.TimeLeft.TotalSeconds > 0)
            {
                timeLeft.text = _slotTimer.TimeLeft.FormatHHMMSS();
                retrievePrice.text = GameManager.instance.smith.GetRetrieveCost(_forgeSlot.slotNumber).ToSpaceString();
                yield return new WaitForSeconds(1);
            }

            // The countdown reached zero, so the slot switches to the collect state.
            DisplayEquipmentForged();
        }
    }

    /// <summary>
    /// Displays the equipment forge
    /// </summary>
    private void DisplayEquipmentForged()
    {
        // Switches from countdown to collect: the time panel hides, the free retrieve button shows
        // and the gem button is disabled.
        timeLeftGO.SetActive(false);
        retrieveBtn.gameObject.SetActive(true);
        retrieveSoonerBtn.enabled = false;
    }

    /// <summary>
    /// Asks the player to pay for unlocking the slot
    /// </summary>
    public void UnlockSlot()
    {
        // Does nothing until DisplaySlot has assigned a slot.
        if (_forgeSlot != null)
        {
            PopUpUseRessources popUp = PopUpManager.Instance.Show(PopUpManager.PopUpType.UseRessources,
                TranslationManager.GetTranslationStatic("UnlockSlot", "Smith").Replace("%slotNb%", _forgeSlot.slotNumber.ToSpaceString()),
                TranslationManager.GetTranslationStatic("SmithSlotNumber", "Smith").Replace("%slotNb%", _forgeSlot.slotNumber.ToSpaceString())) as PopUpUseRessources;
            // The gem price depends on the slot number, and the pop-up reports the outcome through
            // OnExchange.
            popUp.SetMissingRessources(GameManager.instance.smith.GetUnlockPrice(_forgeSlot.slotNumber), Currencies.Currency.Gems, true);
            popUp.OnExchange += UnlockSlot_OnExchange;
        }
    }

    /// <summary>
    /// Raises the unlock slot event when trying to unlock it
    /// </summary>
    /// <param name="success">If the player has gem</param>
    /// <param name="ressourceCount">His gem retreive count</param>
    /// <param name="currencyType">Currency type</param>
    private void UnlockSlot_OnExchange(bool success, int ressourceCount, Currencies.Currency currencyType)
    {
        if (success)
        {
            // Runs only when payment succeeded. The full smith view is then redrawn, which also
            // refreshes whether slot 3 can now be unlocked.
            GameManager.instance.smith.UnlockSlot(_forgeSlot.slotNumber);
            _equipmentSmith.RefreshSmith();
        }
    }

    /// <summary>
    /// Retrieve the forge when time has passed
    /// </summary>
    public void Retrieve()
    {
        if (_forgingEquipment != null)
        {
            // A full inventory of the matching type blocks retrieval, and only an information
            // pop-up is shown.
            if ((_forgingEquipment.type == EquipmentType.Weapon && GameManager.instance.userWeapons.IsInventoryFull)
                || (_forgingEquipment.type == EquipmentType.Shield && GameManager.instance.userShields.IsInventoryFull))
            {
                PopUpManager.Instance.Show(PopUpManager.PopUpType.Information,
                    TranslationManager.GetTranslationStatic("EquipmentInventoryFullMessage", "Emails"),
                    TranslationManager.GetTranslationStatic("InventoryFullTitle", "Emails"));
            }
            else if (GameManager.instance.smith.RetrieveEquipment(_forgeSlot.slotNumber, false))
            {

                // RetrieveEquipment was called without paying and returned true, so the equipment
                // is collected. Closing this pop-up continues in RetrieveSlot_OnForged.
                PopUpInfo popUp = PopUpManager.Instance.Show(PopUpManager.PopUpType.Information,
                    TranslationManager.GetTranslationStatic("EquipmentWellForged", "Smith"),
                    TranslationManager.GetTranslationStatic("SmithSlotNumber", "Smith").Replace("%slotNb%", _forgeSlot.slotNumber.ToSpaceString())) as PopUpInfo;
                popUp.SetCloseCallBack(RetrieveSlot_OnForged);
            }
            else
            {
                // TUTORIAL
                if (TutorialManager.TutorialQuestion("Forge"))
                {
                    TutorialManager.TutorialNextStep("IdleState");
                }

                // The free retrieval was refused, so the player is offered to pay gems for this
                // slot's retrieve cost instead.
                PopUpUseRessources popUp = PopUpManager.Instance.Show(PopUpManager.PopUpType.UseRessources,
                    TranslationManager.GetTranslationStatic("RetrieveSooner", "Smith"),
                    TranslationManager.GetTranslationStatic("SmithSlotNumber", "Smith").Replace("%slotNb%", _forgeSlot.slotNumber.ToSpaceString())) as PopUpUseRessources;
                popUp.SetMissingRessources(GameManager.instance.smith.GetRetrieveCost(_forgeSlot.slotNumber), Currencies.Currency.Gems, true);
                popUp.OnExchange += RetrieveSlot_OnExchange;
            }
        }
        else
        {
            Debug.LogError("forging equipment is null");
        }
    }

    /// <summary>
    /// Raises the retrieve event
    /// </summary>
    private void RetrieveSlot_OnForged()
    {
        // The smith's RetrieveEquipment coroutine runs on this slot's MonoBehaviour.
        StartCoroutine(_equipmentSmith.RetrieveEquipment(_forgingEquipment));
        MainMenuNotificationManager.NotifyAll(MainMenuNotificationManager.NotificationType.ForgeReady);
    }

    /// <summary>
    /// Raises the retrieve event when retrieving
    /// </summary>
    /// <param name="success">If the player has gem</param>
    /// <param name="ressourceCount">His gem retreive count</param>
    /// <param name="currencyType">Currency type</param>
    private void RetrieveSlot_OnExchange(bool success, int ressourceCount, Currencies.Currency currencyType)
    {
        if (success)
        {
            // After payment, the smith retrieves with the paid flag set, then Retrieve runs again
            // so the inventory check and success pop-up follow the normal path.
            GameManager.instance.smith.RetrieveEquipment(_forgeSlot.slotNumber, true);
            Retrieve();
        }
    }
}

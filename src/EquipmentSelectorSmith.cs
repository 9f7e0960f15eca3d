using UnityEngine;
using UnityEngine.UI;
using System.Collections;


/// <summary>
/// Displays the forge and it's content
/// </summary>
public class EquipmentSelectorSmith : MonoBehaviour 
{
    /// <summary>
    /// Instance of the equipment selection manager to enable transitions
    /// </summary>
    private EquipmentSelectorManager _equipmentManager;

    [Header("Slots")]
    /// <summary>
    /// Smith slot in which the first maximum available forge will stand
    /// </summary>
    public EquipmentSmithSlot smithSlot1;
    /// <summary>
    /// Smith slot in which the second maximum available forge will stand
    /// </summary>
    public EquipmentSmithSlot smithSlot2;
    /// <summary>
    /// Smith slot in which the third maximum available forge will stand
    /// </summary>
    public EquipmentSmithSlot smithSlot3;

    [Header("Level & XP")]
    /// <summary>
    /// Filling bar illustrating the level experience towards new gain
    /// </summary>
    public Image xpFillingBar;

    /// <summary>
    /// Text indicating the number of points remaining before a new acquisition
    /// </summary>
    public Text xpPoints;

    /// <summary>
    /// Text indicating the current level of the Smith
    /// </summary>
    public Text smithLvl;

    /// <summary>
    /// Text indicating the number of points acquired for forging craft
    /// </summary>
    public Text xpPointFeedBack;

    /// <summary>
    /// Setups the selector
    /// </summary>
    /// <param name="manager">The instance of the equipment selection manager to enable transitions</param>
    public void Init(EquipmentSelectorManager manager)
    {
        _equipmentManager = manager;
    }

    /// <summary>
    /// Setup the smith slots
    /// </summary>
    public void Start()
    {
        // Each slot gets a back reference so it can call RefreshSmith after an unlock and
        // RetrieveEquipment after a retrieval.
        smithSlot1.Init(this);
        smithSlot2.Init(this);
        smithSlot3.Init(this);
    }

    /// <summary>
    /// Refreshes the smith
    /// </summary>
    public void RefreshSmith()
    {
        smithSlot1.DisplaySlot(GameManager.instance.smith.forgeSlot1);
        smithSlot2.DisplaySlot(GameManager.instance.smith.forgeSlot2);
        smithSlot3.DisplaySlot(GameManager.instance.smith.forgeSlot3);


        // Slots check their forge slot in OnEnable to start the countdown, so DisplaySlot runs
        // before the object is activated.
        gameObject.SetActive(true);

        smithLvl.text = GameManager.instance.smith.smithLevel.Level.ToSpaceString();

        // At max level the bar is forced full and "MAX" replaces the ratio.
        if (GameManager.instance.smith.smithLevel.CheckIsMaxLevel())
        {
            xpFillingBar.fillAmount = 1;
            xpPoints.text = "MAX";
        }
        else
        {
            xpFillingBar.fillAmount = GameManager.instance.smith.smithLevel.GetPercentLvlProgress();
            // The "0" format rounds to whole numbers, e.g. 12.6 and 40 show as "13 / 40".
            xpPoints.text = GameManager.instance.smith.smithLevel.GetXpInCurrentLevel().ToString("0") + " / " + GameManager.instance.smith.smithLevel.GetTotalXpInCurrentLevel().ToString("0");
        }
    }

    /// <summary>
    /// Retrieves the Equipment forged
    /// </summary>
    /// <param name="userEquipment">User equipment.</param>
    public IEnumerator RetrieveEquipment(UserEquipment userEquipment)
    {
        _equipmentManager.ResetInventory();

        yield return new WaitForSeconds(0.1f);

        // Once no slot is busy, the selector opens on the retrieved equipment; otherwise it stays
        // on the smith and redraws the remaining slots.
        if (GameManager.instance.smith.GetBusySlotCount() == 0)
        {
            _equipmentManager.OpenAtEquipment(userEquipment);
        }
        else
        {
            RefreshSmith();
        }

        // The tutorial advances only while the "Forge" tutorial question holds.
        if (TutorialManager.TutorialQuestion("Forge"))
        {
            TutorialManager.TutorialNextStep("Retrieve");
        }
    }
}

/*
 * Fills the spirit detail panel from a SpiritItem. Display first records the item as
 * SpiritSelector's current selection, resets the tabs to the stats view, and then sets the avatar,
 * the name, the stat texts, the rarity stars, the main-spirit marker and the lock overlay.
 * SetStats reads computed stats for an owned spirit from GameManager's userSpirits. Unowned items,
 * whose userSpirit is null, keep the previous stat texts and show the lock. Equip changes only the
 * marker and the equip button.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SpiritDisplayer : MonoBehaviour
{
    public static SpiritDisplayer instance;
    public Image avatar;
    public Text spiritName;
    public Text level;
    public Text xp;
    public Text hp;
    public Text doki;
    public Text dokiGen;
    public Text atk;
    public Text def;
    public Text rock;
    public Text paper;
    public Text scissors;
    public Text className;

    public Sprite star;
    public Sprite blackstar;
    public Image[] stars;
    public Image weapon;
    public Image shield;
    public Image affinity;
    public Image xpBar;
    public Image mainSpirit;

    public SpiritEquimpentViewer equipmentViewer;

    public GameObject skills;
    public GameObject stats;

    public Button equipBtn;
    public Button statsBtn;
    public Button skillsBtn;

    public GameObject lockImage;

    private void Awake()
    {
        instance = this;
    }

    public void Display(SpiritItem spiritItem)
    {
        // This is set first because SpiritEquipmentItem.DisplayStat reads
        // currentSpiritItem.userSpirit to decide which row is marked as equipped.
        SpiritSelector.instance.currentSpiritItem = spiritItem;

        // Each open lands on the stats tab: the active tab's button is disabled, and the equipment
        // list and skills panel are hidden.
        statsBtn.interactable = false;
        skillsBtn.interactable = true;
        equipmentViewer.gameObject.SetActive(false);
        skills.SetActive(false);
        stats.SetActive(true);

        if(spiritItem.userSpirit != null)
        {
            spiritItem.userSpirit.newSpirit = false;
        }

        // Unowned spirits have no selected skin, so null is passed as the skin name.
        avatar.sprite = spiritItem.spiritSkin.GetSkin(spiritItem.userSpirit != null ? spiritItem.userSpirit.GetSelectedSkinName() : null);
        spiritName.text = spiritItem.spiritSkin.Name;
        SetStats(spiritItem);

        // stars[0] is never set here and keeps its scene sprite, so the array needs at least five
        // entries. Stars 1 to 4 fill from left to right; for example, Rare lights stars[1] and
        // stars[2] and blackens stars[3] and stars[4].
        switch(spiritItem.spiritSkin.rarity)
        {
            case Rarity.Useless:
                stars[1].sprite = blackstar;
                stars[2].sprite = blackstar;
                stars[3].sprite = blackstar;
                stars[4].sprite = blackstar;
                break;
            case Rarity.Common:
                stars[1].sprite = star;
                stars[2].sprite = blackstar;
                stars[3].sprite = blackstar;
                stars[4].sprite = blackstar;
                break;
            case Rarity.Rare:
                stars[1].sprite = star;
                stars[2].sprite = star;
                stars[3].sprite = blackstar;
                stars[4].sprite = blackstar;
                break;
            case Rarity.Fantastic:
                stars[1].sprite = star;
                stars[2].sprite = star;
                stars[3].sprite = star;
                stars[4].sprite = blackstar;
                break;
            case Rarity.Legendary:
                stars[1].sprite = star;
                stars[2].sprite = star;
                stars[3].sprite = star;
                stars[4].sprite = star;
                break;
        }

        if(spiritItem.userSpirit != null)
        {
            // The marker shows when this spirit's id equals the spiritId stored on the player
            // profile's user.
            mainSpirit.enabled = (spiritItem.userSpirit.id == GameManager.instance.playerProfil.user.spiritId);
        }
        else
        {
            mainSpirit.enabled = false;
        }

        // The main spirit can't be equipped again, so the button is disabled exactly when the
        // marker shows.
        equipBtn.interactable = !mainSpirit.enabled;

        // Feeder may be absent from the scene, in which case its instance is null and no
        // recalculation happens.
        if(Feeder.instance != null)
        {
            Feeder.instance.CalculateSoul();
        }

        lockImage.SetActive(spiritItem.userSpirit == null);
    }

    public void SetStats(SpiritItem spiritItem)
    {
        // With no user spirit there is no id to look up, so the stat texts keep the previous
        // item's values.
        if (spiritItem.userSpirit == null) return;
        // Stats are looked up by the user spirit id, always for Player.Player1.
        StatModifier statModifier = GameManager.instance.userSpirits.GetStats(spiritItem.userSpirit.id, Player.Player1);
        hp.text = statModifier.healthModifier.ToString();
        doki.text = statModifier.dokiLvlModifier.ToString();
        dokiGen.text = statModifier.dokiGenModifier.ToString();
        atk.text = statModifier.atkModifier.ToString();
        def.text = statModifier.defModifier.ToString();
        // Resistances get a percent sign; for example, a rockRes of 15 shows as "15%".
        rock.text = statModifier.rockRes.ToString()+"%";
        paper.text = statModifier.paperRes.ToString() + "%";
        scissors.text = statModifier.scissorsRes.ToString() + "%";
    }

    /// <summary>
    /// Mirrors the rule in Display: once the marker is on, the equip button locks.
    /// </summary>
    public void Equip()
    {
        mainSpirit.enabled = true;
        equipBtn.interactable = false;
    }
}

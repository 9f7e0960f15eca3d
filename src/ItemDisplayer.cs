/*
 * Details panel: the last one to run Awake becomes the static instance. Display records the shown
 * item on ItemSelector.instance, disables the stats button and reveals the stats area. SetStars
 * draws rarity as filled or black star sprites, and subclasses such as EquipmentDisplayer extend
 * Display.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemDisplayer : MonoBehaviour
{
    public static ItemDisplayer instance;
    public Image avatar;
    public Text itemName;
    public Text level;
    public Sprite star;
    public Sprite blackstar;
    public Image[] stars;
    public GameObject stats;
    public Button equipBtn;
    public Button statsBtn;

    private void Awake()
    {
        instance = this;
    }

    public virtual void Display(DisplayableItem displayableItem)
    {
        ItemSelector.instance.currentItem = displayableItem;
        statsBtn.interactable = false;
        stats.SetActive(true);
    }

    /// <summary>
    /// stars[0] is never changed and keeps the sprite the prefab gave it. Stars one to four are
    /// filled step by step, so Useless fills none of them, Rare fills stars[1] and stars[2], and
    /// Legendary fills all four. stars needs five entries. Every slot is reassigned, so the method
    /// can be called again with any rarity.
    /// </summary>
    public void SetStars(Rarity rarity)
    {
        switch (rarity)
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
    }

}

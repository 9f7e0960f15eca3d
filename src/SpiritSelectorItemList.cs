// Missing game type, written from its callers: one spirit of the spirit selector's list (like SpiritItem).
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the spirit selector's list. Setup stores the manager, the spirit and the player's
/// copy of it (null when not owned), looks up the spirit's class stats and draws the row. A click
/// asks the manager to open the details panel. The unlock click opens a fresh purchase popup for
/// this row. UnlockSpirit builds an owned spirit with default equipment and skin, registers it and
/// redraws the row so its lock disappears.
/// </summary>
public class SpiritSelectorItemList : MonoBehaviour
{
    /// <summary>
    /// Null while the player does not own the spirit: RefreshItem then shows lockImage, and
    /// UnlockSpirit only acts while it is null.
    /// </summary>
    public UserSpirit userSpirit;
    public Spirit spiritSkin;
    public SpiritStat classStat;
    public SpiritSelectorManager spiritManager;

    public Image spiritAvatar;
    public Text spiritName;
    public Image background;
    public GameObject lockImage;

    [Header("Resources")]
    public Sprite backgroundAttack;
    public Sprite backgroundDefense;
    public Sprite backgroundMagic;
    public PopUpSpiritPurchase purchasePopUp;

    public void Setup(SpiritSelectorManager manager, Spirit spirit, UserSpirit owned)
    {
        spiritManager = manager;
        spiritSkin = spirit;
        userSpirit = owned;
        classStat = GameManager.instance.spiritStats.GetFromSpiritId(spirit.id);
        RefreshItem();
    }

    public void RefreshItem()
    {
        // An unowned spirit passes an empty skin name to GetAvatar.
        spiritAvatar.sprite = spiritSkin.GetAvatar(userSpirit != null ? userSpirit.GetSelectedSkinName() : string.Empty);
        spiritName.text = spiritSkin.Name;
        background.sprite = GetBackgroundSpirit();
        lockImage.SetActive(userSpirit == null);
    }

    /// Background after the spirit's jinrai affinity category.
    public Sprite GetBackgroundSpirit()
    {
        JinRaiType type = GameManager.instance.JinraiTypes.GetFromId(spiritSkin.jinraiAffinity);
        // An affinity id with no JinRaiType falls back to the attack background, as any other
        // category does.
        if (type == null)
            return backgroundAttack;
        switch (type.category)
        {
            case JinRaiCategory.Defense: return backgroundDefense;
            case JinRaiCategory.Magic: return backgroundMagic;
            default: return backgroundAttack;
        }
    }

    public void OnClick()
    {
        spiritManager.OpenDetails(this);
    }

    /// Opens the unlock popup; onUnlocked is told whether the spirit was paid.
    public void OnUnlockClick(PopUpSell.ExchangeHandler onUnlocked)
    {
        PopUpSpiritPurchase popUp = Instantiate(purchasePopUp);
        popUp.gameObject.SetActive(true);
        popUp.Display(this);
        // Each click instantiates a new popup, so the handler is subscribed on that instance only.
        popUp.OnExchange += onUnlocked;
    }

    /// Gives the player the spirit, with the default equipment.
    public void UnlockSpirit()
    {
        if (userSpirit != null)
            return;
        GameManager gm = GameManager.instance;
        UserEquipment weapon = gm.userWeapons.GetDefault();
        UserEquipment shield = gm.userShields.GetDefault();
        // Takes the skin flagged as default, otherwise the first skin (the always-true Find). Skin
        // is null when the spirit has no skins, so nothing is committed and -1 is passed below.
        SpiritSkin skin = gm.spiritSkins.GetSpiritSkins(spiritSkin.id).Find(s => s.isDefault) ?? gm.spiritSkins.GetSpiritSkins(spiritSkin.id).Find(s => true);
        if (skin != null)
            gm.userSpiritSkins.CommitOne(new UserSpiritSkin { name = skin.name, spiritSkinId = skin.id }, null);
        UserSpirit spirit = new UserSpirit();
        // A missing default weapon, shield or skin is passed as -1.
        spirit.Init(1, spiritSkin.jinraiAffinity, spiritSkin.id, weapon != null ? weapon.id : -1, shield != null ? shield.id : -1, skin != null ? skin.id : -1);
        // All three jinrai slots start empty (-1).
        spirit.jinraiIdSlot1 = spirit.jinraiIdSlot2 = spirit.jinraiIdSlot3 = -1;
        spirit.id = gm.userSpirits.GetUnicId(gm.userSpirits.list);
        spirit.Name = spiritSkin.Name;
        gm.userSpirits.Add(spirit);
        userSpirit = spirit;
        // userSpirit is now set, so the redraw hides lockImage.
        RefreshItem();
    }
}

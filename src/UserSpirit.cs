using System;
using UnityEngine;
[System.Serializable]
public class UserSpirit: BaseC
{
    public int jinRaiAffinity;
    public bool newSpirit = true;
    public int spiritId;
    public int selectedSkin = -1;
    private int weaponId;
    public int jinraiIdSlot1;
    public int jinraiIdSlot2;
    public int jinraiIdSlot3;
    private int shieldId;

    public UserSpirit():base()
    {
        id = -1;
    }

    public int WeaponId
    {
        get
        {
            return weaponId;
        }
        // Every set commits at once through GameManager, even with an unchanged value, and needs
        // GameManager.instance.
        set
        {
            weaponId = value;
            GameManager.instance.userSpirits.CommitOne(this, null, true);
        }
    }

    public int ShieldId
    {
        get
        {
            return shieldId;
        }
        set
        {
            shieldId = value;
           GameManager.instance.userSpirits.CommitOne(this, null, true);
        }
    }

    /// <summary>
    /// Commits with false as the last argument, unlike the weapon and shield setters.
    /// </summary>
    public void SetViewed()
    {
        newSpirit = false;
        GameManager.instance.userSpirits.CommitOne(this, null, false);
    }



    /// <summary>
    ///     Spirit or entity initialisation in a Dictionary
    /// </summary>
    /// <param name="lvl">level</param>
    /// <param name="jinraiAffinity">jinrai</param>
    /// <param name="spiritId">spirit Id</param>
    /// <param name="weaponId">default weapon types are : Rock = 1, Paper = 2, Scissors = 3 (weaponId= -1)</param>
    /// <param name="shieldId">default shield types are : Rock = 4, Paper = 5, Scissors = 6 (shieldId = -1)</param>
    public void Init(int lvl, int jinraiAffinity, int spiritId, int weaponId = -1, int shieldId = -1, int skinId = -1)
    {
        // Writes the backing fields directly, so nothing is committed; jinrai slots are left as
        // they are.
        this.jinRaiAffinity = jinraiAffinity;
        this.spiritId = spiritId;
        this.weaponId = weaponId;
        this.shieldId = shieldId;
        newSpirit = false;
        selectedSkin = skinId;
    }

    /// <summary>
    /// Get a user spirit to insert or update (and convert it in UserSpiritsS type)
    /// </summary>
    /// <returns></returns>
    public UserSpiritsS ConvertForServer()
    {
        // jinRaiAffinity and newSpirit are not sent.
        return new UserSpiritsS()
        {
            id = id,
            userId = GameManager.instance.playerProfil.user.userId,
            spiritId = spiritId,
            spiritSkinId = selectedSkin,
            weaponId = weaponId,
            shieldId = shieldId,
            jinraiIdSlot1 = jinraiIdSlot1,
            jinraiIdSlot2 = jinraiIdSlot2,
            jinraiIdSlot3 = jinraiIdSlot3
        };
    }

    /// <summary>
    /// Sets right arm type of spirit (ie slot) without update (use to userSpirit dictionary initialisation)
    /// </summary>
    /// <param name="id"></param>
    public void SetWeaponId(int id)
    {
        this.weaponId = id;
    }

    /// <summary>
    /// Sets left arm type of spirit (ie slot) without update (use to userSpirit dictionary initialisation)
    /// </summary>
    /// <param name="id"></param>
    public void SetShieldId(int id)
    {
        this.shieldId = id;
    }

    /// <summary>
    /// return name of skin or string empty if there is no select skin
    /// </summary>
    /// <returns></returns>
    public string GetSelectedSkinName()
    {
        string skin = string.Empty;

        if (GameManager.instance != null)
        {
            SpiritSkin spirit = GameManager.instance.spiritSkins.GetFromId(this.selectedSkin);
            if (spirit != null)
            {
                skin = spirit.name;
            }
        }

        return skin;
    }
}

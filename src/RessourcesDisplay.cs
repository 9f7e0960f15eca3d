/*
 * Shows one player currency, chosen by ressourceType, in a Text, reading values from GameManager's
 * player profile. Start writes the value once and starts a coroutine that rewrites it every two
 * seconds while the object is active. Use and Provision play a change on anim and alter the stored
 * amount, so the label catches up at the next refresh. Wazabi is read from EnergyMgr as ready-made
 * text, and Use and Provision never change it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class RessourcesDisplay : MonoBehaviour {

    /// <summary>
    /// Each value maps to one profile field; None shows and changes nothing.
    /// </summary>
    public enum RessourceType
    {
        BattlePoint         = 0,
        Gems                = 1,
        Wazabi              = 2,
        JinraiParchment     = 3,
        SpiritRune          = 4,
        ForgeScrap          = 5,
        None                = 6
    };

    public RessourceType ressourceType = RessourceType.None;
    public Text text;
    public AnimTextValueChange anim;

	// Use this for initialization
	void Start () 
    {
        // Start has no ForgeScrap case; that label is filled by the first pass of EfficientUpdate,
        // which runs synchronously when it is started below.
        PlayerProfil profil = GameManager.instance.playerProfil;

        switch (ressourceType) 
        {
            case RessourceType.BattlePoint:
                text.text = profil.user.battlePoint.ToSpaceString();
                break;
            case RessourceType.Gems:
                text.text = profil.user.gems.ToSpaceString();
                break;
            case RessourceType.Wazabi:
                // Without an EnergyMgr instance the label keeps whatever text it already had.
                if(EnergyMgr.instance != null)
                {
                    text.text = EnergyMgr.instance.GetEnergyTxt();
                }
                break;
            case RessourceType.JinraiParchment:
                text.text = profil.JinraiParchment.ToSpaceString();
                break;
            case RessourceType.SpiritRune:
                text.text = profil.SpiritRune.ToSpaceString();
                break;
            case RessourceType.None:
            break;
            default:
            break;
        }
	
        profil = null;

        StartCoroutine(EfficientUpdate());
	}
	
    /// <summary>
    /// Deactivating the GameObject stops its coroutines, so the refresh loop is started again each
    /// time it is enabled.
    /// </summary>
    void OnEnable()
    {
        StopCoroutine(EfficientUpdate());
        StartCoroutine(EfficientUpdate());
    }

    /// <summary>
    /// Subtracts amount from the field chosen by ressourceType. anim.Remove runs for every type,
    /// including Wazabi and None, where the stored value stays unchanged.
    /// </summary>
    public void Use(int amount)
    {
        PlayerProfil profil = GameManager.instance.playerProfil;
        anim.Remove(amount);

        switch (ressourceType)
        {
            case RessourceType.BattlePoint:
                profil.user.battlePoint -= amount;
                break;
            case RessourceType.Gems:
                profil.user.gems -= amount;
                break;
            case RessourceType.Wazabi:
                break;
            case RessourceType.JinraiParchment:
                profil.JinraiParchment -= amount;
                break;
            case RessourceType.SpiritRune:
                profil.SpiritRune -= amount;
            break;
            case RessourceType.ForgeScrap:
            profil.ForgeScrap -= amount;
            break;
        case RessourceType.None:
            break;
            default:
                break;
        }

        profil = null;
    }

    /// <summary>
    /// Mirrors Use with addition: anim.Add runs first, then the matching profile field grows by
    /// amount.
    /// </summary>
    public void Provision(int amount)
    {
        PlayerProfil profil = GameManager.instance.playerProfil;
        anim.Add(amount);

        switch (ressourceType)
        {
            case RessourceType.BattlePoint:
                profil.user.battlePoint += amount;
                break;
            case RessourceType.Gems:
                profil.user.gems += amount;
                break;
            case RessourceType.Wazabi:
                break;
            case RessourceType.JinraiParchment:
                profil.JinraiParchment += amount;
                break;
            case RessourceType.SpiritRune:
                profil.SpiritRune += amount;
            break;
            case RessourceType.ForgeScrap:
            profil.ForgeScrap += amount;
            break;
        case RessourceType.None:
            break;
            default:
                break;
        }

        profil = null;
    }

    IEnumerator EfficientUpdate()
    {
        // The profile reference is taken once when the loop starts, so later changes to
        // GameManager.instance.playerProfil are not seen by this loop.
        PlayerProfil Profil = GameManager.instance.playerProfil;
        while (true)
        {
            if (this.gameObject.activeInHierarchy)
            {
                switch (ressourceType)
                {
                    case RessourceType.BattlePoint:
                        text.text = Profil.user.battlePoint.ToSpaceString();
                        break;
                    case RessourceType.Gems:
                        text.text = Profil.user.gems.ToSpaceString();
                        break;
                    case RessourceType.Wazabi:
                        if (EnergyMgr.instance != null)
                        {
                            text.text = EnergyMgr.instance.GetEnergyTxt();
                        }
                        break;
                    case RessourceType.JinraiParchment:
                        text.text = Profil.JinraiParchment.ToSpaceString();
                        break;
                    case RessourceType.SpiritRune:
                        text.text = Profil.SpiritRune.ToSpaceString();
                    break;
                    case RessourceType.ForgeScrap:
                    text.text = Profil.ForgeScrap.ToSpaceString();
                    break;
                    case RessourceType.None:
                        break;
                }
            }
            // Because of the two-second wait, the text can lag up to about two seconds behind a
            // Use or Provision.
            yield return new WaitForSeconds(2);
        }
    }

    void OnDestroy()
    {
        StopCoroutine(EfficientUpdate());
    }

}

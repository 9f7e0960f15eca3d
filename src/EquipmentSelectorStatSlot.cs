using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one stat line of an equipment and, when given, its gap to the same stat type in another
/// equipment's list.
/// </summary>
public class EquipmentSelectorStatSlot : MonoBehaviour
{
    /// <summary>
    /// Instance of the equipment selection manager to enable transitions
    /// </summary>
    private EquipmentSelectorManager _equipmentManager;

    /// <summary>
    /// Stat modifier comparison arrow image
    /// </summary>
    public Image arrowImg;

    /// <summary>
    /// Displays the stat has maximized
    /// </summary>
    public Image maxStat;

    /// <summary>
    /// Text displaying the stat
    /// </summary>
    public Text statTxt;

    public Text differenceTxt;

    public GameObject comparisonParent;

    private UserEquipment _statEquipment;

    /// <summary>
    /// Displays the stat
    /// </summary>
    /// <param name="stat">Stat</param>
    /// <param name="compareStat">Stat count for an equipped item</param>
    public void Display(EquipmentSelectorManager equipmentManager, StatModifierStruct stat, UserEquipment equipment, List<StatModifierStruct> compareStat)
    {
        // The manager is kept for its bonus and malus arrow sprites.
        _equipmentManager = equipmentManager;
        _statEquipment = equipment;
        
        statTxt.text = stat.statString;
        // The max marker depends on the equipment's type and rarity, not only the stat value.
        maxStat.gameObject.SetActive(stat.IsStatMax(equipment.type, equipment.rarity));

        // Si on a des infos pour une comparaison
        if (compareStat != null && compareStat.Count > 0)
        {
            // Init a false flag
            bool compared = false;
            // Pour tous les stats
            for (int i = 0; i < compareStat.Count; i++)
            {
                // Si la stat correspond
                if (stat.modifierType == compareStat[i].modifierType)
                {
                    // Récupère la différence
                    int difference = compareStat[i].statValue - stat.statValue;

                    // Si elle est inférieure, on affiche la flèche verte et elle correspond à la différence
                    if (difference < 0)
                    {
                        // Example: this stat 12 against a compared 8 gives difference -4, shown as
                        // a green "4" with the bonus arrow.
                        arrowImg.sprite = _equipmentManager.bonusArrow;
                        differenceTxt.text = Mathf.Abs(difference).ToSpaceString();
                        differenceTxt.color = Color.green;
                        comparisonParent.SetActive(true);
                    }
                    // Sinon si elle est supérieure on affiche la flèche rouge et elle correspond à la différence
                    else if (difference > 0)
                    {
                        // Example: a compared 15 against this stat 12 gives 3, shown as a red "3"
                        // with the malus arrow.
                        arrowImg.sprite = _equipmentManager.malusArrow;
                        differenceTxt.text = Mathf.Abs(difference).ToSpaceString();
                        differenceTxt.color = Color.red;
                        comparisonParent.SetActive(true);
                    }
                    else
                    {
                        // Equal values hide the comparison rather than showing a zero.
                        comparisonParent.SetActive(false);
                    }
                    // On passe à vrai la sentinelle
                    compared = true;
                    // On sort de la boucle
                    break;
                }
            }

            // Si la sentinelle n'a pas été activée, pas de point de comparaison 
            if (!compared)
            {
                // No entry shares this modifierType; only the first matching entry is ever
                // compared.
                comparisonParent.SetActive(false);
            }
        }
        // Sinon pas de point de comparaison
        else
        {
            comparisonParent.SetActive(false);
        }
    }
}

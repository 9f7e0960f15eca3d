// Missing game type, written from its callers: one stat line of an equipment card (like EquipmentStatSlot).
using UnityEngine;
using UnityEngine.UI;

public class StatSlot : MonoBehaviour
{
    public Text stat;
    // Shown when the stat is at the top of its range, noMaxText otherwise.
    public Text max;
    public Text noMaxText;
}

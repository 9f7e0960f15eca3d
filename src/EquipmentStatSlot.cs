using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Display a StatModifierRange in the equipment UI
/// </summary>
public class EquipmentStatSlot : MonoBehaviour
{
    public Text				max;
	public Text				min;
	public Text				stat;
	
	/// <summary>
	/// Use this for initialization.
	/// </summary>
	void Start ()
	{
	}
	
	/// <summary>
	/// Update is called once per frame.
	/// </summary>
	void Update ()
	{
	}

    /// <summary>
    /// Set the statModifierRan for the display
    /// </summary>
    public void Init(StatModifierRange statModifierRange)
    {
        // The stat label comes from the range's own ToString, so its wording is set by
        // StatModifierRange rather than by this slot.
        min.text = statModifierRange.minRange.ToString();
        max.text = statModifierRange.maxRange.ToString();
        stat.text = statModifierRange.ToString();
    }
}

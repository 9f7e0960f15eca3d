using UnityEngine;

/// <summary>
/// Describes either a random min/max range or one specific chest.
/// </summary>
[System.Serializable]
public class ChestRange : BaseC
{
    public int min = 0;        // if randomly generated
    public int max = 0;        // if randomly generated
    public int chestId;		// if unique and specific chest
	public Chest.ChestItemTypes contentType;

	public ChestRange() : base()
	{

	}
}

/*
 * Groups the rarity settings for spirits, perchemin, equipment, forging and unlinking into one
 * object.
 */
using UnityEngine;

public class RarityComponents : BaseSO
{
	#region Contructors.

	public RarityComponent SpiritRarity;
	public RarityComponent PercheminRarity;
	public RarityComponent EquipmentRarity;
	public RarityComponent ForgeRarity;
	public RarityComponent UnlinkRarity;

	#endregion
}

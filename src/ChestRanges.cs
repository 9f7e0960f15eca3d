/*
 * Maps the player's current level to a chest through level ranges. Each range points to a chest
 * id, which is resolved through GameManager.instance.chests. Add and Remove are empty, so the list
 * does not change through the MultiItemSO interface.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChestRanges : MultiItemSO
{
  public List<ChestRange> list = new List<ChestRange>();
  
  public override void Add(BaseC item)
  {
  }

  public override void Remove(BaseC item)
  {
  }

  public Chest GetChestByLevel()
  {
    // Bounds are inclusive, and the first matching range wins whatever its contentType: a range
    // with min 1 and max 10 matches level 10. No match returns null.
    var chestRange = list.Find(c => c.min <= GameManager.instance.playerProfil.user.level.Level && c.max >= GameManager.instance.playerProfil.user.level.Level);

    if (chestRange != null)
    {
      return GameManager.instance.chests.GetFromId(chestRange.chestId);
    }

    return null;
  }

  public Chest GetWeaponChestByLevel()
  {
    int playerLevel = GameManager.instance.playerProfil.user.level.Level;

    // Same rule as GetChestByLevel, but only ranges whose contentType is Weapon count. The shield
    // variant below does the same for Shield.
    var chestRange = list.Find(c => c.min <= playerLevel && c.max >= playerLevel && c.contentType == Chest.ChestItemTypes.Weapon);

    if (chestRange != null)
    {
      return GameManager.instance.chests.GetFromId(chestRange.chestId);
    }

    return null;
  }

  public Chest GetShieldChestByLevel()
  {
    int playerLevel = GameManager.instance.playerProfil.user.level.Level;

    var chestRange = list.Find(c => c.min <= playerLevel && c.max >= playerLevel && c.contentType == Chest.ChestItemTypes.Shield);

    if (chestRange != null)
    {
      return GameManager.instance.chests.GetFromId(chestRange.chestId);
    }

    return null;
  }
}

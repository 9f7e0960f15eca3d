/*
 * Holds list-backed collections of chests, passive bonuses, shop catalogue entries and owned shop
 * items, each deriving from MultiItemSO and filling in its add, remove, restore and byte
 * serialization hooks. ShopItems is the hub: it links catalogue entries to records in its
 * ShopItemsInventory by matching a record's shopItemId to a catalogue id, incrementing counts or
 * creating records. It also keeps a three-slot favourites array in which -1 marks an empty slot,
 * and notifies subscribers when a full array pushes an entry out. RestoreSet takes over another
 * instance's list, while DeserializeSet replaces the list with one rebuilt from bytes through
 * ObjectSerializer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Chests:MultiItemSO
{

    public List<Chest> list=new List<Chest>();

    public Chests():base()
    {}
    #region MultiSO
    protected override void RestoreSet(object so)
    {
        Chests item=(Chests)so;
        // The list is taken by reference, so later edits through either object are seen by both.
        list= item.list;
    }

    public override void Add(BaseC item)
    {
        list.Add((Chest)item);
    }
    public Chest GetFromId(int id)
    {
        // Returns null when no chest has this id.
        return list.Find(sI => sI.id == id);
    }

    public override void Remove(BaseC item)
    {
        list.Remove((Chest)item);
    }

    private int[] GetIds()
    {
        int[] ids=new int[list.Count];
        for(int i=0;i<list.Count;i++)
        { ids[i]=list[i].id; }
        return ids;
    }
    public override void DeserializeSet(byte[] data)
    {
        // The cast assumes the bytes hold a serialized List<Chest>; any other payload makes the
        // cast throw.
        list=(List<Chest>)ObjectSerializer.ByteArrayToObject(data);
    }
    #endregion
}
public class PassivesBonus:MultiItemSO
{

    public List<PassiveBonus> list=new List<PassiveBonus>();

    public PassivesBonus():base()
    {}
    #region MultiSO
    protected override void RestoreSet(object so)
    {
        PassivesBonus item=(PassivesBonus)so;
        list= item.list;
    }

    public override void Add(BaseC item)
    {
        list.Add((PassiveBonus)item);
    }

    public override void Remove(BaseC item)
    {
        list.Remove((PassiveBonus)item);
    }

    private int[] GetIds()
    {
        int[] ids=new int[list.Count];
        for(int i=0;i<list.Count;i++)
        { ids[i]=list[i].id; }
        return ids;
    }
    public PassiveBonus GetRandomPassive()
    {
        return (list as List<PassiveBonus>).GetRandomItem();
    }
    public override byte[] SerializeSet()
    {
        return ObjectSerializer.ObjectToByteArray(list);
    }
    public override void DeserializeSet(byte[] data)
    {
        list=(List<PassiveBonus>)ObjectSerializer.ByteArrayToObject(data);
    }
    #endregion
    public PassiveBonus GetFromId(int id)
    {
        // Delegates the lookup to the generic base helper, passing this set's own list.
        return base.GetFromId<PassiveBonus>(list, id);
    }
}

public class ShopItems:MultiItemSO
{

    public ShopItemsInventory inventory;
    public Equipments WeaponsSO;
    public Equipments ShieldsSO;
    public PassivesBonus PassivesBonusSO;
    public List<ShopItem> list=new List<ShopItem>();

    public int[] itemFavs=new int[3]{-1,-1,-1};
    public static int spiritInventorySize;
    public static int weaponInventorySize;
    public static int shieldInventorySize;

    private Action UnFavEvent;
    public ShopItems():base()
    {}
    #region MultiSO
    protected override void RestoreSet(object so)
    {
        ShopItems item=(ShopItems)so;
        list= item.list;
    }

    public override void Add(BaseC item)
    {
        // New ids continue from the highest existing id rather than from the count, so removals
        // leave no clash: ids 0, 2 and 5 give 6, and an empty list gives 0.
        item.id=list.Count==0?0:list.Max(s=>s.id)+1;
        list.Add((ShopItem)item);
    }
    public void AddToInventory(int id)
    {
        var item=GetFromId(id);
        // An unknown id yields null, which the overload below ignores.
        AddToInventory(item);
    }
    public void AddToInventory(ShopItem item)
    {
        // Only entries belonging to this catalogue can be added to the inventory.
        if(item!=null&&list.Contains(item))
        {
            var invitem=inventory.list.Find(i=>i.shopItemId==item.id);
            if(invitem!=null)
            {
                // An owned entry gains one unit; a new record starts at the catalogue entry's own
                // count instead.
                invitem.itemCount++;
            }
            else
            {
                inventory.AddShopItem(item);
            }
        }
    }
    public void RemoveFromInventory(ShopItem item)
    {
        if(item!=null&&list.Contains(item))
        {
            var invitem=inventory.list.Find(i=>i.shopItemId==item.id);
            if(invitem!=null)
            {
                invitem.itemCount--;
                // The record is dropped once its count reaches zero or below, so an item with
                // count 1 disappears on one removal.
                if(invitem.itemCount<=0)
                {
                    inventory.Remove(invitem);
                }
            }
        }
    }

    public ShopItem GetFromId(int id)
    {
        return list.Find(sI => sI.id == id);
    }
    public ShopItem[] GetFromType(ShopItem.ShopItemType type)
    {
        return list.FindAll(sI => sI.itemType == type).ToArray();
    }
    public ShopItem GetFirstFromType(ShopItem.ShopItemType type)
    {
        return list.FirstOrDefault(i => i.itemType == type);
    }
    public int GetShopItemCount(ShopItem item)
    {
        var invitem=inventory.list.Find(i=>i.shopItemId==item.id);
        // Items not in the inventory report a count of 0 rather than failing.
        return invitem==null?0:invitem.itemCount;
    }
    public ShopItem GetItemFromId(ShopItem.ShopItemType type,int id)
    {
        // Matches on itemId and type, not on the catalogue id used by GetFromId.
        return list.Find(sI => sI.itemId == id&&sI.itemType==type);
    }

    public Sprite WinRandomShopItem(int playerLevel)
    {
        return null;
    }
    
    public Equipment[] ShopItemsToEquipments(ShopItem[] items)
    {
        
        return null;
    }
    public Equipment ShopItemToEquipment(ShopItem item)
    {
        return null;
    }

    public override void Remove(BaseC item)
    {
        list.Remove((ShopItem)item);
    }

    private int[] GetIds()
    {
        int[] ids=new int[list.Count];
        for(int i=0;i<list.Count;i++)
        { ids[i]=list[i].id; }
        return ids;
    }
    /// <summary>
    /// Passing false with the same delegate detaches a handler added earlier.
    /// </summary>
    public void Subscribe(bool enable,Action checkfavMethod)
    {
        if(enable)
        {
            UnFavEvent+=checkfavMethod;
        }
        else
        {
            UnFavEvent-=checkfavMethod;
        }
    }
    public bool CheckIsFavorite(ShopItem item)
    {
        var res=GetFavIndex(item)!=-1;
        return res;
    }
    public int GetFavIndex(ShopItem item)
    {
        int index=-1;
        // The loop does not stop at a match, so if an id sits in several slots the last index is
        // returned; -1 means not a favourite.
        for(int i=0;i<itemFavs.Length;i++)
        {
            if(item.id == itemFavs[i])
            {
                index=i;
            }
        }      
        return index;
    }
    public int AddToFavorite(ShopItem item)
    {
        int index=-1;
        bool succed=false;
        // Fills the first empty slot only; the succed flag stops later empty slots being filled
        // too.
        for(int i=0;i<itemFavs.Length;i++)
        {
            if(itemFavs[i] == -1&&!succed)
            {
                itemFavs[i]=item.id;
                index=i;
                succed=true;
            }
        }
        // With all slots full, the newest favourite goes to the front and the last one is dropped:
        // [4,7,9] plus 2 becomes [2,4,7], returning 0 and raising UnFavEvent.
        if(!succed)
        {index=0;
            var favs=itemFavs.ToList();
            favs.RemoveAt(favs.Count-1);
            favs.Insert(0,item.id);
            itemFavs=favs.ToArray();
            if(UnFavEvent!=null)
            {
                UnFavEvent();
            }
        }
        
        return index;
    }
    public int RemoveToFavorite(ShopItem item)
    {
        // The item must currently be a favourite, since an index of -1 is outside the array's
        // range.
        int index=GetFavIndex(item);
        itemFavs[index]=-1;
        return index;
    }

    public List<ShopItem> GetItemList(ShopItem.ShopItemType type)
    {
        return list.FindAll(i => i.itemType == type);
    }
    public List<ShopItem> GetInventoryItemList(ShopItem.ShopItemType type)
    {
        var items= list.FindAll(i => i.itemType == type);
        var newitemList=new List<ShopItem>();
        for(int i=0;i<items.Count;i++)
        {
            // Keeps catalogue order and only the entries with an inventory record, whatever their
            // count.
            if(inventory.list.Exists(s=>s.shopItemId==items[i].id))
            {
                newitemList.Add(items[i]);
            }
        }
        return newitemList;
    }

    public override byte[] SerializeSet()
    {
        return ObjectSerializer.ObjectToByteArray(list);
    }
    public override void DeserializeSet(byte[] data)
    {
        list=(List<ShopItem>)ObjectSerializer.ByteArrayToObject(data);
    }
    #endregion
}
public class ShopItemsInventory:MultiItemSO
{
    public List<ShopItemInventory> list=new List<ShopItemInventory>();

    public ShopItemsInventory():base()
    {}
    public override byte[] SerializeSet()
    {
        return ObjectSerializer.ObjectToByteArray(list);
    }
    public override void DeserializeSet(byte[] data)
    {
        list=(List<ShopItemInventory>)ObjectSerializer.ByteArrayToObject(data);
    }
    #region MultiSO
    protected override void RestoreSet(object so)
    {
        ShopItemsInventory item=(ShopItemsInventory)so;
        list= item.list;
    }

    public override void Add(BaseC item)
    {
        list.Add((ShopItemInventory)item);
    }
    public void AddShopItem(ShopItem item)
    {
        var invitem= new ShopItemInventory();
        // The new record's id is the list size before the add, so three records give id 3.
        invitem.id=list.Count;
        invitem.shopItemId=item.id;
        // The starting count is copied from the catalogue entry, which sets how many units one
        // purchase grants.
        invitem.itemCount=item.count;
        invitem.itemId=item.itemId;
        invitem.type=item.itemType;
        invitem.Name=item.Name;
        Add(invitem);
    }

    public override void Remove(BaseC item)
    {
        list.Remove((ShopItemInventory)item);
    }

    public ShopItemInventory GetFromItemId(int id)
    {
        // Searches by itemId, not shopItemId, and returns the first match or null.
        return list.Find(i => i.itemId == id);
    }
   
    #endregion
}

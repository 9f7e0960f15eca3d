// Missing game type, written from its callers: the base of the data sets that hold a `list` of items.
using System.Collections;
using System.Collections.Generic;

public abstract class MultiItemSO : BaseSO
{
    /// Adds an item to the set's `list`; sets backed by the server override it to send the item too.
    public virtual void Add(BaseC item)
    {
        Items.Add(item);
    }

    public virtual void Remove(BaseC item)
    {
        Items.Remove(item);
    }

    public virtual T GetFromId<T>(List<T> list, int id) where T : BaseC
    {
        return list.Find(item => item != null && item.id == id);
    }

    /// The first item flagged `isDefault` (equipments given to every player), null if there is none.
    public T GetDefault<T>(List<T> list) where T : BaseC
    {
        return list.Find(item => item != null && item.isDefault);
    }

    /// An id no item of the list uses yet.
    public int GetUnicId<T>(List<T> list) where T : BaseC
    {
        int max = 0;
        foreach (T item in list)
        {
            if (item != null && item.id > max)
                max = item.id;
        }
        return max + 1;
    }

    private IList Items
    {
        get { return (IList)GetType().GetField("list").GetValue(this); }
    }
}

// Missing game type, written from its callers: the player avatars set (GameManager.avatars).
using System;
using System.Collections.Generic;
using UnityEngine;

public class Avatars : MultiItemSO
{
    [Serializable]
    public class Avatar : BaseC
    {
        // Can be won (gambling machine, rewards) and then chosen by the player.
        public bool winnable = true;

        public Sprite Icon
        {
            get { return GetObject<Sprite>("icon"); }
        }
    }

    public List<Avatar> list = new List<Avatar>();

    protected override void RestoreSet(object so)
    {
        list = ((Avatars)so).list;
    }

    public override void Add(BaseC item)
    {
        list.Add((Avatar)item);
    }

    public override void Remove(BaseC item)
    {
        list.Remove((Avatar)item);
    }

    /// The avatar picture, null if there is no such avatar.
    public Sprite GetFromId(int id)
    {
        Avatar avatar = GetFromId(list, id);
        return avatar != null ? avatar.Icon : null;
    }

    public Avatar GetRandomAvatar(bool winnableOnly)
    {
        List<Avatar> avatars = winnableOnly ? list.FindAll(a => a.winnable) : list;
        if (avatars.Count == 0)
            avatars = list;
        return avatars.Count > 0 ? avatars[UnityEngine.Random.Range(0, avatars.Count)] : null;
    }
}

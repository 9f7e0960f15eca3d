// Missing game type, written from its callers: the root of every data-set item (spirits, equipments, chests...).
using System;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public abstract class BaseC
{
    public int id;
    public string name = string.Empty;
    // The item every player has from the start (the default equipments); see MultiItemSO.GetDefault.
    public bool isDefault;

    // Resources path of the item's art (see GetPathObject).
    [SerializeField]
    protected string path = string.Empty;

    [JsonIgnore]
    public string Name
    {
        get { return name; }
        set { name = value; }
    }

    /// An asset stored under the item's own folder: Resources/<Type>/<Name>/<objectName>.
    public T GetObject<T>(string objectName) where T : UnityEngine.Object
    {
        return Resources.Load<T>(GetType().Name + "/" + Name + "/" + objectName);
    }

    /// An asset at the given Resources path, by default the item's path.
    public T GetPathObject<T>(string path = null) where T : UnityEngine.Object
    {
        return Resources.Load<T>(string.IsNullOrEmpty(path) ? this.path : path);
    }

    public virtual BaseC Clone()
    {
        return (BaseC)MemberwiseClone();
    }
}

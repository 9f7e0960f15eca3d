// Missing game type, written from its callers: the base of every data set (a ScriptableObject asset, or user data kept by the server).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public abstract class BaseSO : ScriptableObject
{
    public event Action OnEventSo;

    public void RaiseEvent()
    {
        if (OnEventSo != null)
            OnEventSo();
    }

    /// Refreshes the set. Design data lives in the asset itself, so the base answers at once; server-backed sets override it.
    public virtual void UpdateSO(object[] param, Action<object, Exception, object> callback, object userState = null, bool displayLoader = true)
    {
        if (callback != null)
            callback(this, null, userState);
    }

    /// Refreshes the set, nobody waiting for the answer.
    public void UpdateSO()
    {
        UpdateSO(null, null, null, true);
    }

    public void UpdateSO(object[] param, Action<object, Exception, object> callback)
    {
        UpdateSO(param, callback, null, true);
    }

    /// Sends the set to the server. Design data has nothing to send; server-backed sets override it.
    public virtual void Commit(object[] param, Action<object, Exception, object> callback = null, object userState = null, bool displayLoader = true)
    {
        if (callback != null)
            callback(this, null, userState);
    }

    /// Takes the content of another instance of the same set.
    protected virtual void RestoreSet(object so)
    {
        CopyFields(so);
    }

    /// The set's serialized fields (engine references excepted) as bytes, for SaveManager.
    public virtual byte[] SerializeSet()
    {
        var values = new Dictionary<string, object>();
        foreach (FieldInfo field in SetFields(GetType(), false))
            values[field.Name] = field.GetValue(this);
        return ObjectSerializer.ObjectToByteArray(values);
    }

    public virtual void DeserializeSet(byte[] data)
    {
        var values = (Dictionary<string, object>)ObjectSerializer.ByteArrayToObject(data);
        foreach (FieldInfo field in SetFields(GetType(), false))
        {
            object value;
            if (values.TryGetValue(field.Name, out value))
                field.SetValue(this, value);
        }
    }

    /// Saves the set in the local save file (SaveManager).
    public void Save(bool load = true, Action<SaveManager.SaveStatus, string, object> callback = null, object userState = null)
    {
        SaveManager.Instance.Save(this, load, callback, userState);
    }

    /// Reads the set back from the local save file (SaveManager).
    public void Restore(bool load = true, Action<SaveManager.SaveStatus, string, object> callback = null, object userState = null)
    {
        SaveManager.Instance.Restore(this, load, callback, userState);
    }

    /// A copy of the set: same field values, a new asset.
    public BaseSO Clone()
    {
        var copy = (BaseSO)CreateInstance(GetType());
        copy.name = name;
        copy.CopyFields(this);
        return copy;
    }

    private void CopyFields(object so)
    {
        foreach (FieldInfo field in SetFields(GetType(), true))
            field.SetValue(this, field.GetValue(so));
    }

    /// Instance fields declared by the set's classes below BaseSO; all of them, or only the saved ones
    /// (public or [SerializeField], not engine objects nor events).
    private static IEnumerable<FieldInfo> SetFields(Type type, bool all)
    {
        for (Type t = type; t != null && t != typeof(BaseSO); t = t.BaseType)
        {
            foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (all)
                {
                    yield return field;
                    continue;
                }
                bool saved = (field.IsPublic || field.IsDefined(typeof(SerializeField), true)) && !field.IsNotSerialized;
                if (saved && !typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType) && !typeof(Delegate).IsAssignableFrom(field.FieldType))
                    yield return field;
            }
        }
    }
}

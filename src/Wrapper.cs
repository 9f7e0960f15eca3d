using UnityEngine;
using System;
using System.Runtime.Serialization;
using System.Reflection;

/// <summary>
/// Wrapper.
/// </summary>
[Serializable]
public class Wrapper : ISerializable
{
	public Wrapper()
	{
	}

    /// <summary>
    /// The scriptable.
    /// </summary>
    public ScriptableObject scriptable;
 
    // special constructor (used for deserialization)
	public Wrapper(SerializationInfo info, StreamingContext context)
    {
        // Written as an assembly-qualified name so Type.GetType can resolve it. An unknown type
        // leaves scriptable null.
        var scriptableType = Type.GetType((String)info.GetValue("ScriptableType", typeof(String)));
        if (scriptableType == null)
            return;
 
        scriptable = ScriptableObject.CreateInstance(scriptableType);
		if ( scriptable == null )
            return;
 
        // get all public and non-public fields
        FieldInfo[] fields = scriptable.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
        // Fields are matched by name only; an entry missing from the data leaves the field at its
        // default.
        foreach (FieldInfo field in fields)
        {
            try
            {
                field.SetValue(scriptable, info.GetValue(field.Name, field.FieldType));
            }
            catch (SerializationException)
            {
                // entry missing from older saved data; keep the field's default
            }
        }
    }
 
    /// <summary>
    /// Gets the object data.
    /// </summary>
    /// <param name="info">Info.</param>
    /// <param name="context">Context.</param>
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        // scriptable must be set. Every instance field its type reports is written under its own
        // name, and the constructor reads back the same set, so both sides must see the same
        // fields.
        info.AddValue("ScriptableType", scriptable.GetType().AssemblyQualifiedName, typeof(String));
 
        // get all public and non-public fields
        FieldInfo[] fields = scriptable.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
        foreach (FieldInfo field in fields)
        {
            info.AddValue(field.Name, field.GetValue(scriptable), field.FieldType);
        }
    }
}

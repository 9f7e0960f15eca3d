// Missing game type, written from its callers: binary (de)serialization of the data sets and of the local save file.
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public static class ObjectSerializer
{
    // The save file is lightly scrambled so that it is not edited by hand.
    private static readonly byte[] CypherKey = System.Text.Encoding.UTF8.GetBytes("local-save");

    public static byte[] ObjectToByteArray(object obj)
    {
        if (obj == null)
            return null;
        using (var stream = new MemoryStream())
        {
            new BinaryFormatter().Serialize(stream, obj);
            return stream.ToArray();
        }
    }

    public static object ByteArrayToObject(byte[] data)
    {
        if (data == null)
            return null;
        using (var stream = new MemoryStream(data))
        {
            return new BinaryFormatter { Binder = new GameTypesBinder() }.Deserialize(stream);
        }
    }

    /// Writes the bytes to the file, scrambled.
    public static void SerializeItem(string path, byte[] data)
    {
        File.WriteAllBytes(path, SerializeItem(data));
    }

    /// The scrambled form of the bytes (what the file and the cloud save hold).
    public static byte[] SerializeItem(byte[] data)
    {
        return Cypher(data);
    }

    /// Reads a file written by SerializeItem: the bytes as stored when `cyphered`, else unscrambled.
    public static byte[] DeserializeItem(string path, bool cyphered)
    {
        byte[] data = File.ReadAllBytes(path);
        return cyphered ? data : Cypher(data);
    }

    /// Unscrambles bytes coming from the cloud save.
    public static byte[] DeserializeCypherItem(byte[] data)
    {
        return Cypher(data);
    }

    /// Writes a whole ScriptableObject (through Wrapper) with the given formatter.
    public static void SerializeItem(string path, IFormatter formatter, ScriptableObject scriptable)
    {
        using (FileStream stream = File.Create(path))
        {
            formatter.Serialize(stream, new Wrapper { scriptable = scriptable });
        }
    }

    public static Wrapper DeserializeItem(string path, IFormatter formatter)
    {
        formatter.Binder = new GameTypesBinder();
        using (FileStream stream = File.OpenRead(path))
        {
            return (Wrapper)formatter.Deserialize(stream);
        }
    }

    /// Turns back into objects only the types the game writes: its own and the engine's, primitives, strings, dates, enums, and
    /// arrays and generic collections of them. Any other type named in the bytes is refused.
    private class GameTypesBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type == null || !Allowed(type))
                throw new SerializationException("Type not allowed here: " + typeName);
            return type;
        }

        private static bool Allowed(Type type)
        {
            if (type.HasElementType)
                return Allowed(type.GetElementType());
            if (type.IsGenericType && !type.GetGenericArguments().All(Allowed))
                return false;
            if (type.Assembly == typeof(object).Assembly)
                return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)
                    || type == typeof(TimeSpan) || type.Namespace == "System.Collections.Generic" || Nullable.GetUnderlyingType(type) != null;
            return type.Assembly == typeof(ObjectSerializer).Assembly || type.Assembly == typeof(ScriptableObject).Assembly;
        }
    }

    private static byte[] Cypher(byte[] data)
    {
        var result = new byte[data.Length];
        for (int i = 0; i < data.Length; i++)
            result[i] = (byte)(data[i] ^ CypherKey[i % CypherKey.Length]);
        return result;
    }
}

// Missing game type, written from its callers: binary (de)serialization of the data sets and of the local save file.
using System.IO;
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
            return new BinaryFormatter().Deserialize(stream);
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
        using (FileStream stream = File.OpenRead(path))
        {
            return (Wrapper)formatter.Deserialize(stream);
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

// Stand-in for UnityEngine.ScriptableObject (Unity is not on this machine): data assets, loaded here from data/*.json.
using System;
using UnityEngine.Host;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type) { return Engine.CreateScriptableObject(type, null); }
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
    }
}

// Stand-in for UnityEngine.Resources (Unity is not on this machine): no asset files exist, so art comes back as blank placeholders.
using System;
using UnityEngine.Host;

namespace UnityEngine
{
    public static class Resources
    {
        /// A ScriptableObject type gets its data/ asset (by the path's last part, else by type); a GameObject a blank prefab;
        /// art a placeholder named after the path.
        public static Object Load(string path, Type type)
        {
            if (string.IsNullOrEmpty(path)) return null;   // an empty path names no asset
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return Engine.LoadAsset(type, name);
            if (type == typeof(Object)) type = typeof(Texture2D);
            if (type == typeof(GameObject)) return Engine.PrefabAsset(path);
            if (type.IsAbstract || typeof(Component).IsAssignableFrom(type)) return null;
            return Engine.Placeholder(type, name);
        }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static T[] LoadAll<T>(string path) where T : Object { return new[] { Load<T>(path) }; }
        public static void UnloadAsset(Object assetToUnload) { }
        public static void UnloadUnusedAssets() { }
    }
}

// Stand-in for the Unity engine's Resources: text files under Resources/ (beside the program) load as
// TextAsset; a prefab path gives the object that the host's builder made for it; a Sprite, Texture or
// AudioClip with no file is a blank placeholder named after its path (there is no art).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        private static Object Load(string path, Type type) {
            if (type == typeof(Object) || type == typeof(GameObject)) {
                GameObject prefab = Engine.LoadPrefab(path);
                if (prefab != null) return prefab;
            }
            if (type == typeof(Object) || type == typeof(TextAsset)) {
                foreach (string ext in new[] { ".txt", ".json", ".bytes", ".csv" }) {
                    string file = Path.Combine(Root, path + ext);
                    if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
                }
                return null;
            }
            if (type == typeof(Sprite) || type == typeof(Texture) || type == typeof(Texture2D) || type == typeof(AudioClip)) {
                Object blank = (Object)Activator.CreateInstance(type);
                blank.name = path;
                return blank;
            }
            return null;
        }

        public static void UnloadAsset(Object assetToUnload) { }

        public static void UnloadUnusedAssets() { }
    }
}

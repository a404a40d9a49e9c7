// Part of the stand-in for Unity 4's UnityEngine: Resources (assets from the project's resources folder) and TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static Object Load(string path) => Load(path, typeof(Object));

        // A prefab only where the host registered one; a file named like the path (any extension) is an image
        // or a text asset; missing art (a texture, or anything under Textures/) is a blank placeholder
        // named after its path; otherwise null, as in Unity. The same asset comes back on each load.
        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance;
            if (prefabs.TryGetValue(path, out Object prefab)) return type.IsInstanceOfType(prefab) ? prefab : null;
            string key = type.FullName + ":" + path;
            if (cache.TryGetValue(key, out Object hit) && hit) return hit;
            Object asset = Find(path, type);
            if (asset != null) cache[key] = asset;
            return asset;
        }

        static Object Find(string path, Type type)
        {
            bool art = typeof(Texture).IsAssignableFrom(type) || type == typeof(Object) && path.StartsWith("Textures/", StringComparison.OrdinalIgnoreCase);
            string file = FileFor(path), name = Path.GetFileName(path);
            if (file != null)
            {
                byte[] bytes = File.ReadAllBytes(file);
                var tex = new Texture2D(2, 2) { name = name };
                if (type.IsAssignableFrom(typeof(Texture2D)) && tex.LoadImage(bytes)) return tex;
                if (type.IsAssignableFrom(typeof(TextAsset))) return new TextAsset(bytes) { name = name };
            }
            return art ? new Texture2D(2, 2) { name = path } : null;
        }

        static string FileFor(string path)
        {
            string dir = Path.Combine(Host.ResourcesPath, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            string name = Path.GetFileName(path);
            return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
                .FirstOrDefault(f => !f.EndsWith(".meta") && string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase));
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;

        internal TextAsset(byte[] bytes) { data = bytes; }
        internal TextAsset(string text) { data = Encoding.UTF8.GetBytes(text); }

        public string text => Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
        public byte[] bytes => data;
    }
}

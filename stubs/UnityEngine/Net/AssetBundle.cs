// Part of the stand-in for Unity 4's UnityEngine: Caching and AssetBundle (a bundle here is a zip of asset files).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public static class Caching
    {
        public static bool ready => true;
        internal static string Folder => Path.Combine(Application.persistentDataPath, "Caching");
    }

    public sealed class AssetBundle : Object
    {
        readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        readonly List<Object> loaded = new List<Object>();

        AssetBundle() { }

        internal static AssetBundle FromBytes(byte[] data)
        {
            try
            {
                var b = new AssetBundle();
                using var zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read);
                foreach (ZipArchiveEntry e in zip.Entries)
                {
                    if (e.Name.Length == 0) continue;
                    using var s = new MemoryStream();
                    using (Stream es = e.Open()) es.CopyTo(s);
                    b.entries[e.FullName] = s.ToArray();
                }
                return b;
            }
            catch (InvalidDataException) { return null; }
        }

        public Object Load(string name) => Load(name, typeof(Object));

        // The asset whose path, path without extension or file name without extension is the name: an image is a
        // Texture2D, anything else a TextAsset; null when there is none of the asked type.
        public Object Load(string name, Type type)
        {
            // Each call builds a new asset object, even for a name loaded before, unlike Unity,
            // which gives back the same asset again while the bundle stays loaded.
            foreach (var e in entries)
            {
                string noExt = Path.ChangeExtension(e.Key, null);
                if (!name.Equals(e.Key, StringComparison.OrdinalIgnoreCase) && !name.Equals(noExt, StringComparison.OrdinalIgnoreCase)
                    && !name.Equals(Path.GetFileName(noExt), StringComparison.OrdinalIgnoreCase)) continue;
                string ext = Path.GetExtension(e.Key).ToLowerInvariant();
                Object asset;
                if (ext == ".png" || ext == ".jpg" || ext == ".jpeg")
                {
                    var t = new Texture2D(2, 2);
                    t.LoadImage(e.Value);
                    asset = t;
                }
                else asset = new TextAsset(Encoding.UTF8.GetString(e.Value));
                if (!type.IsInstanceOfType(asset)) continue;
                asset.name = Path.GetFileName(noExt);
                loaded.Add(asset);
                return asset;
            }
            return null;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (Object o in loaded) DestroyNow(o);
            loaded.Clear();
            entries.Clear();
            DestroyNow(this);
        }
    }
}

// Part of the stand-in for Unity 4's UnityEngine: WWW, real HTTP through HttpClient in the background, files from disk.
using System;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();

        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool done;
        byte[] data;
        string err;
        AssetBundle bundle;

        public WWW(string url) : this(url, (WWWForm)null) { }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                Host.Track(Task.Run(() => Fetch(form, null)));
            else
                ReadFile(url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? url.Substring(7) : url);
        }

        WWW(string url, string cacheFile)
        {
            this.url = url;
            if (File.Exists(cacheFile)) ReadFile(cacheFile);
            else if (url.Contains("://") && !url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                Host.Track(Task.Run(() => Fetch(null, cacheFile)));
            else
            {
                ReadFile(url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? url.Substring(7) : url);
                if (err == null) Save(cacheFile, data);
            }
        }

        public string url { get; }
        public bool isDone => done;
        public string error => done ? err : null;
        public byte[] bytes => done && data != null ? data : new byte[0];
        public string text
        {
            get
            {
                byte[] b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }

        // A new texture on each call, as in Unity; data that is no image leaves the 2x2 placeholder.
        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                t.LoadImage(bytes);
                return t;
            }
        }
        /// <summary>
        /// Returns the same readable texture as texture; in Unity this property gives a texture
        /// that scripts cannot read pixels from.
        /// </summary>
        public Texture2D textureNonReadable => texture;

        public AssetBundle assetBundle
        {
            get
            {
                if (bundle == null && done && err == null)
                {
                    bundle = AssetBundle.FromBytes(data);
                    if (bundle == null) Debug.LogError("The AssetBundle '" + url + "' can't be loaded: the data is not an asset bundle.");
                }
                return bundle;
            }
        }

        public void Dispose() => cancel.Cancel();

        // Keeps each download by URL and version under persistentDataPath/Caching and reads it from there when present.
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            string key = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(url)));
            return new WWW(url, Path.Combine(Caching.Folder, key + "_" + version));
        }

        void ReadFile(string path)
        {
            try { data = File.ReadAllBytes(path); }
            catch (Exception) { err = "Couldn't open file " + path; }
            done = true;
        }

        async Task Fetch(WWWForm form, string cacheFile)
        {
            try
            {
                using HttpResponseMessage res = form == null
                    ? await client.GetAsync(url, cancel.Token)
                    : await client.PostAsync(url, new FormUrlEncodedContent(form.fields), cancel.Token);
                data = await res.Content.ReadAsByteArrayAsync(cancel.Token);
                if (!res.IsSuccessStatusCode) err = (int)res.StatusCode + " " + res.ReasonPhrase;
                else if (cacheFile != null) Save(cacheFile, data);
            }
            catch (Exception e) { err = e is OperationCanceledException ? "Aborted" : e.Message; }
            done = true;
        }

        static void Save(string file, byte[] content)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, content);
        }
    }
}

// Part of the stand-in for Unity 4's UnityEngine: Texture, Texture2D (size read from PNG/JPEG headers), RenderTexture, Font, Sprite.
namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        // Nothing draws, so only the image's size is taken; false (texture unchanged) when the data is no PNG or JPEG.
        public bool LoadImage(byte[] data)
        {
            if (!ImageSize(data, out int w, out int h)) return false;
            width = w;
            height = h;
            return true;
        }

        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 24) return false;
            if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
                h = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
                return true;
            }
            if (d[0] != 0xFF || d[1] != 0xD8) return false;
            for (int i = 2; i + 8 < d.Length;)
            {
                if (d[i] != 0xFF) return false;
                int marker = d[i + 1];
                if (marker == 0xFF) { i++; continue; }
                // Start-of-frame segments carry the size; C4, C8 and CC are other tables.
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    h = d[i + 5] << 8 | d[i + 6];
                    w = d[i + 7] << 8 | d[i + 8];
                    return true;
                }
                i += 2 + (d[i + 2] << 8 | d[i + 3]);
            }
            return false;
        }
    }

    public sealed class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
    }

    public sealed class Font : Object { }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsToUnits) =>
            new Sprite { texture = texture, rect = rect, name = texture ? texture.name : "" };
    }
}

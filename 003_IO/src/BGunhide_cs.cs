/*
 * Picks a world background texture from Vars.world and Vars.level, or from overrideName, and puts
 * it on this object's renderer material. Start runs the whole pipeline once: it chooses a name,
 * adjusts it with FixTextureName, and then ChangeTexture picks the load path from the extension.
 * Names ending in .jpg are streamed with WWW in a coroutine, and all other names go through
 * Resources.Load. After that, Update only switches renderer visibility on and off for non-negative
 * worlds.
 */
using System.Collections;
using UnityEngine;

public class BGunhide_cs : MonoBehaviour
{
    /// <summary>
    /// When null or empty, Start falls back to the world/level table in GetDefaultBackgroundName.
    /// </summary>
    public string overrideName;

    private string AssetName;
    private string bgname;
    /// <summary>
    /// Filled only by the JPEG coroutine; it stays unassigned on the Resources.Load path.
    /// </summary>
    public Texture2D bgTexture;

    void Start()
    {
        string bgName = this.overrideName;
        if (bgName == null || bgName == string.Empty)
        {
            bgName = GetDefaultBackgroundName();
        }
        bgName = FixTextureName(bgName);
        // Only names that FixTextureName suffixed, or an override that already carries a .jpg or
        // .jpeg extension, take the streaming path.
        bool useJpeg = bgName.Contains(".jpg") || bgName.Contains(".jpeg");
        ChangeTexture(bgName, useJpeg);

        // Negative worlds force the renderer on here, and Update leaves them alone from then on.
        if (Vars.world < 0)
        {
            renderer.enabled = true;
        }
    }

    void Update()
    {
        if (Vars.world < 0)
        {
            return;
        }
        // Hidden only while boosting without a crash, so a crash shows the background again.
        renderer.enabled = (Vars.boost && !Vars.crash) ? false : true;
    }

    /// <summary>
    /// Each world value matches at most one block. Within a world, levels 1, 3 and 5 take one
    /// texture and every other level takes the other; for example, world 2 level 3 gives Beach and
    /// level 2 gives Beach2. Worlds 5 and 6 use foreground images, while -5 and -6 use the plain or
    /// background versions. A world not listed returns the empty string.
    /// </summary>
    private static string GetDefaultBackgroundName()
    {
        string bgName = string.Empty;
        if (Vars.world == 1001 || Vars.world == 0)
        {
            bgName = "Canyon3";
        }
        if (Vars.world == 1002)
        {
            bgName = "Beach3";
        }
        if (Vars.world == 1003)
        {
            bgName = "LostWorld3";
        }
        if (Vars.world == 1004)
        {
            bgName = "Farm3";
        }
        if (Vars.world == 1 || Vars.world == -1)
        {
            if (Vars.level == 1 || Vars.level == 3 || Vars.level == 5)
            {
                bgName = "Canyon2";
            }
            else
            {
                bgName = "Canyon";
            }
        }
        if (Vars.world == 2 || Vars.world == -2)
        {
            if (Vars.level == 1 || Vars.level == 3 || Vars.level == 5)
            {
                bgName = "Beach";
            }
            else
            {
                bgName = "Beach2";
            }
        }
        if (Vars.world == 3 || Vars.world == -3)
        {
            if (Vars.level == 1 || Vars.level == 3 || Vars.level == 5)
            {
                bgName = "LostWorld1";
            }
            else
            {
                bgName = "LostWorld2";
            }
        }
        if (Vars.world == 4 || Vars.world == -4)
        {
            if (Vars.level == 1 || Vars.level == 3 || Vars.level == 5)
            {
                bgName = "Farm1";
            }
            else
            {
                bgName = "Farm2";
            }
        }
        if (Vars.world == 5)
        {
            if (Vars.level == 1 || Vars.level == 3 || Vars.level == 5)
            {
                bgName = "volcano3_foreground";
            }
            else
            {
                bgName = "Volcano2b";
            }
        }
        if (Vars.world == 6)
        {
            if (Vars.level == 1 || Vars.level == 3 || Vars.level == 5)
            {
                bgName = "X-HELL1-foreground";
            }
            else
            {
                bgName = "X-HELL2-foreground";
            }
        }
        if (Vars.world == -5)
        {
            if (Vars.level == 1 || Vars.level == 3 || Vars.level == 5)
            {
                bgName = "volcano3_background";
            }
            else
            {
                bgName = "Volcano2b";
            }
        }
        if (Vars.world == -6)
        {
            if (Vars.level == 1 || Vars.level == 3 || Vars.level == 5)
            {
                bgName = "X-HELL1";
            }
            else
            {
                bgName = "X-HELL2";
            }
        }
        return bgName;
    }

    private static string FixTextureName(string textureName)
    {
        // Foreground names pass through unchanged, so they always load through Resources. Other
        // names get .jpg when streaming assets are readable, e.g. Canyon becomes Canyon.jpg;
        // otherwise they are redirected into the NoStreamingAssets folder under Resources.
        if (!textureName.Contains("foreground"))
        {
            if (NordeniaSystemUtils.HasStreamingAssetsAccess)
            {
                textureName += ".jpg";
            }
            else
            {
                textureName = "NoStreamingAssets/" + textureName;
            }
        }
        return textureName;
    }

    void ChangeTexture(string name, bool useJpeg)
    {
        // The coroutine assigns the texture only after the download finishes; until then the
        // material keeps whatever texture it had.
        if (useJpeg)
        {
            StartCoroutine(LoadAndCacheJpeg(name));
            return;
        }
        string assetName = "Textures/WorldBG/" + name;
        // Resources.Load returns null for a path it cannot find, and the as-cast keeps that null,
        // so the material is left with no main texture.
        renderer.material.mainTexture = Resources.Load(assetName, typeof(Texture2D)) as Texture2D;
    }

    IEnumerator LoadAndCacheJpeg(string textureName)
    {
        // Uses the same WorldBG folder as the Resources path, but resolved as a file URL under
        // streaming assets, e.g. Textures/WorldBG/Canyon.jpg.
        string bgPath = NordeniaSystemUtils.CreateStreamingAssetsFileUrl("Textures/WorldBG/" + textureName);
        WWW jpegLoader = new WWW(bgPath);
        yield return jpegLoader;
        // textureNonReadable gives a GPU-only texture, so its pixels cannot be read back on the
        // CPU.
        bgTexture = jpegLoader.textureNonReadable;
        renderer.material.mainTexture = bgTexture;
    }
}

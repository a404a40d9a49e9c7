using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Device and system answers for the framework: device info from SystemInfo, the app rating
/// dialog through NativeDialogs, streaming-assets urls and the build version through Util.
/// </summary>
public class NordeniaSystemUtils
{
    public enum AppRatingResponse
    {
        Ask,
        DontAskAgain,
        Rated
    }

    const string APP_RATING_RESPONSE_KEY = "AppRatingResponse";
    const string DEVICE_GUID_KEY = "DeviceGUID";

    public static bool HasStreamingAssetsAccess
    {
        get { return Directory.Exists(Application.streamingAssetsPath); }
    }

    /// <summary>
    /// Asks the player to rate the app. Rating opens the link and stops asking until a new build
    /// version; "Don't ask again" stops it for good; "Later" keeps asking.
    /// </summary>
    public static void ShowAppRatingDialog(string link, string title)
    {
        NativeDialogs.Instance.ShowMessageBox(title, "Would you like to rate this app?", new string[] { "Rate", "Later", "Don't ask again" }, (button) => {
            if (button == "Rate")
            {
                Application.OpenURL(link);
            }
            AppRatingResponse response = (button == "Rate") ? AppRatingResponse.Rated : (button == "Later") ? AppRatingResponse.Ask : AppRatingResponse.DontAskAgain;
            UserData.SetInt(APP_RATING_RESPONSE_KEY, (int)response);
        });
    }

    public static AppRatingResponse GetLastAppRatingResponse()
    {
        return (AppRatingResponse)UserData.GetInt(APP_RATING_RESPONSE_KEY);
    }

    public static string CreateStreamingAssetsFileUrl(string relativePath)
    {
        return Util.make_streaming_assets_uri(relativePath);
    }

    public static string GetBuildVersion()
    {
        return Util.GetBuildVersion();
    }

    /// <summary>
    /// One id for this install, made on first use and kept.
    /// </summary>
    public static string GetDeviceGUID()
    {
        string guid = UserData.GetString(DEVICE_GUID_KEY);
        if (guid == string.Empty)
        {
            guid = Guid.NewGuid().ToString("N");
            UserData.SetString(DEVICE_GUID_KEY, guid);
        }
        return guid;
    }

    public static string GetOSVersion()
    {
        return SystemInfo.operatingSystem;
    }

    // The device model reads "<manufacturer> <model>", the model "<major> <minor>".
    public static string GetManufacturer()
    {
        return ModelPart(0);
    }

    public static string GetModelMajor()
    {
        return ModelPart(1);
    }

    public static string GetModelMinor()
    {
        return ModelPart(2);
    }

    static string ModelPart(int index)
    {
        string[] parts = SystemInfo.deviceModel.Split(new char[] { ' ' }, 3);
        return index < parts.Length ? parts[index] : string.Empty;
    }

    public static string GetOpenGLVersion()
    {
        return SystemInfo.graphicsDeviceVersion;
    }

    public static void GarbageCollect()
    {
        GC.Collect();
    }
}

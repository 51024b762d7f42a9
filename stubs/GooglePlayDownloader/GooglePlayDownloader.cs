// Device stand-in for the Play-Store expansion (OBB) downloader. The store's download goes
// through its licence check, which this stand-in always refuses.
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
    public static bool RunningOnAndroid()
    {
        return Application.platform == RuntimePlatform.Android;
    }

    public static string GetExpansionFilePath()
    {
        return Path.Combine(Application.persistentDataPath, "obb");
    }

    // The main .obb in that folder, or null.
    public static string GetMainOBBPath(string expansionFilePath)
    {
        if (expansionFilePath == null || !Directory.Exists(expansionFilePath)) return null;
        string[] found = Directory.GetFiles(expansionFilePath, "main.*.obb");
        return found.Length > 0 ? found[0] : null;
    }

    // The downloader's screen covers the game, its licence check refuses, and it closes again.
    public static void FetchOBB()
    {
        Player.Pause(true);
        Debug.LogError("GooglePlayDownloader: the licence check refused the expansion download");
        Player.Pause(false);
    }
}

public static class GooglePlayDownloaderBase64
{
    public static string Base64;
}

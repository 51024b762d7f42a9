// The host: builds the boot objects as the scene would and plays the engine's frames.
// Usage: Example [--legacy] [server] [persistent folder] [backup server]
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using EvtaRen;
using UnityEngine;

static class Program
{
    static string ToUrl(string place)
    {
        return Directory.Exists(place) ? "file://" + Path.GetFullPath(place).TrimEnd('/') + "/" : place;
    }

    /// <summary>
    /// Parents the new object under the given one, so it is found by GetComponentsInChildren on the
    /// root and follows the root's active state.
    /// </summary>
    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go;
    }

    static UILabel Label(GameObject parent, string name)
    {
        return Child(parent, name).AddComponent<UILabel>();
    }

    static int Main(string[] args)
    {
        // "--legacy" may appear anywhere among the arguments. The rest are read by position:
        // server, persistent folder, backup server.
        var rest = new List<string>(args);
        bool legacy = rest.Remove("--legacy");
        string server = ToUrl(rest.Count > 0 ? rest[0] : "stubs/server");
        // With no third argument the backup stays empty, and each updater then runs without a
        // backup address.
        string backup = rest.Count > 2 ? ToUrl(rest[2]) : string.Empty;
        Application.persistentDataPath = Path.GetFullPath(rest.Count > 1 ? rest[1] : Path.Combine(Path.GetTempPath(), "example-client"));
        Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        Directory.CreateDirectory(Application.persistentDataPath);
        // Reads the "version" property of StreamingAssets/version.json into the client version.
        // File.ReadAllText throws here if that file is absent.
        GameData.Instance.mVersion = new Json.JsonObject(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "version.json"))).Properties<string>("version");
        GameData.Instance.channelCode = "1001";
        GameData.Instance.accountType = AccountType.AT_SohaGame;
        bool quit = false;
        // Application.Quit only raises this event, and the frame loop below checks the flag on
        // each pass.
        Application.quitting += () => quit = true;

        // The scene: GameInit with the update screen and the UI that its fields name.
        var root = new GameObject("GameInit");
        // The tree stays inactive until every field below is filled in, so the components start
        // only once they are wired, as objects loaded from a scene would.
        root.SetActive(false);
        GameInit init = root.AddComponent<GameInit>();
        // The name alone distinguishes the two screens. GameInit.Start looks for an MXUpdater
        // first and uses the Updater only when there is none.
        GameObject screen = Child(root, legacy ? "Updater" : "MXUpdater");
        UILabel status = Label(screen, "txtLoadingStatus");
        GameObject slider = Child(screen, "Slider");
        UILabel sliderLabel = Label(slider, "SliderLabel");
        GameObject tips = Child(screen, "Tips");
        UILabel content = Label(tips, "Content");
        GameObject okBtn = Child(tips, "okBtn");
        // This label must be okBtn's first child, because the tips prompt reads its text through
        // GetChild(0).
        Label(okBtn, "Label").text = "OK";
        GameObject retry = null;
        MXUpdater mx = null;
        Updater updater = null;
        if (legacy)
        {
            updater = screen.AddComponent<Updater>();
            updater.mTips = tips;
            updater.mContent = content;
            updater.mBtn = okBtn.AddComponent<UIButton>();
            updater.mSliderLabel = sliderLabel;
            updater.mSlider = slider.AddComponent<UISlider>();
            updater.mUseObb = false;
            updater.mObbInfo = new List<Updater.ObbInfo>();
            // The primary address comes first in the list, and the backup is added after it only
            // when one was given.
            updater.updateUrls = new List<string> { server };
            if (backup.Length > 0) updater.updateUrls.Add(backup);
        }
        else
        {
            mx = screen.AddComponent<MXUpdater>();
            mx.txtLoadingStatus = status;
            mx.mTips = tips;
            mx.mContent = content;
            mx.mBtn = okBtn.AddComponent<UIButton>();
            mx.mSliderLabel = sliderLabel;
            mx.mSlider = slider.AddComponent<UISlider>();
            retry = Child(screen, "RetryBox");
            mx.mRetryMsgBox = retry;
            mx.mtxtRetryInfo = Label(retry, "RetryInfo");
            mx.mtxtRetryNow = Label(retry, "RetryNow");
            mx.mtxtRetryCancel = Label(retry, "RetryCancel");
            mx.mUseObb = false;
            mx.mObbInfo = new List<MXUpdater.ObbInfo>();
            // The newer updater takes its addresses from these static fields rather than from a
            // list.
            VersionMgr.ms_custom_url = server;
            VersionMgr.ms_custom_url_backup = backup;
        }
        root.SetActive(true);

        // Collected once, with inactive objects included, so the labels of hidden boxes are
        // tracked as well. A label created later would never be printed.
        UILabel[] labels = root.GetComponentsInChildren<UILabel>(true);
        var shown = new Dictionary<UILabel, string>();
        bool tipsShown = false, retryShown = false;
        var clock = Stopwatch.StartNew();
        double last = 0;
        // Runs until GameInit's Update takes "LoadCfgState" from the updater's ChangeState, or
        // until the application quits.
        while (!quit && init.mStateName != "LoadCfgState")
        {
            double now = clock.Elapsed.TotalSeconds;
            // Each frame receives the real time elapsed since the previous pass, so the first
            // frame gets the time spent since the stopwatch started.
            Player.Frame((float)(now - last));
            last = now;
            foreach (UILabel label in labels)
            {
                // A label is printed only when its text differs from the last text seen. Its first
                // value is compared with the empty string, so labels that start empty stay silent.
                if (label != null && label.text != (shown.TryGetValue(label, out string old) ? old : string.Empty))
                {
                    Console.WriteLine("[{0}] {1}", label.name, label.text);
                }
                if (label != null) shown[label] = label.text;
            }
            // A box that shows waits for a line: Enter presses its button, "cancel" the retry box's other one.
            if (tips != null && tips.activeInHierarchy && !tipsShown)
            {
                Console.WriteLine("[Tips] {0} -- Enter: {1}", content.text, okBtn.transform.GetChild(0).GetComponent<UILabel>().text);
                // At the end of standard input the loop stops and Main returns 0.
                if (Console.ReadLine() == null) break;
                if (mx != null) mx.OnClickOk(); else updater.OnClickEvent(okBtn);
                tipsShown = false;
                continue;
            }
            tipsShown = tips != null && tips.activeInHierarchy;
            if (retry != null && retry.activeInHierarchy && !retryShown)
            {
                Console.WriteLine("[RetryBox] {0} -- Enter: {1}, cancel: {2}", mx.mtxtRetryInfo.text, mx.mtxtRetryNow.text, mx.mtxtRetryCancel.text);
                string line = Console.ReadLine();
                if (line == null) break;
                // Only "cancel", ignoring surrounding spaces, cancels. Any other line, including
                // an empty one, retries now.
                if (line.Trim() == "cancel") mx.OnClickCancelRetry(); else mx.OnClickRetryNow();
                continue;
            }
            retryShown = retry != null && retry.activeInHierarchy;
            // Paces the loop at about one frame every 10 ms.
            Thread.Sleep(10);
        }
        return 0;
    }
}

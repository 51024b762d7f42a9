/*
 * Each test copies the server files and the example's shipped StreamingAssets into the scene's
 * folder, then calls Launch, which resets the updater's statics and builds the GameInit screen
 * with every UI field wired. The test then polls with scene.Until for the tips box, the retry box
 * or a GameInit state name. Server contents are edited between steps, through version.json,
 * reslist.txt or deleted bundles, to steer the update. Results are checked on disk under the
 * "online" patch folder that Patched resolves, and downloads are compared byte for byte with the
 * server's copies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EvtaRen;
using UnityEngine;
using Xunit;

// The update screen against a resource server made of files (a copy of stubs/server).
public class MXUpdaterTests
{
    private static string Repo()
    {
        string dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "Project.slnx"))) dir = Path.GetDirectoryName(dir);
        return dir;
    }

    private static void CopyDir(string from, string to)
    {
        foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            string dest = Path.Combine(to, Path.GetRelativePath(from, file));
            Directory.CreateDirectory(Path.GetDirectoryName(dest));
            // Keeps each file's path relative to from, and overwrites any file already there.
            File.Copy(file, dest, true);
        }
    }

    // The server's files under scene/server/pc and the client's shipped files.
    private static string Server(Scene scene)
    {
        CopyDir(Path.Combine(Repo(), "stubs", "server"), Path.Combine(scene.Folder, "server"));
        // These are the client's shipped copies; a bundle equal to its shipped copy is not
        // downloaded, as ui/login shows below.
        CopyDir(Path.Combine(Repo(), "example", "StreamingAssets"), Application.streamingAssetsPath);
        return Path.Combine(scene.Folder, "server", "pc");
    }

    private static string Url(string folder)
    {
        return "file://" + folder + "/";
    }

    // The example's scene. OBB is left on with no key for the package: Awake must turn it off,
    // or the update never ends off Android.
    private static MXUpdater Launch(Scene scene, string server, string backup)
    {
        // These statics are shared by every launch, so each is set again here: the server URLs,
        // the backup switch, the update list and a client version of 1.0.0.
        VersionMgr.ms_custom_url = server;
        VersionMgr.ms_custom_url_backup = backup;
        Singleton<AutoUpdateMgr>.Instance.m_useBackupUrl = false;
        c_updatelist.Clear();
        GameData.Instance.mVersion = "1.0.0";
        GameObject root = scene.Add("GameInit");
        // The object is kept inactive while fields are wired, so Awake and Start find them all set
        // once it is activated.
        root.SetActive(false);
        root.AddComponent<GameInit>();
        GameObject screen = scene.Add("MXUpdater", root.transform);
        var mx = screen.AddComponent<MXUpdater>();
        mx.txtLoadingStatus = scene.Add("status", screen.transform).AddComponent<UILabel>();
        mx.mSlider = scene.Add("slider", screen.transform).AddComponent<UISlider>();
        mx.mSliderLabel = scene.Add("sliderLabel", mx.mSlider.transform).AddComponent<UILabel>();
        mx.mTips = scene.Add("tips", screen.transform);
        mx.mContent = scene.Add("content", mx.mTips.transform).AddComponent<UILabel>();
        mx.mBtn = scene.Add("ok", mx.mTips.transform).AddComponent<UIButton>();
        scene.Add("label", mx.mBtn.transform).AddComponent<UILabel>();
        mx.mRetryMsgBox = scene.Add("retry", screen.transform);
        mx.mtxtRetryInfo = scene.Add("info", mx.mRetryMsgBox.transform).AddComponent<UILabel>();
        mx.mtxtRetryNow = scene.Add("now", mx.mRetryMsgBox.transform).AddComponent<UILabel>();
        mx.mtxtRetryCancel = scene.Add("cancel", mx.mRetryMsgBox.transform).AddComponent<UILabel>();
        mx.mPackageName = MXUpdater.PackageName.GFSLGP;
        mx.mObbInfo = new List<MXUpdater.ObbInfo> { new MXUpdater.ObbInfo { mPackageName = MXUpdater.PackageName.GFSLHK, mBase64 = "key" } };
        root.SetActive(true);
        scene.Frames(1);    // Start: the check begins, the boxes hide
        return mx;
    }

    private static string Patched(string name)
    {
        return GlobalPath.GetPatchSavePath("online", name);
    }

    [Fact]
    public void FirstLaunchAsksThenDownloadsChangedAndNewBundlesWithProgress()
    {
        using (var scene = new Scene())
        {
            string server = Server(scene);
            MXUpdater mx = Launch(scene, Url(server), string.Empty);
            // The first launch stops on the tips box, whose text gives the download size in MB;
            // OnClickOk starts the download.
            Assert.True(scene.Until(() => mx.mTips.activeSelf));
            Assert.Contains("MB", mx.mContent.text);
            mx.OnClickOk();
            var progress = new List<float>();
            // The slider is sampled on every polled frame; the state name stays empty until the
            // update hands over.
            Assert.True(scene.Until(() => { progress.Add(mx.mSlider.value); return GameInit.instance.mStateName != ""; }));

            Assert.Equal("LoadCfgState", GameInit.instance.mStateName);
            Assert.Contains(progress, v => v > 0f && v < 1f);
            Assert.Equal(1f, mx.mSlider.value);
            // The bundles that changed or are new must match the server byte for byte.
            foreach (string name in new[] { "ui/main.unity3d", "config/data.unity3d", "ui/shop.unity3d", "scene/field.unity3d" })
            {
                Assert.Equal(File.ReadAllBytes(Path.Combine(server, name)), File.ReadAllBytes(Patched(name)));
            }
            Assert.False(File.Exists(Patched("ui/login.unity3d")));     // same as shipped
            Assert.False(File.Exists(Patched("extra/voice.unity3d")));  // another group
            // The patched reslist.txt has 6 lines and version.json names 1.0.1, both written once
            // the update finishes.
            Assert.Equal(6, File.ReadAllLines(Patched("reslist.txt")).Length);
            Assert.Contains("\"1.0.1\"", File.ReadAllText(Patched("version.json")));
            string path;
            // A bundle that has a patched copy resolves to the patch folder.
            GlobalPath.GetU3dPathConsiderPatch("online", "ui/shop.unity3d", out path);
            Assert.Equal(Patched("ui/shop.unity3d"), path);
        }
    }

    [Fact]
    public void SecondLaunchDownloadsNothing()
    {
        using (var scene = new Scene())
        {
            string server = Server(scene);
            MXUpdater mx = Launch(scene, Url(server), string.Empty);
            Assert.True(scene.Until(() => mx.mTips.activeSelf));
            mx.OnClickOk();
            Assert.True(scene.Until(() => GameInit.instance.mStateName != ""));
            // Only the second launch's GameInit is left.
            UnityEngine.Object.DestroyImmediate(GameInit.instance.gameObject);
            // No bundle is left to download: any download would fail.
            foreach (string file in Directory.GetFiles(server, "*.unity3d", SearchOption.AllDirectories)) File.Delete(file);

            // The patch folder already holds the new version, so this launch must reach
            // LoadCfgState without either box; asked records whether a box ever appeared.
            mx = Launch(scene, Url(server), string.Empty);
            bool asked = false;
            Assert.True(scene.Until(() => { asked |= mx.mTips.activeSelf || mx.mRetryMsgBox.activeSelf; return GameInit.instance.mStateName != ""; }));
            Assert.False(asked);
            Assert.Equal("LoadCfgState", GameInit.instance.mStateName);
            string path;
            GlobalPath.GetU3dPathConsiderPatch("online", "ui/main.unity3d", out path);
            Assert.Equal(Patched("ui/main.unity3d"), path);
        }
    }

    [Fact]
    public void CleanResOnANewVersionEmptiesThePatchFolderFirst()
    {
        using (var scene = new Scene())
        {
            string server = Server(scene);
            string version = Path.Combine(server, "version.json");
            // Turns on clean_res in the server's version.json; the stale file placed next must be
            // gone after the update.
            File.WriteAllText(version, File.ReadAllText(version).Replace("\"clean_res\": \"false\"", "\"clean_res\": \"true\""));
            Directory.CreateDirectory(Path.GetDirectoryName(Patched("ui/old.unity3d")));
            File.WriteAllText(Patched("ui/old.unity3d"), "stale");
            MXUpdater mx = Launch(scene, Url(server), string.Empty);
            Assert.True(scene.Until(() => mx.mTips.activeSelf));
            mx.OnClickOk();
            Assert.True(scene.Until(() => GameInit.instance.mStateName != ""));

            Assert.False(File.Exists(Patched("ui/old.unity3d")));
            Assert.Equal(File.ReadAllBytes(Path.Combine(server, "ui/main.unity3d")), File.ReadAllBytes(Patched("ui/main.unity3d")));
            // Even with the patch folder emptied first, a bundle equal to the shipped one is not
            // downloaded.
            Assert.False(File.Exists(Patched("ui/login.unity3d")));     // same as shipped
        }
    }

    [Fact]
    public void WrongMd5EndsInRetryBoxWhoseCountdownRetries()
    {
        using (var scene = new Scene())
        {
            string server = Server(scene);
            string list = Path.Combine(server, "reslist.txt");
            string good = File.ReadAllText(list);
            // One reslist.txt entry's md5 is replaced with zeros, so that bundle fails its check
            // after download.
            File.WriteAllText(list, good.Replace("755df0390c355ef2398c800b5ad82570", "00000000000000000000000000000000"));
            MXUpdater mx = Launch(scene, Url(server), string.Empty);
            Assert.True(scene.Until(() => mx.mTips.activeSelf));
            mx.OnClickOk();
            Assert.True(scene.Until(() => mx.mRetryMsgBox.activeSelf));
            Assert.Equal("Tải tài nguyên hoặc xác thực thất bại", mx.mtxtRetryInfo.text);
            // Bundles listed before the broken one are kept and later ones are not fetched;
            // version.json is not written, so the version is not marked as updated.
            Assert.True(File.Exists(Patched("config/data.unity3d")));   // listed before it
            Assert.False(File.Exists(Patched("ui/shop.unity3d")));
            Assert.False(File.Exists(Patched("version.json")));

            // Mended on the server; the countdown alone gets the update through.
            File.WriteAllText(list, good);
            // No click is needed: with 0.25 s frames the retry box's countdown runs out, and the
            // retry, now using the mended list, finishes the update.
            Assert.True(scene.Until(() => GameInit.instance.mStateName != "", 0.25f));
            Assert.Equal("LoadCfgState", GameInit.instance.mStateName);
            Assert.True(File.Exists(Patched("ui/shop.unity3d")));
        }
    }

    [Fact]
    public void UnreachableServerTriesBackupThenRetryBoxAndCancelQuits()
    {
        using (var scene = new Scene())
        {
            Server(scene);
            // The backup folder is never created, and the main URL names a folder that does not
            // exist, so both fail.
            string backup = Path.Combine(scene.Folder, "backup");
            var logs = new List<string>();
            Application.LogCallback log = (text, stack, type) => logs.Add(text);
            bool quit = false;
            Action onQuit = () => quit = true;
            Application.logMessageReceived += log;
            Application.quitting += onQuit;
            // The finally unhooks both static events even when an assertion fails, so they cannot
            // reach later tests.
            try
            {
                MXUpdater mx = Launch(scene, Url(Path.Combine(scene.Folder, "none")), Url(backup));
                Assert.True(scene.Until(() => mx.mRetryMsgBox.activeSelf));
                // The switch to the backup URL shows both in the flag and in a log line naming the
                // backup's pc/version.json.
                Assert.True(Singleton<AutoUpdateMgr>.Instance.m_useBackupUrl);
                Assert.Contains(logs, l => l.Contains(backup + "/pc/version.json"));
                // Cancel quits the application, hides the box and leaves GameInit without a state.
                mx.OnClickCancelRetry();
                Assert.True(quit);
                Assert.False(mx.mRetryMsgBox.activeSelf);
                Assert.Equal("", GameInit.instance.mStateName);
            }
            finally
            {
                Application.logMessageReceived -= log;
                Application.quitting -= onQuit;
            }
        }
    }

    [Theory]
    [InlineData("1001", "http://localhost/download/client-1001.apk", "Download it, then install it.")]
    [InlineData("2002", "http://localhost/download/", "Get it from the download page.")]
    public void HigherSecondPartShowsPackageLinkAndOkOpensIt(string channel, string link, string text)
    {
        using (var scene = new Scene())
        {
            string server = Server(scene);
            string version = Path.Combine(server, "version.json");
            // Raising the server to 1.1.0 raises the second part of the version, which calls for a
            // new package instead of bundles: the state becomes LoadNtModulState and the tips show
            // the channel's text.
            File.WriteAllText(version, File.ReadAllText(version).Replace("1.0.1", "1.1.0"));
            // The channel code picks the link: 1001 gives a direct package file and 2002 the
            // download page.
            GameData.Instance.channelCode = channel;
            var opened = new List<string>();
            // Opened links are read from log lines that begin with "OpenURL: "; nothing may be
            // opened before OK is clicked.
            Application.LogCallback log = (line, stack, type) => { if (line.StartsWith("OpenURL: ")) opened.Add(line.Substring(9)); };
            Application.logMessageReceived += log;
            try
            {
                MXUpdater mx = Launch(scene, Url(server), string.Empty);
                Assert.True(scene.Until(() => mx.mTips.activeSelf));
                Assert.Equal("LoadNtModulState", GameInit.instance.mStateName);
                Assert.Contains(text, mx.mContent.text);
                Assert.Empty(opened);
                mx.OnClickOk();
                Assert.Equal(new[] { link }, opened);
            }
            finally
            {
                Application.logMessageReceived -= log;
            }
        }
    }
}

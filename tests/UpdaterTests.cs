using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Xunit;

public class UpdaterTests
{
    private GameInit mInit;
    private Updater mUpdater;
    private GameObject mTips;
    private GameObject mOkBtn;
    private UILabel mContent;
    private bool mUseObb;

    private string BtnText
    {
        get { return mOkBtn.transform.GetChild(0).GetComponent<UILabel>().text; }
    }

    private static string Md5(string text)
    {
        // Lowercase hex MD5 of the UTF-8 bytes, the form the list's last column takes when an
        // entry gives none.
        return System.Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
    }

    // A server folder: version/Normal_Android/updatelist.txt and files/{name}; entry = name, content, version[, md5]
    private static string Server(Scene scene, string listVersion, params string[][] entries)
    {
        string root = Path.Combine(scene.Folder, "server");
        var list = new StringBuilder(listVersion + "\n");
        foreach (string[] e in entries)
        {
            // The server copy drops any ../ and stays inside the server folder, while the listed
            // name keeps it, so only the name can cause a skip.
            string file = Path.Combine(root, "files", e[0].Replace("../", ""));
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, e[1]);
            // Example: {cfg/a.txt, alpha, 1} gives files/cfg/a.txt, cfg/a.txt, 5, 1 and the MD5 of
            // alpha; the size counts characters, which equals bytes only for ASCII.
            list.AppendFormat("files/{0}\t{1}\t{2}\t{3}\t{4}\n", e[0].Replace("../", ""), e[0], e[1].Length, e[2], e.Length > 3 ? e[3] : Md5(e[1]));
        }
        Directory.CreateDirectory(Path.Combine(root, "version", "Normal_Android"));
        File.WriteAllText(Path.Combine(root, "version", "Normal_Android", "updatelist.txt"), list.ToString());
        return "file://" + root + "/";
    }

    // The boot scene as example/Program.cs builds it, then activated.
    private void Launch(Scene scene, params string[] urls)
    {
        // 1.0.0 is the client version that list versions are compared with: list 1.0.0 loads
        // normally and 1.0.1 brings the download prompt.
        GameData.Instance.mVersion = "1.0.0";
        GameData.Instance.accountType = AccountType.AT_SohaGame;
        GameObject root = scene.Add("GameInit");
        // The root stays inactive while components are added, so Unity defers Awake and OnEnable
        // until every field below is set.
        root.SetActive(false);
        mInit = root.AddComponent<GameInit>();
        GameObject screen = scene.Add("Updater", root.transform);
        GameObject slider = scene.Add("Slider", screen.transform);
        mTips = scene.Add("Tips", screen.transform);
        mContent = scene.Add("Content", mTips.transform).AddComponent<UILabel>();
        mOkBtn = scene.Add("okBtn", mTips.transform);
        scene.Add("Label", mOkBtn.transform).AddComponent<UILabel>();
        mUpdater = screen.AddComponent<Updater>();
        mUpdater.mTips = mTips;
        mUpdater.mContent = mContent;
        mUpdater.mBtn = mOkBtn.AddComponent<UIButton>();
        mUpdater.mSliderLabel = scene.Add("SliderLabel", slider.transform).AddComponent<UILabel>();
        mUpdater.mSlider = slider.AddComponent<UISlider>();
        // Copied from the field, so a test must set mUseObb before calling Launch.
        mUpdater.mUseObb = mUseObb;
        mUpdater.mPackageName = Updater.PackageName.GFSLGP;
        mUpdater.mObbInfo = new List<Updater.ObbInfo> { new Updater.ObbInfo { mPackageName = Updater.PackageName.GFSLGP, mBase64 = "key" } };
        mUpdater.updateUrls = new List<string>(urls);
        root.SetActive(true);
    }

    private bool Loaded(Scene scene)
    {
        // True once the state name is LoadCfgState; false after Until's time limit.
        return scene.Until(() => mInit.mStateName == "LoadCfgState");
    }

    private bool RetryShown(Scene scene)
    {
        // Waits for the tips box with the OK button showing the retry text; the content label then
        // names the step that failed.
        return scene.Until(() => mTips.activeInHierarchy && mOkBtn.activeSelf && BtnText == "Thử lại");
    }

    private static string Doc(string name)
    {
        return Utils.GetDocumentPath() + name;
    }

    [Fact]
    public void FirstLaunchDownloadsThroughTmpAndKeepsVersion()
    {
        using (var scene = new Scene())
        {
            var written = new List<string>();
            Application.LogCallback log = (text, stack, type) => written.Add(text);
            Application.logMessageReceived += log;
            try
            {
                // The tmp name asserted below is cfg/a.txt without its slash, then .~, list
                // version 1.0.0, _, entry version 1 and tmp.
                Launch(scene, Server(scene, "1.0.0", new[] { "cfg/a.txt", "alpha", "1" }, new[] { "b.txt", "beta", "2" }));
                Assert.True(Loaded(scene));
            }
            finally
            {
                Application.logMessageReceived -= log;
            }
            Assert.Equal("alpha", File.ReadAllText(Doc("cfg/a.txt")));
            Assert.Equal("beta", File.ReadAllText(Doc("b.txt")));
            Assert.Contains("Writing file: " + Doc("tmp/cfga.txt.~1.0.0_1tmp"), written);
            Assert.Empty(Directory.GetFiles(Doc("tmp")));
            // The saved version joins the list version with entry version 2, the last and highest
            // of the two.
            Assert.Equal("1.0.0_2", PlayerPrefs.GetString("version"));
        }
    }

    [Fact]
    public void SecondLaunchDownloadsNothingButAChangedFile()
    {
        using (var scene = new Scene())
        {
            string server = Server(scene, "1.0.0", new[] { "a.txt", "alpha", "1" }, new[] { "b.txt", "beta", "1" });
            Launch(scene, server);
            Assert.True(Loaded(scene));
            // The next launch: a copy of the document folder, so nothing is left in memory.
            string next = Path.Combine(scene.Folder, "next");
            Directory.CreateDirectory(next);
            // Directory.GetFiles is not recursive, so only top-level files are copied; a.txt and
            // b.txt both sit there.
            foreach (string file in Directory.GetFiles(Application.persistentDataPath))
                File.Copy(file, Path.Combine(next, Path.GetFileName(file)));
            Application.persistentDataPath = next;
            // With a.txt changed locally and b.txt gone from the server, the reload passes only if
            // a.txt is fetched again and b.txt is not requested.
            File.WriteAllText(Doc("a.txt"), "changed");
            File.Delete(Path.Combine(scene.Folder, "server", "files", "b.txt"));
            Launch(scene, server);
            Assert.True(Loaded(scene));
            Assert.Equal("alpha", File.ReadAllText(Doc("a.txt")));
            Assert.Equal("beta", File.ReadAllText(Doc("b.txt")));
        }
    }

    [Fact]
    public void WrongMd5ShowsRetryAndRetryDownloadsAgain()
    {
        using (var scene = new Scene())
        {
            // The listed MD5 belongs to other while the server serves alpha, so the check fails
            // and a.txt must not be placed.
            Launch(scene, Server(scene, "1.0.0", new[] { "a.txt", "alpha", "1", Md5("other") }));
            Assert.True(RetryShown(scene));
            Assert.Equal("Cập nhật thất bại.", mContent.text);
            Assert.False(File.Exists(Doc("a.txt")));
            File.WriteAllText(Path.Combine(scene.Folder, "server", "files", "a.txt"), "other");
            mUpdater.OnClickEvent(mOkBtn);
            Assert.True(Loaded(scene));
            Assert.Equal("other", File.ReadAllText(Doc("a.txt")));
        }
    }

    [Fact]
    public void UnreachableServerShowsRetryAndRetryUsesTheBackup()
    {
        using (var scene = new Scene())
        {
            // Nothing is expected to answer on port 9 of localhost, so the first URL fails and the
            // retry must use the file server.
            Launch(scene, "http://localhost:9/", Server(scene, "1.0.0", new[] { "a.txt", "alpha", "1" }));
            Assert.True(RetryShown(scene));
            Assert.Equal("Nhận danh sách cập nhật thất bại.", mContent.text);
            mUpdater.OnClickEvent(mOkBtn);
            Assert.True(Loaded(scene));
            Assert.True(File.Exists(Doc("a.txt")));
        }
    }

    [Fact]
    public void ListAboveClientOpensTheDownloadUrlOfItsAccountType()
    {
        using (var scene = new Scene())
        {
            // List version 1.0.1 is above the client's 1.0.0, which leads to the download prompt
            // instead of an update.
            string server = Server(scene, "1.0.1", new[] { "a.txt", "alpha", "1" });
            // Each line holds account type, URL template, a number and the message; only the line
            // for the account type Launch sets applies, with {0}, {1} and {2} filled by device id,
            // name and model.
            File.WriteAllText(Path.Combine(scene.Folder, "server", "version", "downloadlist.txt"),
                "AT_Internal\thttp://localhost/in?id={0}\t1\tinternal\nAT_SohaGame\thttp://localhost/dl?id={0}&name={1}&model={2}\t1\tNew build\n");
            SystemInfo.deviceUniqueIdentifier = "id1";
            SystemInfo.deviceName = "phone";
            SystemInfo.deviceModel = "m2";
            var opened = new List<string>();
            Application.LogCallback log = (text, stack, type) => opened.Add(text);
            Application.logMessageReceived += log;
            try
            {
                Launch(scene, server);
                Assert.True(scene.Until(() => mTips.activeInHierarchy && BtnText == "Tải"));
                Assert.Equal("New build", mContent.text);
                mUpdater.OnClickEvent(mOkBtn);
                scene.Frames(2);
            }
            finally
            {
                Application.logMessageReceived -= log;
            }
            Assert.Contains("OpenURL: http://localhost/dl?id=id1&name=phone&model=m2", opened);
            Assert.False(File.Exists(Doc("a.txt")));
        }
    }

    [Fact]
    public void NameOutsideTheDocumentFolderIsSkipped()
    {
        using (var scene = new Scene())
        {
            Launch(scene, Server(scene, "1.0.0", new[] { "../x", "bad", "1" }, new[] { "a.txt", "alpha", "1" }));
            Assert.True(Loaded(scene));
            Assert.True(File.Exists(Doc("a.txt")));
            Assert.False(File.Exists(Path.Combine(scene.Folder, "x")));
        }
    }

    [Fact]
    public void RefusedObbDownloadShowsItsFailure()
    {
        using (var scene = new Scene())
        {
            // Android together with mUseObb leads the updater into its OBB check; the platform is
            // static, so finally restores it.
            Application.platform = RuntimePlatform.Android;
            mUseObb = true;
            try
            {
                Launch(scene, Server(scene, "1.0.0"));
                scene.Frames(1);    // the tips box hides while the check runs
                // Waits, with 0.1-second frames and a 5-second real-time limit, for the tips box
                // to return with the failure.
                Assert.True(scene.Until(() => mTips.activeInHierarchy, 0.1f, 5));
            }
            finally
            {
                Application.platform = RuntimePlatform.LinuxPlayer;
            }
            Assert.Equal(string.Empty, mInit.mStateName);
        }
    }
}

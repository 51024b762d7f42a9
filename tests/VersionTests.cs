/*
 * Checks how VersionMgr loads, changes and saves its version file, and how c_updatelist converts
 * between its static entry list and tab-separated table text. The version tests write JSON into
 * the scene folder and wait on the callbacks: in play mode by playing frames, and at once when
 * isPlaying is false. The list tests work on the static gInfoList directly, so each first replaces
 * or clears it.
 */
using System.Collections.Generic;
using System.IO;
using EvtaRen;
using UnityEngine;
using Xunit;

public class VersionMgrTests
{
    /// <summary>
    /// res_url lacks a trailing slash and res_url_backup has one; AssertValues expects both to end
    /// in a single slash before pc/.
    /// </summary>
    const string Json = "{\"version\":\"1.2.3\",\"res_url\":\"http://res.test/a\",\"res_url_backup\":\"http://res.test/b/\",\"platform_version\":\"base:1.2.0\",\"clean_res\":\"true\"}";

    static string Write(Scene scene, string json)
    {
        string dir = Path.Combine(scene.Folder, "cfg");
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, VersionMgr.version_cfg_name), json);
        return dir;
    }

    static void AssertValues(VersionMgr v, string version, string url)
    {
        Assert.Equal(version, v.GetVersion());
        Assert.Equal(url + "pc/", v.GeResUrl("online", false));
        Assert.Equal("http://res.test/b/pc/", v.GeResUrl("online", true));
        // The platform_version text base:1.2.0 is read as a map from base to 1.2.0.
        Assert.Equal("1.2.0", v.GetPlatformVersion()["base"]);
        Assert.True(v.IsCleanRes());
    }

    [Fact]
    public void LoadsInTheFrameLoopAndSavesWhatWasChanged()
    {
        using (var scene = new Scene())
        {
            // The custom URL statics are emptied first, so values left by another test cannot
            // affect what GeResUrl returns.
            VersionMgr.ms_custom_url = VersionMgr.ms_custom_url_backup = string.Empty;
            string dir = Write(scene, Json);
            bool loaded = false;
            VersionMgr.Instance.LoadVersion("online", dir, () => loaded = true, null);
            Assert.True(scene.Until(() => loaded));
            AssertValues(VersionMgr.Instance, "1.2.3", "http://res.test/a/");

            VersionMgr.Instance.SetVersion("1.2.4");
            VersionMgr.Instance.SetResUrl("http://res.test/c", false);
            // Setting base to 1.2.4 and then back through the base:1.2.0 text means the saved file
            // must still give 1.2.0.
            VersionMgr.Instance.SetPlatformVersion("base", "1.2.4", true);
            Assert.Equal("1.2.4", VersionMgr.Instance.GetPlatformVersion()["base"]);
            VersionMgr.Instance.SetPlatformVersion("base:1.2.0");
            VersionMgr.Instance.SetPlatform("pc;android", false);
            // The assertion expects this call, with true, to leave the platform at pc;android.
            VersionMgr.Instance.SetPlatform("pc", true);
            Assert.Equal("pc;android", VersionMgr.Instance.GetPlatform());
            string saved = Path.Combine(scene.Folder, "saved") + "/";
            Directory.CreateDirectory(saved);
            VersionMgr.Instance.SaveVersion(saved);

            loaded = false;
            VersionMgr.Instance.LoadVersion("online", saved, () => loaded = true, null);
            Assert.True(scene.Until(() => loaded));
            AssertValues(VersionMgr.Instance, "1.2.4", "http://res.test/c/");
        }
    }

    [Fact]
    public void LoadsAtOnceOnTheEditorPath()
    {
        using (var scene = new Scene())
        {
            VersionMgr.ms_custom_url = VersionMgr.ms_custom_url_backup = string.Empty;
            string dir = Write(scene, Json.Replace("1.2.3", "2.0.1"));
            // With isPlaying false the completion callback has already run when LoadVersion
            // returns, so no frames are played.
            Application.isPlaying = false;
            bool loaded = false;
            VersionMgr.Instance.LoadVersion("online", dir, () => loaded = true, null);
            Assert.True(loaded);
            AssertValues(VersionMgr.Instance, "2.0.1", "http://res.test/a/");
        }
    }

    [Fact]
    public void AMissingFileCallsTheFailure()
    {
        using (var scene = new Scene())
        {
            bool failed = false;
            VersionMgr.Instance.LoadVersion("online", Path.Combine(scene.Folder, "none"), null, () => failed = true);
            Assert.True(scene.Until(() => failed));
            failed = false;
            Application.isPlaying = false;
            VersionMgr.Instance.LoadVersion("online", Path.Combine(scene.Folder, "none"), null, () => failed = true);
            Assert.True(failed);
        }
    }
}

public class UpdateListTests
{
    static c_updatelist Entry(string name, int size, string version)
    {
        return new c_updatelist { abname = name, varname = name + "_v", md5 = "md5" + name, size = size, group = "base", version = version };
    }

    [Fact]
    public void AListWrittenByDeserializeReadsBackTheSame()
    {
        c_updatelist.gInfoList = new List<c_updatelist> { Entry("a.unity3d", 10, "1.0.1"), Entry("ui/b.unity3d", 2048, "1.0.2") };
        string text = c_updatelist.Deserialize();
        // Deserialize builds table text from gInfoList and Serialize parses a Table back into it;
        // equal output shows the extra CRLF adds no entry.
        c_updatelist.Serialize(new Table(text + "\r\n"));
        Assert.Equal(text, c_updatelist.Deserialize());
        Assert.Equal(2048, c_updatelist.GetThis("ui/b.unity3d").size);

        // A list without a version column gives empty versions.
        c_updatelist.Serialize(new Table("abname\tmd5\tsize\nstring\tstring\tInt32\nc.unity3d\tx1\t5"));
        c_updatelist c = c_updatelist.GetThis("c.unity3d");
        // A count of 1 shows that Serialize replaced the two earlier entries rather than adding to
        // them.
        Assert.Equal(new object[] { "x1", 5, string.Empty, 1 }, new object[] { c.md5, c.size, c.version, c_updatelist.gInfoList.Count });
    }

    [Fact]
    public void AnAbsentNameGivesNullAndLogsTheError()
    {
        // Clear empties the static list, so the lookup cannot find an entry left by another test.
        c_updatelist.Clear();
        var errors = new List<string>();
        Application.LogCallback log = (text, stack, type) => { if (type == LogType.Error) errors.Add(text); };
        Application.logMessageReceived += log;
        try
        {
            Assert.Null(c_updatelist.GetThis("missing.unity3d"));
        }
        finally
        {
            Application.logMessageReceived -= log;
        }
        Assert.Contains(errors, e => e.Contains("missing.unity3d"));
    }
}

/*
 * Runs the startup resource update: it fetches a version-tagged update list, compares the app
 * version with the server's, downloads changed files in ascending resource-version order, and can
 * require a Google Play expansion (OBB) file before starting game initialisation. Control moves
 * through the ChangeStep and UpdateResult setters: assigning a step starts the matching coroutine,
 * and assigning a result sets the status text and retry button. The coroutines share
 * mDownLoadFileInfo, the progress counters and the version fields. FixedUpdate reads these to save
 * the applied version and redraw the progress bar. CheckUpdate starts the flow and OnClickEvent
 * drives retries.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class Updater : MonoBehaviour
{
    /// <summary>
    /// Inspector entry that pairs a package variant with the base64 string handed to
    /// GooglePlayDownloaderBase64 in Awake when that variant is the configured one.
    /// </summary>
    [Serializable]
    public class ObbInfo
    {
        public PackageName mPackageName;
        public string mBase64;
    }

    public enum PackageName
    {
        UNKNOWN,
        GFSLGP,
        GFSLTEST,
        GFSLHK
    }

    public GameObject mTips;
    public UILabel mContent;
    public UIButton mBtn;
    public UILabel mSliderLabel;
    public UISlider mSlider;

    /// <summary>
    /// Awake clears this when no mObbInfo entry matches mPackageName, so the PreFinish step then
    /// goes straight to Finish.
    /// </summary>
    public bool mUseObb = true;

    /// <summary>
    /// The first entry becomes the active base URL in Awake. The rest are fallbacks consumed one at
    /// a time whenever the result becomes GetListFailed.
    /// </summary>
    public List<string> updateUrls;
    public bool isUseLocalResource;

    public string mUpdateListName;
    public string mDownLoadListName;
    public PackageName mPackageName;
    public List<ObbInfo> mObbInfo;

    /// <summary>
    /// Sums of the mSize values from the update list. FixedUpdate divides current by total to get
    /// the 0..1 progress value.
    /// </summary>
    private long mTotalProgress = 0;
    private long mCurrentProgress = 0;
    private string mTextureFormat;
    /// <summary>
    /// Resource version already applied, read from the "version" player pref. List entries at or
    /// below it are only kept if their local file fails the MD5 check.
    /// </summary>
    private int mCurrVersion = 0;
    /// <summary>
    /// Set by beginDown after each version group finishes downloading. FixedUpdate saves it once it
    /// exceeds mCurrVersion.
    /// </summary>
    private int mNextVersion = 0;
    private List<string> mUpdateUrls;
    /// <summary>
    /// Keyed by relative file name, with at most one entry per name: the highest version seen in
    /// the list wins.
    /// </summary>
    private Dictionary<string, UpdateResInfo> mDownLoadFileInfo = new Dictionary<string, UpdateResInfo>();
    private bool mObbLoaded = false;
    private string mDownLoadUrl = string.Empty;
    private string mDownloadDesInfo = string.Empty;
    /// <summary>
    /// Frame counter for FixedUpdate that throttles progress-bar redraws.
    /// </summary>
    private int count = 30;
    /// <summary>
    /// Set when the app returns from pause. It ends FetechObb's polling loop once the user comes
    /// back from the OBB downloader screen.
    /// </summary>
    private bool mObbResumed = false;

    /// <summary>
    /// One row of the update list. Name is relative to the document path, size feeds the progress
    /// totals, and the MD5 is compared against the downloaded bytes.
    /// </summary>
    public class UpdateResInfo
    {
        public int mVersion;
        public string mUrl;
        public string mName;
        public int mSize;
        public string mMD5;
    }

    public enum Result
    {
        None = 0,
        LowVersion,
        GetListFailed,
        UpdateFileFailed,
        GetDownloadListFailed,
        UpdateObbFailed,
        UpdateObbFailedNotAvailable,
        Count,
    }

    public enum Step
    {
        Check = 0,
        Update,
        CheckDownLoadList,
        DownloadListReady,
        Dolwnloading,
        PreFinish,
        Finish,
        Count,
    }

    private Step mUpdateStep;
    private Result mUpdateResult;
    private string mUpdateUrl;
    private float mProgress;
    public float downloadProgress
    {
        get { return mProgress; }
    }
    #region Unity Callbacks

    /// <summary>
    /// Prepares state before CheckUpdate can run. Its URL copy is a queue, so the inspector list
    /// itself is never consumed.
    /// </summary>
    void Awake()
    {

        mProgress = 0.0f;

        mTextureFormat = "Normal";

        // Pops the first URL as the active one, e.g. [A, B, C] leaves mUpdateUrl = A and fallbacks
        // [B, C]. With an empty list, mUpdateUrl stays null.
        mUpdateUrls = new List<string>(updateUrls);
        if (mUpdateUrls.Count > 0)
        {
            mUpdateUrl = mUpdateUrls[0];
            mUpdateUrls.RemoveAt(0);
        }
        
        if (mUseObb)
        {
            bool found = false;
            // Looks for the configured package's base64 string. Without a match, OBB handling is
            // turned off rather than failing later in FetechObb.
            for (int i = 0; i < mObbInfo.Count; i++)
            {
                if (mObbInfo[i].mPackageName == mPackageName)
                {
                    GooglePlayDownloaderBase64.Base64 = mObbInfo[i].mBase64;
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                mUseObb = false;
                Debug.LogError(string.Format("please config base64 for {0}", mPackageName));
            }
        }
        
        if (!mUseObb)
        {
            mPackageName = PackageName.UNKNOWN;
        }

        if (string.IsNullOrEmpty(mUpdateListName))
        {
            mUpdateListName = "updatelist.txt";
        }

        if (string.IsNullOrEmpty(mDownLoadListName))
        {
            mDownLoadListName = "downloadlist.txt";
        }

    }

    /// <summary>
    /// Re-activates the object, so coroutines can run, then enters Check, whose setter resets the
    /// result and starts checkUpdate.
    /// </summary>
    public void CheckUpdate()
    {
        gameObject.SetActive(true);
        ChangeStep = Step.Check;
    }

    /// <summary>
    /// Fetches and parses the update list and decides the next step: LowVersion when the server
    /// needs a newer app, PreFinish when nothing needs downloading, Update with mDownLoadFileInfo
    /// filled and mTotalProgress summed, or GetListFailed.
    /// </summary>
    IEnumerator checkUpdate()
    {
        mTotalProgress = 0;
        mCurrentProgress = 0;
        mSlider.value = 0;

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);

        // The pref is stored as "<app version lower-cased>_<resource version>". For example
        // "1.2.0_7" gives mCurrVersion 7 while the app version is still 1.2.0. After an app
        // version change it drops to 0 and the MD5 cache is cleared.
        if (PlayerPrefs.HasKey("version"))
        {
            string lastVersion = PlayerPrefs.GetString("version");
            string[] temp = lastVersion.Split('_');
            if (!temp[0].ToLower().Equals(GameData.Instance.mVersion.ToLower()))
            {
                mCurrVersion = 0;
                HttpDownLoad.clearMD5();
            }
            else
            {
                mCurrVersion = int.Parse(temp[1]);
            }
        }

        if (!isUseLocalResource)
        {
            // With the default names this requests
            // "<base>version/Normal_Android/updatelist.txt?rand=0.42". The random query value
            // stops a cached copy being returned.
            string url = string.Format("{0}version/{1}_Android/{3}?rand={2}", mUpdateUrl, mTextureFormat, UnityEngine.Random.value.ToString(), mUpdateListName);
            WWW downloader = new WWW(url);

            yield return downloader;

            if (downloader.error == null)
            {
                Handheld.StopActivityIndicator();
                string[] infos = downloader.text.Replace("\r", string.Empty).Split('\n');

                // An empty response counts as nothing to update.
                if (downloader.text.Equals(string.Empty))
                {
                    ChangeStep = Step.PreFinish;
                    yield break;
                }

                string versionContent = infos[0];

                if (versionContent.Length > 0)
                {
                    // Drops a leading character outside '0'..'z', such as a byte-order mark, so
                    // the first version segment parses as a number.
                    versionContent = (versionContent[0] < '0' || versionContent[0] > 'z') ? versionContent.Substring(1) : versionContent;
                }

                string[] appV = GameData.Instance.mVersion.Split('.');
                string[] resV = versionContent.Split('.');
                int app_V = 0;
                int res_V = 0;
                int i = 0;
                // Compares dotted segments left to right over the shorter length. App "1.2.3"
                // against server "1.2.4" stops at the third segment with LowVersion. App "1.3"
                // against "1.2.9" goes to PreFinish. Equal prefixes fall through to reading the
                // file rows, and a non-numeric segment fails the list.
                while (i < appV.Length && i < resV.Length)
                {
                    if (int.TryParse(appV[i], out app_V) && int.TryParse(resV[i], out res_V))
                    {
                        if (app_V < res_V)
                        {
                            UpdateResult = Result.LowVersion;
                            yield break;
                        }
                        else if (app_V > res_V)
                        {
                            ChangeStep = Step.PreFinish;
                            HttpDownLoad.clearMD5();
                            yield break;
                        }
                        ++i;
                    }
                    else
                    {
                        UpdateResult = Result.GetListFailed;
                        yield break;
                    }
                }

                for (int k = 1; k < infos.Length; ++k)
                {
                    // Each row must have exactly five tab-separated fields: url, name, size,
                    // version, md5. Rows that resolve outside the document folder are skipped. A
                    // malformed size or version number makes int.Parse throw and ends the
                    // coroutine.
                    string[] updateInfos = infos[k].Split('\t');
                    if (updateInfos.Length == 5 && IsInsideDocumentPath(updateInfos[1]))
                    {
                        UpdateResInfo updateInfo = new UpdateResInfo();
                        updateInfo.mVersion = int.Parse(updateInfos[3]);
                        updateInfo.mUrl = updateInfos[0];
                        updateInfo.mName = updateInfos[1];
                        updateInfo.mSize = int.Parse(updateInfos[2]);
                        updateInfo.mMD5 = updateInfos[4];
                        // On a duplicate name the higher version is kept and the loser's temp file
                        // is removed. Equal versions keep the first row. A losing version of 0 or
                        // below removes nothing.
                        if (mDownLoadFileInfo.ContainsKey(updateInfos[1]))
                        {
                            UpdateResInfo currentInfo = mDownLoadFileInfo[updateInfos[1]];
                            int removeVersion = -1;
                            if (currentInfo.mVersion > updateInfo.mVersion)
                            {
                                removeVersion = updateInfo.mVersion;
                            }
                            else if (currentInfo.mVersion < updateInfo.mVersion)
                            {
                                removeVersion = currentInfo.mVersion;
                                mDownLoadFileInfo[updateInfos[1]] = updateInfo;
                            }

                            if (removeVersion > 0)
                            {
                                HttpDownLoad.RemoveTempFile(currentInfo.mName, removeVersion);
                            }

                        }
                        else
                        {
                            mDownLoadFileInfo[updateInfos[1]] = updateInfo;
                        }
                    }
                }

                if (mDownLoadFileInfo.Count > 0)
                {
                    bool removeOver = true;
                    // Enumeration restarts after every removal because a Dictionary cannot be
                    // modified while enumerated. The loop ends after a full pass removes nothing.
                    while (removeOver)
                    {
                        Dictionary<string, UpdateResInfo>.Enumerator it = mDownLoadFileInfo.GetEnumerator();
                        bool result = false;
                        while (it.MoveNext())
                        {
                            string path = string.Format("{0}{1}", Utils.GetDocumentPath(), it.Current.Value.mName);
                            bool remove = false;
                            // Entries newer than the applied version stay queued, and any stale
                            // local copy is deleted. Older entries stay only if their MD5 check
                            // fails. Matching ones are dropped as already up to date.
                            if (it.Current.Value.mVersion > mCurrVersion)
                            {
                                remove = true;
                            }
                            else if (!HttpDownLoad.compareMD5(path))
                            {
                                remove = true;
                            }
                            else
                            {
                                mDownLoadFileInfo.Remove(it.Current.Key);
                                result = true;
                            }

                            if (remove && File.Exists(path))
                            {
                                File.Delete(path);
                            }
                            if (result)
                            {
                                break;
                            }
                        }

                        if (!result)
                        {
                            removeOver = false;
                        }
                    }
                }

                if (mDownLoadFileInfo.Count > 0)
                {
                    Dictionary<string, UpdateResInfo>.Enumerator it = mDownLoadFileInfo.GetEnumerator();
                    while (it.MoveNext())
                    {
                        mTotalProgress += it.Current.Value.mSize;
                    }

                    ChangeStep = Step.Update;
                }
                else
                {
                    ChangeStep = Step.PreFinish;
                }
            }
            else
            {
                // A missing list counts as no update only when no fallback URL is left. Otherwise
                // GetListFailed switches to the next URL, and the retry button re-runs the check
                // against it.
                if (downloader.error.Contains("404") || downloader.error.Contains("FileNotFoundException"))
                {
                    if (mUpdateUrls.Count > 0)
                    {
                        UpdateResult = Result.GetListFailed;
                    }
                    else
                    {
                        ChangeStep = Step.PreFinish;
                    }
                }
                else
                {
                    UpdateResult = Result.GetListFailed;
                }

                mDownLoadFileInfo.Clear();
            }
        }
        else
        {
            ChangeStep = Step.PreFinish;
        }
    }

    string ProcessUrl(string url)
    {
        return url;
    }

    /// <summary>
    /// Guards against list names that escape the document folder, such as "../x". A trailing
    /// separator is added to the root so that "/docs2/a" does not count as inside "/docs". Any path
    /// exception counts as outside.
    /// </summary>
    private static bool IsInsideDocumentPath(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }
        try
        {
            string basePath = Utils.GetDocumentPath();
            string root = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath);
            root = root.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(string.Format("{0}{1}", basePath, name));
            return full.StartsWith(root, StringComparison.Ordinal);
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Downloads every queued file into per-version temp files, lowest resource version first, and
    /// verifies each against its MD5. After each version group it records mNextVersion, then waits
    /// for the moved files. It ends in PreFinish, or in UpdateFileFailed for a download, write or
    /// repeated MD5 error.
    /// </summary>
    IEnumerator beginDown()
    {
        // The SortedDictionary orders groups by version ascending, so later versions are applied
        // after earlier ones.
        SortedDictionary<int, List<UpdateResInfo>> temp = new SortedDictionary<int, List<UpdateResInfo>>();
        Dictionary<string, UpdateResInfo>.Enumerator it = mDownLoadFileInfo.GetEnumerator();
        mCurrentProgress = 0;   //重试时从头计

        int size = 0;
        while (it.MoveNext())
        {
            int version = it.Current.Value.mVersion;
            if (!temp.ContainsKey(version))
            {
                temp[version] = new List<UpdateResInfo>();
            }

            temp[version].Add(it.Current.Value);
            size += it.Current.Value.mSize;
        }

        SortedDictionary<int, List<UpdateResInfo>>.Enumerator stet = temp.GetEnumerator();
        while (stet.MoveNext())
        {
            List<UpdateResInfo> list = stet.Current.Value;

            bool comeAgain = false;
            for (int i = 0; i < list.Count; ++i)
            {
                // The temp name strips slashes from the file name and adds the app and resource
                // version. For example "ui/main.ab" at version 7 becomes
                // "tmp/uimain.ab.~<app>_7tmp" under the document path.
                string tmpPath = string.Format("{0}tmp/{1}.~{2}_{3}tmp", Utils.GetDocumentPath(),
                                               list[i].mName.Replace("/", string.Empty), GameData.Instance.mVersion, stet.Current.Key);

                // A temp file left by an earlier attempt that already matches is counted as done,
                // so a retry resumes without downloading it again.
                if (File.Exists(tmpPath) && list[i].mMD5.Equals(HttpDownLoad.CalcFileMD5(tmpPath)))
                {
                    mCurrentProgress += list[i].mSize;
                    continue;
                }
                // Progress is rebuilt from this base each frame. A bad MD5 resets to it, so the
                // retried bytes are not counted twice.
                long progress = mCurrentProgress;

                // Escapes spaces for the request. Relative URLs are resolved against the active
                // update base URL.
                list[i].mUrl = list[i].mUrl.Replace(" ", "%20");
                if (!list[i].mUrl.Contains("://"))
                {
                    list[i].mUrl = string.Format("{0}{1}", mUpdateUrl, list[i].mUrl);
                }

                using (WWW resDownloader = new WWW(
                                            string.Format("{0}?rand={1}", list[i].mUrl, UnityEngine.Random.value.ToString()))
                   )
                {

                    // While the request runs, the file's share of progress is its size times the
                    // WWW progress. For example 0.5 of a 2000-size file adds 1000.
                    while (!resDownloader.isDone && resDownloader.error == null)
                    {
                        mCurrentProgress = progress + (long)(resDownloader.progress * list[i].mSize);
                        yield return null;
                    }
                    mCurrentProgress = progress + (long)(resDownloader.progress * list[i].mSize);
                    if (resDownloader.isDone && resDownloader.error == null)
                    {
                        if (!list[i].mMD5.Equals(HttpDownLoad.CalcFileMD5(resDownloader.bytes)))
                        {
                            mCurrentProgress = progress;
                            // An MD5 mismatch is retried once: --i repeats the same index with
                            // comeAgain set, and a second mismatch fails the update. comeAgain is
                            // reset after each file that succeeds.
                            if (comeAgain)
                            {
                                UpdateResult = Result.UpdateFileFailed;
                                yield break;
                            }
                            else
                            {
                                comeAgain = true;
                                --i;
                                continue;
                            }
                        }
                        else
                        {
                            string folder = Path.GetDirectoryName(tmpPath);
                            Directory.CreateDirectory(folder);
                            using (FileStream fs = new FileStream(tmpPath, FileMode.Create))
                            {
                                // Writes asynchronously and yields until the write completes, so
                                // the frame loop keeps running during large writes.
                                IAsyncResult asyncResult = fs.BeginWrite(resDownloader.bytes, 0, resDownloader.bytes.Length, null, null);

                                Debug.Log("Writing file: " + tmpPath);

                                while (!asyncResult.IsCompleted)
                                {
                                    yield return null;
                                }
                                try
                                {
                                    fs.EndWrite(asyncResult);
                                }
                                catch (IOException)
                                {
                                    UpdateResult = Result.UpdateFileFailed;
                                    yield break;
                                }

                                Debug.Log("Writing finished.");

                                fs.Close();
                            }
                        }
                    }
                    else
                    {
                        UnityEngine.Debug.LogFormat("Download error: {0} {1}", list[i].mUrl, resDownloader.error);
                        UpdateResult = Result.UpdateFileFailed;
                        yield break;
                    }
                }

                comeAgain = false;
            }

            // Marks this version group as downloaded. FixedUpdate then saves it to player prefs.
            // This happens before the move-and-wait loop below.
            mNextVersion = stet.Current.Key;

            yield return null;

            List<string> paths = new List<string>();
            // Waits in batches: the first batch holds six files, because the check passes when
            // count has already counted down to 0, and later batches also hold six. The final file
            // always flushes. For each path in the batch, it yields until that file no longer
            // exists.
            int count = 5;

            for (int i = 0; i < list.Count; ++i)
            {
                paths.Add(HttpDownLoad.MoveAfterDownOver(list[i].mName, stet.Current.Key));

                if (count-- == 0 || i == list.Count - 1)
                {
                    List<string>.Enumerator pet = paths.GetEnumerator();
                    while (pet.MoveNext())
                    {
                        while (File.Exists(pet.Current))
                        {
                            yield return null;
                        }
                    }

                    paths.Clear();
                    count = 5;
                }
            }

        }

        ChangeStep = Step.PreFinish;
    }

    /// <summary>
    /// Makes sure the main expansion file exists and reaches Finish. When the file is missing it
    /// starts the Play downloader and waits.
    /// </summary>
    IEnumerator FetechObb()
    {
        if (!GooglePlayDownloader.RunningOnAndroid())
        {
            Debug.LogError("Use GooglePlayDownloader only on Android device!");
            UpdateResult = Result.UpdateObbFailed;
            yield break;
        }

        string expPath = GooglePlayDownloader.GetExpansionFilePath();
        Debug.Log("expPath:" + expPath);
        if (expPath == null)
        {
            UpdateResult = Result.UpdateObbFailedNotAvailable;
        }
        else
        {
            string mainPath_ = GooglePlayDownloader.GetMainOBBPath(expPath);
            Debug.Log("mainpath:" + mainPath_);
            // The downloader is only started when the main OBB is missing. The pause flag is
            // cleared first so that only a later resume ends the wait.
            if (mainPath_ == null)
            {
                mObbResumed = false;
                GooglePlayDownloader.FetchOBB();
            }
         
            // Re-checks twice a second until the file appears or the app has resumed from the
            // downloader screen. It always waits at least once.
            do
            {
                yield return new WaitForSeconds(0.5f);
                mainPath_ = GooglePlayDownloader.GetMainOBBPath(expPath);
            } while (mainPath_ == null && !mObbResumed);

            if (mainPath_ == null)
            {
                // Back from the downloader's screen without the main OBB: cancelled or failed.
                UpdateResult = Result.UpdateObbFailed;
                yield break;
            }
            ChangeStep = Step.Finish;
        }
    }

    /// <summary>
    /// Only the resume edge matters. FetechObb treats it as the user having left the downloader
    /// screen.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        if (!paused)
        {
            mObbResumed = true;
        }
    }

    /// <summary>
    /// Gets the per-account download list and picks the row whose first tab field equals the
    /// account type. Field 1 is the package URL and must be non-empty. A fourth field, when
    /// present, is the description shown to the user. A missing row, an empty URL or a request
    /// error all give GetDownloadListFailed.
    /// </summary>
    IEnumerator getDownLoadListForPlatform()
    {
        string url = string.Format("{0}version/{2}?rand={1}", mUpdateUrl, UnityEngine.Random.value.ToString(), mDownLoadListName);

        WWW downloader = new WWW(url);

        yield return downloader;
        mDownloadDesInfo = string.Empty;
        if (downloader.error == null)
        {
            string[] infos = downloader.text.Replace("\r", string.Empty).Split('\n');
            string curacctype = GameData.Instance.accountType.ToString();

            for (int i = 0; i < infos.Length; ++i)
            {
                string[] aInfos = infos[i].Split('\t');
                if (aInfos[0].Equals(curacctype))
                {
                    if (aInfos.Length == 4)
                    {
                        mDownloadDesInfo = aInfos[3];
                    }

                    if (aInfos.Length >= 2 && !string.IsNullOrEmpty(aInfos[1]))
                    {
                        mDownLoadUrl = aInfos[1];
                        ChangeStep = Step.DownloadListReady;
                    }
                    else
                    {
                        UpdateResult = Result.GetDownloadListFailed;
                    }

                    yield break;
                }
            }

            UpdateResult = Result.GetDownloadListFailed;
        }
        else
        {
            UpdateResult = Result.GetDownloadListFailed;
        }
    }

    /// <summary>
    /// Runs every physics tick. It saves a newly completed resource version, refreshes the progress
    /// bar while no result is set, and shows the tips panel for failures and for the new-package
    /// prompt.
    /// </summary>
    void FixedUpdate()
    {
        if (mNextVersion > mCurrVersion)
        {
            mCurrVersion = mNextVersion;
            // Saved in the same "<app version>_<resource version>" form that checkUpdate parses,
            // so an interrupted update resumes from the last finished group.
            PlayerPrefs.SetString("version", string.Format("{0}_{1}",GameData.Instance.mVersion.ToLower(), mCurrVersion));
            PlayerPrefs.Save();
        }
        if (mUpdateResult == Result.None)
        {
            // Redraws only when count is 30. The countdown runs 30 down to -1 before resetting, so
            // the bar refreshes every 32 ticks.
            if (count == 30)
            {
                if (mTotalProgress != 0)
                {
                    mProgress = (float)mCurrentProgress / mTotalProgress;
                }
                else
                {
                    mProgress = 0;
                }
                if (!mSlider.gameObject.activeSelf)
                    mSlider.gameObject.SetActive(true);

                mSlider.value = mProgress;
                if (mProgress == 0) mSliderLabel.text = "Đang kiểm tra cập nhật…";
                else mSliderLabel.text = string.Format("Tiến độ: {0:N2}%", mProgress * 100);
            }
            if (count-- < 0)
            {
                count = 30;
            }

            if (mTips.activeSelf)
                mTips.SetActive(false);
        }
        else if (mUpdateResult != Result.LowVersion || mUpdateStep == Step.DownloadListReady || mUpdateStep == Step.Dolwnloading)
        {
            if (!mTips.activeSelf)
                mTips.SetActive(true);
        }

    }

    /// <summary>
    /// Called after the check finishes. On LowVersion it fetches the platform download list and
    /// returns true. Otherwise it destroys this updater object and returns false.
    /// </summary>
    public bool NeedDownLoadNewPacket()
    {
        if (UpdateResult == Result.LowVersion)
        {
            gameObject.SetActive(true);
            ChangeStep = Step.CheckDownLoadList;
        }
        else
        {
            Destroy(gameObject);
        }

        return UpdateResult == Result.LowVersion;
    }
    #endregion

    /// <summary>
    /// Writes each dictionary key on its own CRLF-terminated line as UTF-8. The values are ignored.
    /// </summary>
    private void SaveDownloadedList(Dictionary<string, int> downloaded, string path)
    {
        string content = string.Empty;

        foreach (string name in downloaded.Keys)
        {
            content += string.Format("{0}\r\n", name);
        }

        Utils.WriteFile(path, System.Text.Encoding.UTF8.GetBytes(content));
    }

    /// <summary>
    /// True once the whole flow has finished, or once a newer app package is required, since no
    /// resource update is applied then.
    /// </summary>
    public bool CheckUpdateOver()
    {
        return ChangeStep == Step.Finish || UpdateResult == Result.LowVersion;
    }

    /// <summary>
    /// Gives the name of the next state for the caller to enter: one for the new-package path,
    /// another for normal config loading. It hides the updater in both cases.
    /// </summary>
    public string ChangeState()
    {
        string nextState = string.Empty;
        if (UpdateResult == Result.LowVersion)
        {
            nextState = "LoadNtModulState";
        }
        else
        {
            nextState = "LoadCfgState";
        }

        gameObject.SetActive(false);

        return nextState;
    }

    /// <summary>
    /// Only buttons whose name starts with "okBtn" before any underscore count. The first check
    /// that matches wins: a ready download list opens the download, and each failure result re-runs
    /// the step that produced it.
    /// </summary>
    public void OnClickEvent(GameObject objChild)
    {
        string[] btnName = objChild.name.Split('_');
        if (btnName[0] == "okBtn")
        {
            if (ChangeStep == Step.DownloadListReady)
            {
                ChangeStep = Step.Dolwnloading;
            }
            else if (UpdateResult == Result.GetDownloadListFailed)
            {
                ChangeStep = Step.CheckDownLoadList;
            }
            else if (UpdateResult == Result.GetListFailed)
            {
                ChangeStep = Step.Check;
            }
            else if (UpdateResult == Result.UpdateFileFailed)
            {
                ChangeStep = Step.Update;
            }

        }
    }

    private void SetRetryBtn()
    {
        if (!mBtn.gameObject.activeSelf)
            mBtn.gameObject.SetActive(true);

        mBtn.transform.GetChild(0).GetComponent<UILabel>().text = "Thử lại";
    }

    /// <summary>
    /// State machine entry point. Assigning a step runs its side effects at once, so assigning the
    /// same step again starts its coroutine again. PreFinish moves on to the OBB fetch or straight
    /// to Finish.
    /// </summary>
    Step ChangeStep
    {
        get
        {
            return mUpdateStep;
        }
        set
        {
            mUpdateStep = value;
            if (mUpdateStep == Step.PreFinish)
            {
                if (mUseObb)
                {
                    StartCoroutine(FetechObb());
                }
                else
                {
                    ChangeStep = Step.Finish;
                }

            }
            else if (mUpdateStep == Step.Finish)
            {
                // Reloads the MD5 data after files are applied, then starts game initialisation.
                HttpDownLoad.LoadMD5();
                GameInit.instance.InitData();
            }
            else if (mUpdateStep == Step.DownloadListReady)
            {
                // Without a download URL the button is hidden and the user cannot continue.
                // Otherwise it becomes the download button, and the result is forced to LowVersion
                // so the tips panel shows.
                if (string.IsNullOrEmpty(mDownLoadUrl))
                {
                    mBtn.gameObject.SetActive(false);
                }
                else
                {
                    mBtn.transform.GetChild(0).GetComponent<UILabel>().text = "Tải";
                }

                if (UpdateResult != Result.LowVersion)
                {
                    UpdateResult = Result.LowVersion;
                }
                if (!string.IsNullOrEmpty(mDownloadDesInfo))
                {

                    mContent.text = mDownloadDesInfo;
                }
            }
            else if (mUpdateStep == Step.Check)
            {
                // Each step that starts a coroutine first resets the result to None. This hides
                // the tips panel and restarts progress display for the retry.
                UpdateResult = Result.None;
                StartCoroutine(checkUpdate());
            }
            else if (mUpdateStep == Step.Update)
            {
                UpdateResult = Result.None;
                StartCoroutine(beginDown());
            }
            else if (mUpdateStep == Step.CheckDownLoadList)
            {
                UpdateResult = Result.None;
                StartCoroutine(getDownLoadListForPlatform());
            }
            else if (mUpdateStep == Step.Dolwnloading)
            {
                // The download URL may contain {0}, {1} and {2} placeholders, which receive the
                // device id, device name and model.
                Application.OpenURL(string.Format(mDownLoadUrl, SystemInfo.deviceUniqueIdentifier, SystemInfo.deviceName, SystemInfo.deviceModel));
                mContent.text = "Sau khi tải xong hãy cài đặt thủ công, sau đó vào lại game.";
                mBtn.gameObject.SetActive(false);
            }

        }
    }

    /// <summary>
    /// Assigning a result updates the status text. LowVersion also starts game initialisation. Each
    /// failure shows the retry button, and GetListFailed also moves to the next fallback update
    /// URL.
    /// </summary>
    Result UpdateResult
    {
        get
        {
            return mUpdateResult;
        }
        set
        {
            mUpdateResult = value;

            if (mUpdateResult == Result.None)
            {

            }
            else if (mUpdateResult == Result.LowVersion)
            {
                mContent.text = "Có bản mới, nhấp update.";
                GameInit.instance.InitData();
            }
            else if (mUpdateResult == Result.GetListFailed)
            {
                mContent.text = "Nhận danh sách cập nhật thất bại.";
                // Each list failure uses up one fallback URL. When none remain, the retry uses the
                // current URL again.
                if (mUpdateUrls.Count > 0)
                {
                    mUpdateUrl = mUpdateUrls[0];
                    mUpdateUrls.RemoveAt(0);
                }
                SetRetryBtn();
            }
            else if (mUpdateResult == Result.UpdateFileFailed)
            {
                mContent.text = "Cập nhật thất bại.";
                SetRetryBtn();
            } 
            else if (mUpdateResult == Result.GetDownloadListFailed)
            {
                mContent.text = "Nhận danh sách tải thất bại, hãy liên hệ CSKH";
                SetRetryBtn();
            }
        }
    }
}

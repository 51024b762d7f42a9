/*
 * Runs the startup update screen. CheckUpdate either finishes at once in local-resource mode or
 * passes callbacks to the AutoUpdateMgr singleton, which then reports progress through
 * OnStateChanged, failures through OnError and the pending download size through
 * OnConfirmDownLoad. Those callbacks drive the labels, the slider, a confirm dialog (mTips with
 * mBtn) and a retry box. mOnConfirm holds whichever action the confirm button runs next. Once
 * resources are done, FetechObb handles the Android expansion file before
 * GameInit.instance.InitData is called. CheckUpdateOver, NeedDownLoadNewPacket and ChangeState
 * then let the caller see the outcome, fetch a new package address if needed, and pick the next
 * state name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EvtaRen;

public class MXUpdater : MonoBehaviour {

    /// <summary>
    /// mUpdateResult holds one of these; CheckUpdateOver treats only Finished and hasNewVer as a
    /// completed check, so the OBB failure values leave it incomplete.
    /// </summary>
    public enum UpdateResult {
        None,
        UpdateSelfResFailed,
        UpdateObbFailed,
        UpdateObbFailedNotAvailable,
        hasNewVer,
        Finished,
       
        Count
    }
    private UpdateResult mUpdateResult;

    public GameObject mRetryMsgBox;
    public UILabel mtxtRetryNow;
    public UILabel mtxtRetryCancel;
    public UILabel mtxtRetryInfo;

    public GameObject mTips;
    public UILabel mContent;
    public UIButton mBtn;
    public UILabel mSliderLabel;
    public UISlider mSlider;
    public UILabel txtLoadingStatus;

    public bool isUseLocalResource;

     /// <summary>
     /// Cleared by UpdateObbSetting when no ObbInfo entry matches mPackageName; when false,
     /// FetechObb skips the expansion step.
     /// </summary>
     public bool mUseObb = true;
    /// <summary>
    /// With the default 3, RetryLater starts the countdown retry after the first and second counted
    /// failures (1 and 2 are below 3), and from the third on only shows the box for a manual retry.
    /// </summary>
    public int m_maxErrCount = 3;
    public enum PackageName
	{
		UNKNOWN = 0,
		GFSLGP = 1,
		GFSLTEST = 2,
		GFSLHK = 3,
	}
    /// <summary>
    /// Pairs a package name with the Base64 string handed to GooglePlayDownloaderBase64 when that
    /// name matches mPackageName.
    /// </summary>
    [System.Serializable]
    public class ObbInfo
    {
        public PackageName mPackageName;
         public string mBase64;
    }
	 public PackageName mPackageName;
    public List<ObbInfo> mObbInfo;
    private string mPackageUrl = string.Empty;
	/// <summary>
	/// Used as a format string whose {0} is replaced by a newline in GetNewPackageUrlFinish.
	/// </summary>
	private string mDownloadDesInfo = string.Empty;
	/// <summary>
	/// Address from the "lan" line of the downloaded list, used when no channel-specific URL was
	/// found.
	/// </summary>
	private string mNullUrl = string.Empty;
    /// <summary>
    /// Reset to zero when the update finishes; while above zero, OnConfirmDownLoad confirms
    /// downloads without prompting.
    /// </summary>
    private int m_ErrCount;
    /// <summary>
    /// Handle to the countdown coroutine, kept so the retry buttons can stop it before restarting
    /// or quitting.
    /// </summary>
    private Coroutine mAutoRetry;
    /// <summary>
    /// Set when the app resumes; it ends FetechObb's polling loop.
    /// </summary>
    private bool mObbResumed = false;

    /// <summary>
    /// Single pending action for the confirm button; OnClickOk calls it with true and then clears
    /// it.
    /// </summary>
    System.Action<bool> mOnConfirm;
    /// <summary>
    /// OBB settings are resolved here, before any update round, so FetechObb later sees the final
    /// mUseObb.
    /// </summary>
    void Awake()
    {
        UpdateObbSetting();
    }

    /// <summary>
    /// Also used for every retry, so it resets the slider, dialogs and result each time before
    /// starting a new round.
    /// </summary>
    public void CheckUpdate()
    {
        mSliderLabel.text = string.Empty;
        mSlider.value = 0f;
        mTips.SetActive(false);
        mRetryMsgBox.SetActive(false);
        mtxtRetryCancel.text = "Hủy và thoát";
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
        GameInit.instance.UseLocalResource = isUseLocalResource;

        gameObject.SetActive(true);
        mUpdateResult = UpdateResult.None;

        // Local mode skips AutoUpdateMgr and the OBB step entirely and goes straight to data
        // initialisation.
        if (isUseLocalResource)
        {
            mUpdateResult = UpdateResult.Finished;
            GameInit.instance.InitData();
            return;
        }
        Singleton<AutoUpdateMgr>.Instance.CheckUpdate(OnStateChanged, OnError, VersionMgr.onlineVersionType, VersionMgr.base_res_group, OnConfirmDownLoad);
    }

    /// <summary>
    /// The first entry whose package name matches wins. With mUseObb set, a null mObbInfo list
    /// would throw here.
    /// </summary>
    void UpdateObbSetting()
    {
        if (mUseObb)
		{
            bool found = false;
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
                Debug.LogError(string.Format("please config base64 for {0}",mPackageName));
            }
		}
        
        // Whether OBB was configured off or no entry matched, the package name ends up as UNKNOWN.
        if (!mUseObb)
        {
            mPackageName = PackageName.UNKNOWN;
        }
    }

    void OnStateChanged(AutoUpdateMgr.enUpdateState st, string info)
    {
        switch (st)
        {
            case AutoUpdateMgr.enUpdateState.checkUpdateList:
                if (VersionMgr.Instance.isFobidIOS())
                    txtLoadingStatus.text = string.Format("Kiểm tra danh sách cập nhật");
                else
                    txtLoadingStatus.text = string.Format("Kiểm tra danh sách cập nhật");
                break;
            case AutoUpdateMgr.enUpdateState.checkVersion:
                if (VersionMgr.Instance.isFobidIOS())
                    txtLoadingStatus.text = string.Format("So sánh phiên bản");
                else
                    txtLoadingStatus.text = string.Format("So sánh phiên bản");
                break;

            case AutoUpdateMgr.enUpdateState.downloadRes:
                if (!mSlider.gameObject.activeSelf)
                {
                    mSlider.gameObject.SetActive(true);
                }
                // info is split on commas, with current bytes at index 1 and total at index 2; for
                // example ",512,2048" gives 0.25 and "Tiến độ: 25.00%".
                string[] sts = info.Split(',');
                long current, total;
                sts[1].TryParse(out current);
                sts[2].TryParse(out total);
                // A zero total shows 0 rather than dividing by zero.
                float v = total==0? 0 : current / (float)total;
                mSlider.value = v;
                txtLoadingStatus.text = string.Empty;
                mSliderLabel.text = string.Format("Tiến độ: {0:N2}%", v * 100);
                break;

            case AutoUpdateMgr.enUpdateState.loadLocalVersion:
                txtLoadingStatus.text = string.Format("Tải thông tin phiên bản cache");
                break;

            case AutoUpdateMgr.enUpdateState.loadOrgResList:
                txtLoadingStatus.text = string.Format("Đọc danh sách tài nguyên ban đầu");
                break;

            case AutoUpdateMgr.enUpdateState.loadOrgVersion:
                txtLoadingStatus.text = string.Format("Đọc thông tin phiên bản ban đầu");
                break;

            case AutoUpdateMgr.enUpdateState.loadRemoteResList:
                txtLoadingStatus.text = string.Format("Tải danh sách cập nhật server");
                break;

            case AutoUpdateMgr.enUpdateState.loadRemoteVersion:
                txtLoadingStatus.text = string.Format("Tải thông tin phiên bản server");
                break;
            // mUpdateResult is not set here; FetechObb sets it after the expansion file step.
            case AutoUpdateMgr.enUpdateState.finished:
                {
                    if (VersionMgr.Instance.isFobidIOS())
                        txtLoadingStatus.text = string.Format("Cập nhật hoàn thành");
                    else
                        txtLoadingStatus.text = string.Format("Cập nhật hoàn thành");
                    m_ErrCount = 0;
                    mSlider.gameObject.SetActive(false);
                    StartCoroutine(FetechObb());
                    break;
                }
            case AutoUpdateMgr.enUpdateState.getPackageUrl:
                txtLoadingStatus.text = "Nhận địa chỉ cập nhật";
                break;
            // Raised by StartGetPackageUrl itself once the address list has been parsed.
            case AutoUpdateMgr.enUpdateState.getPackageUrlFinished:
                {
                    txtLoadingStatus.text = string.Empty;
                    GetNewPackageUrlFinish();
                }
                break;
            // Any other state is shown in the slider label and logged.
            default:
                mSliderLabel.text = st.ToString();
                Debug.LogError("???" + st.ToString());
                break;
        }
    }

	/// <summary>
	/// The first failure on the primary URL switches AutoUpdateMgr to its backup URL and restarts
	/// at once without counting an error. Once the backup is in use, failures go to RetryLater,
	/// because this method never clears the flag.
	/// </summary>
	private void DoRetry()
	{
        if (Singleton<AutoUpdateMgr>.Instance.m_useBackupUrl == false)
        {
            Singleton<AutoUpdateMgr>.Instance.m_useBackupUrl = true;
            CheckUpdate();
        }
        else
        {
		    RetryLater();
        }
	}

	/// <summary>
	/// Every call counts one failure, even when only the manual retry box is shown.
	/// </summary>
	private void RetryLater()
	{
		m_ErrCount++;
        if(m_ErrCount < m_maxErrCount)
        {
             mRetryMsgBox.SetActive(true);
            mAutoRetry = StartCoroutine(AutoStartUpdate());
            mtxtRetryNow.text = "Thử lại ngay";
        }
        else
        {
            mtxtRetryNow.text = "Thử lại";
            mRetryMsgBox.SetActive(true);
        }
	}

   /// <summary>
   /// Stops a pending countdown so it cannot start a second CheckUpdate after this one.
   /// </summary>
   public void OnClickRetryNow()
   {
		mRetryMsgBox.SetActive(false);
       if (mAutoRetry != null) StopCoroutine(mAutoRetry);
       mAutoRetry = null;
        CheckUpdate();
   }

   public void OnClickCancelRetry()
   {
        mRetryMsgBox.SetActive(false);
       if (mAutoRetry != null) StopCoroutine(mAutoRetry);
       mAutoRetry = null;
       Debug.LogError("exit to do??");
       Application.Quit();
   }

   /// <summary>
   /// Shows 5, 4, 3, 2, 1 at one-second intervals. mAutoRetry is cleared first so that
   /// OnClickRetryNow does not try to stop the coroutine that is calling it.
   /// </summary>
   IEnumerator AutoStartUpdate()
   {
       int seconds = 5;
       while (seconds > 0)
       {
           txtLoadingStatus.text = string.Format("{0} giây sau tự động tải lại", seconds);
           yield return new WaitForSeconds(1);
           seconds--;
       }
       mAutoRetry = null;
       OnClickRetryNow();
   }

    /// <summary>
    /// The slider is hidden after every error code, including ones that only change the status
    /// text.
    /// </summary>
    void OnError(AutoUpdateMgr.enUpdateErrCode err, string info)
    {
        switch (err)
        {
            case AutoUpdateMgr.enUpdateErrCode.downLoadError:
                txtLoadingStatus.text = string.Format("Tải thất bại:" + info);
                mtxtRetryInfo.text = "Tải tài nguyên hoặc xác thực thất bại";
                RetryLater();
                break;

            // A newer version is reported as an error code, but it completes the check: the result
            // becomes hasNewVer and initialisation proceeds.
            case AutoUpdateMgr.enUpdateErrCode.hasNewVer:
                txtLoadingStatus.text = string.Format("Cần tải lại phiên bản mới nhất:" + info);
                mUpdateResult = UpdateResult.hasNewVer;
                GameInit.instance.InitData();
                break;

            // This failure is ignored with no message and no retry.
            case AutoUpdateMgr.enUpdateErrCode.loadLocalVersionFailed:
                break;

            case AutoUpdateMgr.enUpdateErrCode.loadOrgResListFailed:
                txtLoadingStatus.text = string.Format("Lấy thông tin danh sách tài nguyên ban đầu thất bại");
                Debug.LogError(info);
                break;

            case AutoUpdateMgr.enUpdateErrCode.loadOrgVersionFailed:
                txtLoadingStatus.text = string.Format("Đọc thông tin phiên bản gốc thất bại");
                Debug.LogError(info);
                break;

            case AutoUpdateMgr.enUpdateErrCode.loadRemoteVersionFailed:
                txtLoadingStatus.text = string.Format("Đọc thông tin phiên bản server thất bại");
                mtxtRetryInfo.text = "Ngắt kết nối, vui lòng kiểm tra lại mạng";
                DoRetry();
                Debug.LogError(info);
                break;

            case AutoUpdateMgr.enUpdateErrCode.loadRemoteUpdateListFailed:
                txtLoadingStatus.text = string.Format("Đọc danh sách cập nhật server thất bại");
                DoRetry();
                break;

		    // Raised by StartGetPackageUrl when the request fails; it shows the confirm dialog set
		    // up for a retry.
		    case AutoUpdateMgr.enUpdateErrCode.getPackageUrlFailed:
                RetryGetNewPackageUrl();
                txtLoadingStatus.text = string.Empty;
                break;
            default:
                Debug.LogError("???:" + err.ToString() + ":" + info);
                break;
        }
        mSlider.gameObject.SetActive(false);
    }

    /// <summary>
    /// During retries (m_ErrCount above zero) the download is confirmed at once. Otherwise the size
    /// is shown in MB, for example 5242880 bytes as 5.00MB, and the callback waits in mOnConfirm
    /// for OnClickOk, which always passes true.
    /// </summary>
    private void OnConfirmDownLoad(long bytesSize, System.Action<bool> callback)
    {
        if (m_ErrCount > 0)
        {
            callback(true);
            return;
        }
        string netdes = string.Empty;
		switch(Application.internetReachability)
		{
			case NetworkReachability.NotReachable:
				netdes = "Chưa liên kết được mạng\n";
				break;
			case NetworkReachability.ReachableViaCarrierDataNetwork:
				netdes = "Hiện đang liên kết mạng cho tư liệu\n";
				break;
			case NetworkReachability.ReachableViaLocalAreaNetwork:
				netdes = "Hiện là wifi hoặc mạng có dây\n";
				break;
		}
        // {1:F} formats with two decimals by default.
        mContent.text = string.Format("{0} có [b]{1:F}MB[/b] tài nguyên cập nhật\n", netdes, bytesSize / (1024.0 * 1024));
		mOnConfirm = callback;
        mTips.SetActive(true);
    }

    void RetryGetNewPackageUrl()
    {
        UILabel label = mBtn.GetComponentInChildren<UILabel>(true);
        label.text = "Thử lại";
        mContent.text = "Nhận gói cập nhật thất bại, hãy thử lại";
        mTips.SetActive(true);
        // OnClickOk will call this with true, so the retry request passes true to GeResUrl.
        mOnConfirm = OnRetryGetPackageUrl;
    }

    /// <summary>
    /// The object is reactivated first because ChangeState may have deactivated it, and Unity
    /// cannot start a coroutine on an inactive object.
    /// </summary>
    private void GetNewPackageUrl()
    {
        gameObject.SetActive(true);
        StartCoroutine(StartGetPackageUrl());
    }

    void GetNewPackageUrlFinish()
    {
        UILabel label = mBtn.GetComponentInChildren<UILabel>(true);
        mContent.text = string.Format(mDownloadDesInfo, "\n");
        // With no channel URL, the button is offered only if a "lan" URL exists; otherwise it is
        // hidden and the dialog just shows the message.
        if (string.IsNullOrEmpty(mPackageUrl))
        {
            if (string.IsNullOrEmpty(mContent.text))
            {
                mContent.text = "Không tìm thấy địa chỉ cập nhật tương ứng, hãy liên hệ CSKH";
            }
            if (!string.IsNullOrEmpty(mNullUrl))
            {
                mBtn.gameObject.SetActive(true);
                mOnConfirm = OnDownloadPackage;
                label.text = "Đến";
			}
			else
			{
				mBtn.gameObject.SetActive(false);
			}
        }
        else
        {
            label.text = "Tải";
            if (string.IsNullOrEmpty(mContent.text))
            {
                mContent.text = "Có bản mới, nhấp update.";
            }
            mBtn.gameObject.SetActive(true);
            mOnConfirm = OnDownloadPackage;
        }
        mTips.SetActive(true);
    }

    void OnRetryGetPackageUrl(bool retry)
    {
        StartCoroutine(StartGetPackageUrl(retry));
        mSlider.gameObject.SetActive(false);
    }

    /// <summary>
    /// The channel URL takes priority over the "lan" URL, and only the channel case hides the
    /// button afterwards.
    /// </summary>
    void OnDownloadPackage(bool isOk)
    {
        if (!string.IsNullOrEmpty(mPackageUrl))
        {
            Application.OpenURL(mPackageUrl);
            mContent.text = "Sau khi tải xong\nhãy cài lại game";
            mBtn.gameObject.SetActive(false);
        }
        else if (!string.IsNullOrEmpty(mNullUrl))
        {
            Application.OpenURL(mNullUrl);
        }
        mSlider.gameObject.SetActive(false);
        mTips.SetActive(true);
    }

    IEnumerator StartGetPackageUrl(bool retry = false)
    {
        OnStateChanged(AutoUpdateMgr.enUpdateState.getPackageUrl, string.Empty);
        string url = VersionMgr.Instance.GeResUrl(VersionMgr.onlineVersionType, retry);
        string fileName = "downloadurlinfo.txt";
        // The tick count makes every request URL distinct, so a cached copy of the list is not
        // returned.
        WWW www = new WWW(string.Format("{0}{1}?rand={2}", url, fileName, System.DateTime.Now.Ticks));
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
			Debug.LogErrorFormat("channelCode : {0}", GameData.Instance.channelCode);
            string s = System.Text.Encoding.UTF8.GetString(www.bytes);
            // Each line is tab-separated as key, URL, description; for example, with channelCode
            // "abc", the line "abc\tU\tD" sets mPackageUrl to U and mDownloadDesInfo to D.
            string[] sList = s.Split('\n');
            string lanDesInfo = string.Empty;
            for (int i = 0; i < sList.Length; i++)
            {
                string[] infos = sList[i].Split('\t');
                // A matching channel line stops the scan, so a "lan" line that comes after it is
                // never read.
                if (!string.IsNullOrEmpty(infos[0]) && infos[0].Equals(GameData.Instance.channelCode))
                {
                    if(infos.Length > 1) mPackageUrl = infos[1];
                    if(infos.Length > 2) mDownloadDesInfo = infos[2];
                    break;
                }

                if (infos[0].Equals("lan"))
                {
                    if(infos.Length > 1) mNullUrl = infos[1];
                    if(infos.Length > 2) lanDesInfo = infos[2];
                }
            }
            // The "lan" description is used only when the channel supplied neither a URL nor a
            // description.
            if (string.IsNullOrEmpty(mPackageUrl) && string.IsNullOrEmpty(mDownloadDesInfo))
            {
                mDownloadDesInfo = lanDesInfo;
            }
            OnStateChanged(AutoUpdateMgr.enUpdateState.getPackageUrlFinished, string.Empty);
        }
        else
        {
            OnError(AutoUpdateMgr.enUpdateErrCode.getPackageUrlFailed, string.Empty);
        }
    }

    /// <summary>
    /// Without a pending action, the button only hides the dialog.
    /// </summary>
    public void OnClickOk()
    {
        mTips.SetActive(false);
        if (mOnConfirm != null)
        {
            mSlider.gameObject.SetActive(true);
            mOnConfirm(true);
            mOnConfirm = null;
        }
    }

    public bool CheckUpdateOver()
    {
        return mUpdateResult == UpdateResult.Finished || mUpdateResult == UpdateResult.hasNewVer;
    }

    /// <summary>
    /// Has side effects: without a new version it destroys this object; with one it starts fetching
    /// the package address.
    /// </summary>
    public bool NeedDownLoadNewPacket()
    {
        bool need = mUpdateResult == UpdateResult.hasNewVer;
        if (!need)
        {
            GameObject.Destroy(this.gameObject);
        }
        else
        {
            GetNewPackageUrl();
        }
        return need;
    }

    /// <summary>
    /// Hides the screen and returns the name of the next state, chosen by whether a newer version
    /// was found.
    /// </summary>
    public string ChangeState()
    {
        string stateName = string.Empty;
        if (mUpdateResult == UpdateResult.hasNewVer)
        {
            stateName = "LoadNtModulState";
        }
        else
        {
            stateName = "LoadCfgState";
        }
        gameObject.SetActive(false);
        return stateName;
    }

    void OnApplicationPause(bool paused)
    {
        if (!paused)
        {
            mObbResumed = true;
        }
    }

    /// <summary>
    /// Only the mUseObb-off path and a found main OBB reach InitData. Running off Android, or a
    /// null expansion path, leaves a failure result without initialising.
    /// </summary>
    IEnumerator FetechObb()
    {
        if (!mUseObb)
		{
			mUpdateResult = UpdateResult.Finished;
			GameInit.instance.InitData();
            yield break;
		}
        if (!GooglePlayDownloader.RunningOnAndroid())
        {
            Debug.LogError("Use GooglePlayDownloader only on Android device!");
            mUpdateResult = UpdateResult.UpdateObbFailed;
            yield break;
        }

        string expPath = GooglePlayDownloader.GetExpansionFilePath();
        Debug.Log("expPath:" + expPath);
        if (expPath == null)
        {
            mUpdateResult = UpdateResult.UpdateObbFailedNotAvailable;
        }
        else
        {
            string mainPath_ = GooglePlayDownloader.GetMainOBBPath(expPath);
            Debug.Log("mainpath:" + mainPath_);
            if (mainPath_ == null)
            { 
                // Downloads only when the main OBB is absent; the loop below then polls every 0.5
                // seconds until it appears or the game comes back from the downloader's screen.
                mObbResumed = false;
                GooglePlayDownloader.FetchOBB();
            }
            // The loop runs at least once, so an already present main OBB still waits half a
            // second.
            do
            {
                yield return new WaitForSeconds(0.5f);
                mainPath_ = GooglePlayDownloader.GetMainOBBPath(expPath);
            } while (mainPath_ == null && !mObbResumed);
            if (mainPath_ == null)
            {
                // Back without the main OBB: the download was cancelled or failed.
                mUpdateResult = UpdateResult.UpdateObbFailed;
                yield break;
            }
            mUpdateResult = UpdateResult.Finished;
            GameInit.instance.InitData();
        }
    }
}

// placeholder, filled by the patch-update work
using System;

namespace EvtaRen
{
    public class AutoUpdateMgr : Singleton<AutoUpdateMgr>
    {
        public enum enUpdateState { loadLocalVersion, loadOrgVersion, loadOrgResList, loadRemoteVersion, checkVersion, loadRemoteResList, checkUpdateList, downloadRes, finished, getPackageUrl, getPackageUrlFinished }
        public enum enUpdateErrCode { loadLocalVersionFailed, loadOrgVersionFailed, loadOrgResListFailed, loadRemoteVersionFailed, loadRemoteUpdateListFailed, downLoadError, hasNewVer, getPackageUrlFailed }
        public bool m_useBackupUrl = false;
        public void CheckUpdate(Action<enUpdateState, string> onState, Action<enUpdateErrCode, string> onError, string versionType, string group, Action<long, Action<bool>> onConfirm) { }
    }
}

/*
 * Runs an update check as a chain of steps, and each step starts the next one from the callback of
 * its load. The chain loads the local and package versions, the package resource list and any
 * stored patch list, then the remote version. It compares the versions, loads the remote list,
 * picks the changed files and asks for confirmation. It downloads those files one by one and
 * finally writes the patch list and then the version. Every step is reported through onState, and
 * a failure reports through onError and stops the chain, except when the local version is missing.
 * The static c_updatelist.gInfoList holds the patch list between the steps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace EvtaRen
{
    //自动更新：比对版本和资源列表，下载有变化的资源到持久化目录
    public class AutoUpdateMgr : Singleton<AutoUpdateMgr>
    {
        public enum enUpdateState { loadLocalVersion, loadOrgVersion, loadOrgResList, loadRemoteVersion, checkVersion, loadRemoteResList, checkUpdateList, downloadRes, finished, getPackageUrl, getPackageUrlFinished }
        public enum enUpdateErrCode { loadLocalVersionFailed, loadOrgVersionFailed, loadOrgResListFailed, loadRemoteVersionFailed, loadRemoteUpdateListFailed, downLoadError, hasNewVer, getPackageUrlFailed }

        /// <summary>
        /// Read at each LoadRemoteVersion, so setting it before a retry of CheckUpdate switches
        /// every remote load to the backup address.
        /// </summary>
        public bool m_useBackupUrl = false;    //使用备份地址

        private Action<enUpdateState, string> m_onState;
        private Action<enUpdateErrCode, string> m_onError;
        /// <summary>
        /// Receives the total download size and a reply callback. Replying true starts the
        /// downloads. Replying false stops the chain with no further state or error.
        /// </summary>
        private Action<long, Action<bool>> m_onConfirm;
        private string m_versionType;
        private string m_group;
        private string m_orgVersion;       //包内客户端版本
        private string m_curVersion;       //当前资源版本：持久化目录的，没有则包内的
        private string m_remoteVersion;
        private string m_resUrl;           //本次的资源地址
        /// <summary>
        /// Maps abname to md5 from the package's own list, and decides which remote entries need no
        /// patch at all.
        /// </summary>
        private Dictionary<string, string> m_orgMd5 = new Dictionary<string, string>();
        private List<c_updatelist> m_downList = new List<c_updatelist>();
        private long m_totalSize;
        private long m_doneSize;

        //每次调用（包括失败后重试）都从第 1 步开始
        public void CheckUpdate(Action<enUpdateState, string> onState, Action<enUpdateErrCode, string> onError, string versionType, string group, Action<long, Action<bool>> onConfirm)
        {
            m_onState = onState;
            m_onError = onError;
            m_onConfirm = onConfirm;
            m_versionType = versionType;
            m_group = group;

            SetState(enUpdateState.loadLocalVersion, string.Empty);
            // Root folder of this version type's patches, which holds the local version file, the
            // patch list and the downloaded files.
            string path = GlobalPath.GetPatchSavePath(versionType, string.Empty);
            VersionMgr.Instance.LoadVersion(versionType, path, () =>
            {
                VersionMgr.Instance.GetVersion(m_group, out m_curVersion);
                LoadOrgVersion();
            }, () =>
            {
                //首次启动没有，继续
                m_curVersion = string.Empty;
                // Reported, but the chain goes on, so an onError handler must not treat
                // loadLocalVersionFailed as fatal, since it happens on every first start.
                Error(enUpdateErrCode.loadLocalVersionFailed, path);
                LoadOrgVersion();
            });
        }

        private void LoadOrgVersion()
        {
            SetState(enUpdateState.loadOrgVersion, string.Empty);
            VersionMgr.Instance.LoadVersion(m_versionType, Application.streamingAssetsPath, () =>
            {
                m_orgVersion = VersionMgr.Instance.GetVersion();
                // With no local version, the current version falls back to the package's version
                // for this group.
                if (string.IsNullOrEmpty(m_curVersion))
                    VersionMgr.Instance.GetVersion(m_group, out m_curVersion);
                LoadOrgResList();
            }, () => Error(enUpdateErrCode.loadOrgVersionFailed, Application.streamingAssetsPath));
        }

        private void LoadOrgResList()
        {
            SetState(enUpdateState.loadOrgResList, string.Empty);
            c_updatelist.Clear();
            string org = Application.streamingAssetsPath + "/" + VersionMgr.res_list_name;
            LoadText(org, (text) =>
            {
                if (text == null)
                {
                    Error(enUpdateErrCode.loadOrgResListFailed, org);
                    return;
                }
                m_orgMd5.Clear();
                // ReadList leaves gInfoList as it was. When an abname appears twice, its last md5
                // wins.
                foreach (var p in ReadList(text))
                    m_orgMd5[p.abname] = p.md5;

                //以前更新写下的列表，留在 gInfoList 中
                string patch = GlobalPath.GetPatchSavePath(m_versionType, VersionMgr.res_list_name);
                // No stored list, as on a first update, means every resource is still read from
                // the package.
                if (!File.Exists(patch))
                {
                    LoadRemoteVersion();
                    return;
                }
                LoadText(patch, (t) =>
                {
                    // A stored list that cannot be read is skipped as if it were absent.
                    if (t != null)
                        c_updatelist.Serialize(new Table(t));
                    LoadRemoteVersion();
                });
            });
        }

        private void LoadRemoteVersion()
        {
            SetState(enUpdateState.loadRemoteVersion, string.Empty);
            // The returned address is used as a direct prefix for the version file, for the
            // resource list and for every abname downloaded in this run.
            m_resUrl = VersionMgr.Instance.GeResUrl(m_versionType, m_useBackupUrl);
            VersionMgr.Instance.LoadVersion(m_versionType, m_resUrl, CheckVersion,
                () => Error(enUpdateErrCode.loadRemoteVersionFailed, m_resUrl + VersionMgr.version_cfg_name));
        }

        private void CheckVersion()
        {
            SetState(enUpdateState.checkVersion, string.Empty);
            m_remoteVersion = VersionMgr.Instance.GetVersion();
            int remote = VersionMgr.str2IntVersion(m_remoteVersion);
            //前两位比包内高：需要新的客户端
            if (remote / 100 > VersionMgr.str2IntVersion(m_orgVersion) / 100)
            {
                Error(enUpdateErrCode.hasNewVer, m_remoteVersion);
                return;
            }
            // If the remote version equals the current one, the check finishes without reading the
            // remote list.
            if (remote == VersionMgr.str2IntVersion(m_curVersion))
            {
                SetState(enUpdateState.finished, string.Empty);
                return;
            }
            //强制清空本地资源：补丁全部重下，其余读包内
            if (VersionMgr.Instance.IsCleanRes())
            {
                string dir = GlobalPath.GetPatchSavePath(m_versionType, string.Empty);
                if (Directory.Exists(dir))
                    Directory.Delete(dir, true);
                c_updatelist.Clear();
            }
            SetState(enUpdateState.loadRemoteResList, string.Empty);
            string url = m_resUrl + VersionMgr.res_list_name;
            LoadText(url, (text) =>
            {
                if (text == null)
                    Error(enUpdateErrCode.loadRemoteUpdateListFailed, url);
                else
                    CheckUpdateList(ReadList(text));
            });
        }

        /// <summary>
        /// Entries of other groups are skipped. A file whose stored patch has the same md5 and is
        /// still on disk is kept. A file matching the package is dropped from the patch list, so
        /// the package copy is used. Everything else is queued for download and its size added to
        /// the total.
        /// </summary>
        private void CheckUpdateList(List<c_updatelist> remote)
        {
            SetState(enUpdateState.checkUpdateList, string.Empty);
            m_downList.Clear();
            m_totalSize = 0;
            m_doneSize = 0;
            foreach (var r in remote)
            {
                if (r.group != m_group)
                    continue;
                c_updatelist p;
                string md5;
                // Same never matches an empty md5, so a remote entry without one is always
                // downloaded.
                if (c_updatelist.TryGetThis(out p, r.abname) && Same(p.md5, r.md5) && File.Exists(GlobalPath.GetPatchSavePath(m_versionType, r.abname)))
                    continue;
                if (m_orgMd5.TryGetValue(r.abname, out md5) && Same(md5, r.md5))
                {
                    c_updatelist.RemoveThis(r.abname);    //与包内一致，不再用补丁
                    continue;
                }
                m_downList.Add(r);
                m_totalSize += r.size;
            }
            // With nothing to download, the list and version are still saved. This keeps the
            // removals made above and records the new version without asking for confirmation.
            if (m_downList.Count == 0)
                SavePatch();
            else
                m_onConfirm(m_totalSize, (ok) => { if (ok) DownLoad(0); });
        }

        //一次下载一个，完成后下一个
        private void DownLoad(int idx)
        {
            // Past the last index, every file has downloaded and passed its check, so only then
            // are the list and version written.
            if (idx >= m_downList.Count)
            {
                SavePatch();
                return;
            }
            var r = m_downList[idx];
            string path = GlobalPath.GetPatchSavePath(m_versionType, r.abname);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Progress reports this file's received bytes added to the sizes of the files already
            // finished.
            DownLoadMgr.Instance.AddTask(m_resUrl + r.abname, path, (task, e) => Progress(r.abname, e.BytesReceived), (ok, task) =>
            {
                // A failed or mismatching file is deleted and the chain stops. The list and
                // version are written only by SavePatch, so a retry compares against the old list
                // and downloads the finished files again.
                if (!ok || !Same(HttpDownLoad.CalcFileMD5(path), r.md5))
                {
                    File.Delete(path);
                    Error(enUpdateErrCode.downLoadError, r.abname);
                    return;
                }
                m_doneSize += r.size;
                Progress(r.abname, 0);
                DownLoad(idx + 1);
            });
        }

        //补丁列表写到持久化目录，版本号最后保存
        private void SavePatch()
        {
            foreach (var r in m_downList)
            {
                c_updatelist.RemoveThis(r.abname);
                c_updatelist.gInfoList.Add(r);
            }
            string dir = GlobalPath.GetPatchSavePath(m_versionType, string.Empty);
            Directory.CreateDirectory(dir);
            File.WriteAllText(dir + VersionMgr.res_list_name, c_updatelist.Deserialize());
            VersionMgr.Instance.SetPlatformVersion(m_group, m_remoteVersion, true);
            VersionMgr.Instance.SaveVersion(dir);
            SetState(enUpdateState.finished, string.Empty);
        }

        private void Progress(string name, long bytes)
        {
            // The info has the form "name,done,total", for example "ui.ab,1500,4000".
            SetState(enUpdateState.downloadRes, string.Format("{0},{1},{2}", name, m_doneSize + bytes, m_totalSize));
        }

        private void LoadText(string path, Action<string> complete)
        {
            // Any load error becomes null, and every caller treats null as a failed step.
            var loader = GlobalFun.LoadFile(m_versionType, path, (www) => complete(www.error == null ? www.text : null));
            MonoSingleton<CoroutineProcessor>.Instance.StartCoroutine(loader);
        }

        //读表到新列表，gInfoList 不变
        private static List<c_updatelist> ReadList(string text)
        {
            var keep = c_updatelist.gInfoList;
            c_updatelist.gInfoList = new List<c_updatelist>();
            c_updatelist.Serialize(new Table(text));
            var list = c_updatelist.gInfoList;
            c_updatelist.gInfoList = keep;
            return list;
        }

        private static bool Same(string a, string b)
        {
            // Compares case-insensitively, and null or empty never counts as equal, not even to
            // itself.
            return !string.IsNullOrEmpty(a) && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        private void SetState(enUpdateState st, string info)
        {
            m_onState?.Invoke(st, info);
        }

        private void Error(enUpdateErrCode err, string info)
        {
            m_onError?.Invoke(err, info);
        }
    }
}

using System;
using UnityEngine;
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace EvtaRen
{
    public static class GlobalPath
    {
        public const string u3dExtName = ".unity3d";
        public const string abManifestName = "StreamingAssets";
        private static string ms_version = string.Empty;
        private static string ms_bigversion = string.Empty;
        public static string ms_curVersion { 
            get { return ms_version; } 
            set {
                ms_version = value;
                int round = 0;
                int tag = 0;
                int sub = 0;
                VersionMgr.str2IntVersion(ms_version, out round, out tag, out sub);
                ms_bigversion = string.Format("{0}.{1}.00", round, tag);
            }
        }
        
        public static string GetPatchSavePath(string versionType, string name)
        {
            return string.Format("{0}/{1}/{2}", Application.persistentDataPath, versionType, name);
        }

        /*******************Editor***********************/
        public static string u3dExportPath
        {
            get
            {
                return Application.dataPath + "/../u3dres/";
            }
        }
        
        public static string GetEnvPlatformName()
        {
            string platform;
#if UNITY_EDITOR
#if UNITY_ANDROID
            platform = "android";
#elif UNITY_IPHONE
			platform = "ios";
#else
			platform = "pc";
#endif//UNITY_ANDROID
#else
#if UNITY_ANDROID
			platform="android";			
#elif UNITY_IPHONE
			platform="ios";
#else
			platform="pc";
#endif//UNITY_ANDROID
#endif//UNITY_EDITOR UNITY_DESKTOP
            return platform;
        }

        public static string GetPatchExportDir(string versionType)
        {
            Debug.LogError("not support non editor mode!");
            return string.Empty;
        }

        public static string U3dEditorPath
        {
            get
            {
                return u3dExportPath + "StreamingAssets/";
            }
        }
        private static StringBuilder ms_strBuilder = new StringBuilder();
        private static string GetU3dExportPath(string versionType, string path)
        {
            if (string.IsNullOrEmpty(ms_bigversion))
            {
                Debug.LogError("unknow cur version");
            }

            ms_strBuilder.Remove(0, ms_strBuilder.Length);
            string platform = GetEnvPlatformName();
            ms_strBuilder.AppendFormat("{0}/{1}/{4}/{2}/StreamingAssets/{3}", u3dExportPath, ms_bigversion, versionType, path, platform);
            return ms_strBuilder.ToString();
        }
        /*******************Editor***********************/

        public static string GetU3dFullLoadPath(string versionType, string path, out bool usingwww)
        {
            usingwww = false;

            if (path.StartsWith("http://") || path.StartsWith("ftp://") || path.StartsWith("https://"))
            {
                usingwww = true;
                return path;
            }

            if (!path.EndsWith(u3dExtName) && !path.Equals(abManifestName))
            {
                usingwww = true;
            }

            if (path.StartsWith("file://") || path.StartsWith("jar:file://"))
            {
                return path;//这个分支不应该跑到的
            }
            if (usingwww)
            {
                if (Application.platform == RuntimePlatform.Android)
                {
                    return path.Insert(0, "file://");
                }
                if (Application.platform != RuntimePlatform.WindowsPlayer && Application.platform != RuntimePlatform.OSXPlayer)
                {
                    return path.Insert(0, "file:///");
                }
                //使用U3d原生的IO会有权限问题，故仍然使用www接口，走完本地化文件原始路径过滤机制
                //目前只发现www加载android的jar文件才会用到此分支，若再发现unity3d格式加载引发的此分支错误则取消此分支
            }
            return path;
        }

        public static bool GetU3dPathConsiderPatch(string versionType, string abPath, out string newPath)
        {
            bool exist = true;
            c_updatelist item;
            if (c_updatelist.TryGetThis(out item, abPath))
            {
                newPath = GetPatchSavePath(versionType, abPath);
            }
            else if (c_updatelist.HasSubPackage(abPath))
            {
                exist = c_updatelist.GetSubpackagePathAndVerify(abPath, out newPath);
                if (string.IsNullOrEmpty(newPath))
                {
                    newPath = GetPatchSavePath(versionType, abPath);
                    exist = File.Exists(newPath);
                }
            }
            else
            {
                newPath = string.Format("{0}/{1}", Application.streamingAssetsPath, abPath);
            }
            return exist;
        }
    }
}

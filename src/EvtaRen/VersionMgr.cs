/*
 * Holds the client's version.json content as a JSON object and lets the rest of the client read
 * and change its fields: the overall version, the resource download URLs, the new-client URL, the
 * platform list, the per-group resource versions and the clean-resource flag. LoadVersion must
 * succeed first, because every getter returns an empty value and every setter does nothing while
 * no JSON has been loaded. The file is read synchronously when the application is not playing and
 * through a coroutine otherwise. SaveVersion writes the possibly edited object back to a
 * directory. Version strings of the form x.y.z are turned into integers so they can be compared.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Json;
using System.Security.Cryptography;

namespace EvtaRen
{
    //版本管理
    public class VersionMgr : Singleton<VersionMgr>
    {
        /// <summary>
        /// Compared against GameData's version in isFobidIOS; the value "9.9.9" converts to 90909.
        /// </summary>
        public string AppleCode = "9.9.9";

        /// <summary>
        /// When set, this wins over the res_url field of the loaded JSON in GeResUrl; the backup
        /// URL below overrides res_url_backup in the same way.
        /// </summary>
        public static string ms_custom_url = string.Empty;  //自定义资源下载链接
        public static string ms_custom_url_backup = string.Empty;  //自定义资源下载备份链接

        public const string base_res_group = "base";    //这个子包是基础包

        /// <summary>
        /// Appended directly to the directory path when loading and saving, so that path needs a
        /// trailing slash.
        /// </summary>
        public static string version_cfg_name = "version.json";     //版本号配置文件名 

        public const string key_res_url_backup = "res_url_backup"; //备选的一个地址
        public const string key_res_url = "res_url"; //资源下载地址
        public const string key_new_client_url = "new_client_url"; //客户端下载地址
        public const string key_ForbidApple="forbidIOS"; //禁止苹果版
        public const string key_HKForbidApple="HKForbidIOS"; //禁止港台苹果版

        public const string onlineVersionType = "online";    //online 正式 
        public const string expVersionType = "exp";    //exp 体验
        
        public const string res_list_name = "reslist.txt";  //资源列表文件名

        //记录不同资源组的版本
        public const string key_platform = "platform";  //使用的平台
        /// <summary>
        /// The value under this key is a semicolon-separated list of group:version pairs, which
        /// GetPlatformVersion parses.
        /// </summary>
        public const string key_platform_version = "platform_version"; //版本号
        public const string key_clean_res = "clean_res"; //强制清空所有本地资源标识
       



        
        /// <summary>
        /// Stays null until a load succeeds; each accessor checks it first.
        /// </summary>
        private Json.JsonObject m_js_version;    //json格式的版本配置文件内容

        public VersionMgr()
        {
            Init();
        }

        //ios 禁用
        public bool isFobidIOS()
        {
            // True when the running client version is newer than AppleCode; e.g. AppleCode 9.9.9
            // (90909) against a client version 10.0.0 (100000) gives true.
            return VersionMgr.str2IntVersion(AppleCode) < VersionMgr.str2IntVersion(GameData.Instance.mVersion);

        }


        public void Init()
        {
        }

        //从指定 路径 加载客户端版本文件
        public void LoadVersion(string versionType ,string path, Action completeFun, Action failFun)
        {
            //格式化 路径 末尾添加 /
            path = path.Replace("\\", "/");
            // Normalises the path so the file name can be concatenated; e.g. "data\\cfg" becomes
            // "data/cfg/".
            if (!path.EndsWith("/"))
            {
                path += "/";
            }
            _takeClientVersion(versionType,path, completeFun,failFun);
        }
        public string GetVersion()
        {
            if (m_js_version == null)
                return string.Empty;
            return m_js_version.Properties<string>("version");
        }
        public void SetVersion(string new_version)
        {
            if (m_js_version == null) return;
            m_js_version["version"].SetValue(new_version);
        }
        public string GetNewClientUrl()
        {
            if (m_js_version == null)
                return string.Empty;
            return m_js_version.Properties<string>(key_new_client_url);
        }
        public void SetNewClientUrl(string new_client_url)
        {
            if (m_js_version == null)
                return;
            m_js_version[key_new_client_url].SetValue(new_client_url);
        }
        public string GeResUrl(string versionType,bool bBakup)
        {
            string result = string.Empty;

            // A non-empty static custom URL wins over the JSON value; the JSON is read only when
            // the chosen custom URL is empty.
            if(bBakup)
                result = ms_custom_url_backup;
            else
                result = ms_custom_url;

            // Returns empty when nothing is loaded, even if a custom URL has been set.
            if (m_js_version == null) return string.Empty;
            if (string.IsNullOrEmpty(result))
                result = m_js_version.Properties<string>(bBakup ? key_res_url_backup : key_res_url);

            if (!result.EndsWith("/"))
                result += "/";

            // The platform folder is added only once; e.g. "cdn/res" becomes
            // "cdn/res/<platform>/", and a URL that already ends in "<platform>/" is left as it
            // is.
            var _name = GlobalPath.GetEnvPlatformName() + "/";
            if (!result.EndsWith(_name))
                result += _name;

            return result;
        }


        public void SetResUrl(string new_res_url,bool bBackup)
        {
            if (m_js_version == null) return;
            if (bBackup)
            {
                m_js_version[key_res_url_backup].SetValue(new_res_url);
            }
            else
            {
                m_js_version[key_res_url].SetValue(new_res_url);
            }
        }

        //0.0.1 格式的版本 转换成 整整型数据 以便大小比较
        public static int str2IntVersion(string version)
        {
            // There must be exactly three parts; otherwise an error is logged and 0 is returned,
            // which ranks as low as "0.0.0".
            var splitStr = version.Split('.');
            if (splitStr.Length != 3)
            {
                Debug.LogError("wrong version foramt " + version);
                return 0;
            }
            int a, b, c;
            splitStr[0].TryParse(out a);
            splitStr[1].TryParse(out b);
            splitStr[2].TryParse(out c);

            // The weights 10000 and 100 keep the ordering correct only while the second and third
            // parts stay below 100; e.g. "1.2.3" gives 10203.
            return a * 10000 + b * 100 + c;
        }

        /// <summary>
        /// Same conversion, but it also hands back the three parsed parts, which are set to 0 when
        /// the format is wrong.
        /// </summary>
        public static int str2IntVersion(string version, out int a, out int b, out int c)
        {
            var splitStr = version.Split('.');
            if (splitStr.Length != 3)
            {
                Debug.LogError("wrong version foramt " + version);
                a = 0;
                b = 0;
                c = 0;
                return 0;
            }
            splitStr[0].TryParse(out a);
            splitStr[1].TryParse(out b);
            splitStr[2].TryParse(out c);

            return a * 10000 + b * 100 + c;
        }

        /// <summary>
        /// 保存json 字段信息到 指定路径 
        /// </summary>
        /// <param name="path"></param>
        public void SaveVersion(string path)
        {
            if (m_js_version == null) return;

            var jsonString = m_js_version.ToString();
            // File.Create overwrites any existing file; the path is joined directly to the file
            // name, so it needs a trailing slash.
            using (FileStream stream = File.Create(path + version_cfg_name))
            {
                byte[] bytes = Encoding.UTF8.GetBytes(jsonString);
                stream.Write(bytes, 0, bytes.Length);
                stream.Close();
            }
        }


        public string GetPlatform()
        {
            if (m_js_version == null)
                return string.Empty;
            return m_js_version.Properties<string>(key_platform);
        }
        public void SetPlatform(string new_platform, bool addEnd)
        {
            if (m_js_version == null) return;
            // With addEnd, the platform is appended to the semicolon-separated list unless it is
            // already there; e.g. old "a;b" plus "c" gives "a;b;c", while "b" leaves the list
            // unchanged. Without addEnd, or when the list is empty, the value replaces the field.
            if (addEnd)
            {
                var old = GetPlatform();
                if (!string.IsNullOrEmpty(old))
                {
                    var _plist = old.Split(';');

                    if (!_plist.Contains(new_platform))
                    {
                        new_platform = string.Format("{0};{1}", old, new_platform);
                    }
                    else
                    {
                        return;     //已经存在 相同的可以跳过
                    }
                }
            }
            m_js_version[key_platform].SetValue(new_platform);
        }
        //知有那些组 下载了那些资源
        public Dictionary<string,string> GetPlatformVersion()
        {
            var _map = new Dictionary<string, string>();
            if (m_js_version != null )
            {
                // Parses e.g. "base:1.0.2;ui:1.0.3" into base→1.0.2 and ui→1.0.3. Entries without
                // exactly one colon, or with an empty side, are skipped, and a repeated group
                // keeps its last version.
                var _plat= m_js_version.Properties<string>(key_platform_version);
                if (!string.IsNullOrEmpty(_plat))
                {
                    var list = _plat.Split(';');
                    for (int i = 0; i < list.Length; i++)
                    {
                        var l2 = list[i].Split(':');
                        if (l2.Length == 2 && !string.IsNullOrEmpty(l2[0]) && !string.IsNullOrEmpty(l2[1]))
                        {
                            _map[l2[0]] = l2[1];
                        }
                    }
                }
            }
            return _map;
        }
        public void SetPlatformVersion(string new_platform ,string version,bool addEnd)
        {
            if (m_js_version == null) return;

            var new_platformVersion = string.Empty;

            // With addEnd, the existing pairs are merged and the whole string is rebuilt; an
            // unchanged version returns early without writing. The rebuilt order follows the
            // dictionary's enumeration, and malformed entries dropped during parsing are lost.
            // Without addEnd, the field is overwritten by the single pair.
            if (addEnd)
            {
                var _map = GetPlatformVersion();

                if (_map.TryGetValue(new_platform, out string _old_version) && _old_version.Equals(version)) return;
                //已经存在 相同的可以跳过
                _map[new_platform] = version;

                var em = _map.GetEnumerator();
                while (em.MoveNext())
                {
                    if (string.IsNullOrEmpty(new_platformVersion))
                    {
                        new_platformVersion = string.Format("{0}:{1}", em.Current.Key, em.Current.Value);
                    }
                    else
                    {
                        new_platformVersion = string.Format("{0};{1}:{2}", new_platformVersion, em.Current.Key, em.Current.Value);
                    }
                }
            }
            else
            {
                new_platformVersion = string.Format("{0}:{1}", new_platform, version);
            }
            m_js_version[key_platform_version].SetValue(new_platformVersion);
        }
        /// <summary>
        /// Writes the raw string as given with no format check, so it must already be group:version
        /// pairs joined by semicolons.
        /// </summary>
        public void SetPlatformVersion(string newValue)
        {
            if (m_js_version == null) return;
            m_js_version[key_platform_version].SetValue(newValue);
        }
        //获取 某一种资源的版本
        public bool GetVersion(string platform, out string version)
        {
            version = string.Empty;
            // An empty or unknown group falls back to the overall version and returns false, so
            // callers can tell a group-specific entry from the fallback.
            if (!string.IsNullOrEmpty(platform))
            {
                var _map = GetPlatformVersion();
                if (_map.TryGetValue(platform, out version))
                {
                    return true;
                }
            }
            version = GetVersion();
            return false;
        }
        // 每次更新客户端时没有清空本地坐在目录中的资源 此选项为了强制清空本地本会的文件
        public bool IsCleanRes()
        {
            if (m_js_version == null)
                return false;
            // Only the exact string "true" counts; any other value, such as "True", gives false.
            return m_js_version.Properties<string>(key_clean_res).Equals("true");
        }

        //持久化目录version.json
        private void _takeClientVersion(string versionType, string path, Action completeFun, Action failFun)
        {
            //根据不同渠道载入不同服务器地址信息
            string fullClientFilePath = path + version_cfg_name;

            //编辑器认为资源不会改变 直接load
            if (!Application.isPlaying)
            {
                // Outside play mode the file is read synchronously from disk, and the callbacks
                // run before this method returns.
                FileStream streamReader = File.Exists(fullClientFilePath) ? File.OpenRead(fullClientFilePath) : null;
                if (streamReader != null)
                {
                    // Seeking to the end gives the file length used to size the buffer; the stream
                    // then goes back to the start to read it.
                    streamReader.Seek(0, SeekOrigin.End);
                    byte[] bytes = new byte[streamReader.Position];
                    streamReader.Seek(0, SeekOrigin.Begin);
                    streamReader.Read(bytes, 0, bytes.Length);
                    streamReader.Close();
                    var fileContent = Encoding.UTF8.GetString(bytes);
                    m_js_version = new JsonObject(fileContent);
                    if (completeFun != null)
                        completeFun();
                }
                else
                {
                    Debug.LogError("version.json load fail!!!");
                    if (failFun != null)
                        failFun();
                }
            }
            else
            {
                // In play mode a coroutine loads the file through GlobalFun.LoadFile, so the
                // callbacks run later. m_js_version is replaced before completeFun is called, and
                // a failure calls failFun without logging.
                MonoSingleton<CoroutineProcessor>.Instance.StartCoroutine(GlobalFun.LoadFile(versionType, fullClientFilePath, (www) => {

                    if (www.error == null)
                    {
                        var fileContent = System.Text.Encoding.UTF8.GetString(www.bytes);
                        m_js_version = new Json.JsonObject(fileContent);

                        if (completeFun != null)
                            completeFun();
                    }
                    else
                    {
                        if (failFun != null)
                            failFun();
                    }
                }));
            }
        }

    }
}

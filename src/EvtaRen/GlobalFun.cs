/*
 * Loads a file through WWW and copies folder trees. LoadFile is a coroutine: it resolves the path
 * with GlobalPath.GetU3dFullLoadPath, waits for the WWW request, passes it to complete and then
 * disposes it, so the callback must read what it needs before returning. Copy walks a folder
 * recursively, recreates the source folder's own name under the destination, and reports each
 * copied file to copyCallback.
 */
using System;
using System.Collections;
using UnityEngine;

namespace EvtaRen
{
    public class GlobalFun
    {
        public static IEnumerator LoadFile(string versionType, string path, Action<WWW> complete)
        {
            bool usingwww = false;
            path = GlobalPath.GetU3dFullLoadPath(versionType, path, out usingwww);
            if (path.StartsWith("http") || path.StartsWith("ftp") ||path.StartsWith("www"))
            {
                // Network paths get the current tick count added as a query value, so each request
                // uses a URL it has not used before.
                path = path + "?tm=" + DateTime.Now.Ticks;
            }
            Debuger.Log(path);
            WWW www = new WWW(path);

            yield return www;

            if (complete != null)
                complete(www);

            www.Dispose();
            www = null;
        }

        public static void Copy(string sourceFolderName, string destFolderName, Action<int, int, string> copyCallback)
        {
            //将路径中的分隔符替换为系统的文件夹分隔符（可防止在ubuntu系统中出现问题）
            sourceFolderName = sourceFolderName.Replace(System.IO.Path.AltDirectorySeparatorChar,System.IO.Path.DirectorySeparatorChar);
            destFolderName = destFolderName.Replace(System.IO.Path.AltDirectorySeparatorChar,System.IO.Path.DirectorySeparatorChar);

            //获取要拷贝的文件（夹）列表
            string[] files = System.IO.Directory.GetFileSystemEntries(sourceFolderName);

            int copyNum = 0;
            #region 遍历文件（夹）列表，将要拷贝的文件（夹）都处理一遍
            foreach (string fileName in files)
            {
                // The target folder is the destination plus the name of the entry's parent folder:
                // for Copy("A/src", "B"), entry A/src/x.txt has parent src and is copied to
                // B/src/x.txt.
                string directoryName = System.IO.Path.GetDirectoryName(fileName);
                string[] directoryNames = directoryName.Split(new char[] { System.IO.Path.DirectorySeparatorChar });

                // 此文件（夹）的父文件夹
                string parentFolder = directoryNames[directoryNames.Length - 1];
                // 此文件（夹）拷贝到目标文件夹后的文件夹路径
                string newDirectoryPath = System.IO.Path.Combine(destFolderName, parentFolder);
                
                // 判断fileName是文件还是文件夹
                if (System.IO.File.Exists(fileName))//是文件
                {
                    //判断文件父文件夹是否存在，若不存在则递归创建文件夹
                    string fname = System.IO.Path.GetFileName(fileName);
                    if (!System.IO.Directory.Exists(newDirectoryPath))
                        System.IO.Directory.CreateDirectory(newDirectoryPath);
                    //拷贝文件
                    string destFileName = System.IO.Path.Combine(newDirectoryPath, fname);
                    System.IO.File.Copy(fileName, destFileName, true);

                    ++copyNum;

                    if (copyCallback != null)
                    {
                        // copyNum counts only the files in this folder, while files.Length also
                        // counts its subfolders, so the pair is per folder and can finish below
                        // the total.
                        copyCallback(copyNum, files.Length, fileName);
                    }
                }
                else//是文件夹
                {
                    // Recursing with the subfolder and B/src puts A/src/sub/y.txt at
                    // B/src/sub/y.txt, because sub is then the parent name.
                    Copy(fileName, newDirectoryPath, copyCallback);
                }
            }
            #endregion
        }
        
        /// <summary>
        /// 拷贝文件夹到指定文件夹处
        /// </summary>
        ///<param name="srcDir">被复制的文件夹路径，绝对路径，如：D:\datum</param>
        ///<param name="desDir">文件夹将要被复制到此路径，绝对路径，如：D:\datuMax</param>

        public static void CopyDirectory(string srcdir, string desdir, Action<int, int, string> copyCallback)
        {
            Copy(srcdir, desdir, copyCallback);
        }
    }
}

/*
 * Handles downloads in temporary files under the tmp folder of the persistent directory, which are
 * moved into place afterwards. Each moved file's MD5 is recorded in filemd5.txt as one "name\tmd5"
 * line. The records load on first use and load again when the persistent path changes. compareMD5
 * checks a file on disk against its record.
 */
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// 旧更新界面 Updater 的下载辅助：临时文件、移动到文档目录、文件 MD5 记录
/// </summary>
public static class HttpDownLoad
{
    private static Dictionary<string, string> ms_md5;   //文件名 -> MD5
    private static string ms_md5File;

    //MD5 记录文件，文档目录变了就重新读
    private static Dictionary<string, string> Records
    {
        get
        {
            string file = Utils.GetDocumentPath() + "filemd5.txt";
            // Comparing the path as well as the dictionary means a changed persistentDataPath
            // loads that folder's record file instead.
            if (ms_md5 == null || ms_md5File != file)
            {
                ms_md5File = file;
                LoadMD5();
            }
            return ms_md5;
        }
    }

    public static void LoadMD5()
    {
        ms_md5File = Utils.GetDocumentPath() + "filemd5.txt";
        ms_md5 = new Dictionary<string, string>();
        if (!File.Exists(ms_md5File))
            return;
        foreach (string line in File.ReadAllLines(ms_md5File))
        {
            string[] kv = line.Split('\t');
            if (kv.Length == 2)
                ms_md5[kv[0]] = kv[1];
        }
    }

    public static void clearMD5()
    {
        // Going through Records first makes sure ms_md5File points at the current folder before it
        // is deleted.
        Records.Clear();
        if (File.Exists(ms_md5File))
            File.Delete(ms_md5File);
    }

    public static string CalcFileMD5(string path)
    {
        return CalcFileMD5(File.ReadAllBytes(path));
    }

    public static string CalcFileMD5(byte[] bytes)
    {
        StringBuilder sb = new StringBuilder(32);
        // Lowercase hex, two digits per byte, always 32 characters.
        foreach (byte b in MD5.HashData(bytes))
            sb.Append(b.ToString("x2"));
        return sb.ToString();
    }

    //文件存在且 MD5 与记录的相同
    public static bool compareMD5(string path)
    {
        // Paths under the persistent directory are keyed by their relative name, as written by
        // MoveAfterDownOver. Other paths use the full path as the key.
        string name = path.StartsWith(Utils.GetDocumentPath()) ? path.Substring(Utils.GetDocumentPath().Length) : path;
        string md5;
        return File.Exists(path) && Records.TryGetValue(name, out md5) && md5 == CalcFileMD5(path);
    }

    //下载的临时文件：tmp/{去掉 / 的名字}.~{客户端版本}_{版本}tmp
    private static string TempPath(string name, int version)
    {
        // For example, "ui/main.ab" with client version "1.0.0" and version 3 gives
        // "<doc>/tmp/uimain.ab.~1.0.0_3tmp".
        return string.Format("{0}tmp/{1}.~{2}_{3}tmp", Utils.GetDocumentPath(), name.Replace("/", string.Empty), GameData.Instance.mVersion, version);
    }

    public static void RemoveTempFile(string name, int version)
    {
        string path = TempPath(name, version);
        if (File.Exists(path))
            File.Delete(path);
    }

    //移到文档目录并记录 MD5，返回临时文件的路径
    public static string MoveAfterDownOver(string name, int version)
    {
        string tmpPath = TempPath(name, version);
        if (File.Exists(tmpPath))
        {
            string path = Utils.GetDocumentPath() + name;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Overwrites an existing file of the same name.
            File.Move(tmpPath, path, true);
            Records[name] = CalcFileMD5(path);
            List<string> lines = new List<string>();
            // The whole record file is rewritten after every move.
            foreach (KeyValuePair<string, string> kv in ms_md5)
                lines.Add(kv.Key + "\t" + kv.Value);
            File.WriteAllLines(ms_md5File, lines);
        }
        // Returns the temporary path whether or not a file was moved, and after a move that file
        // no longer exists.
        return tmpPath;
    }
}

/*
 * Builds paths under the persistent folder and writes files there, creating missing folders first.
 */
using System.IO;
using UnityEngine;

public static class Utils
{
    // 持久化目录，以 "/" 结尾
    public static string GetDocumentPath()
    {
        return Application.persistentDataPath + "/";
    }

    public static void WriteFile(string path, byte[] bytes)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, bytes);
    }
}

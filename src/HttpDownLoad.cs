// placeholder, filled by the legacy-update work
public static class HttpDownLoad
{
    public static void clearMD5() { }
    public static void RemoveTempFile(string name, int version) { }
    public static bool compareMD5(string path) { return false; }
    public static string CalcFileMD5(string path) { return string.Empty; }
    public static string CalcFileMD5(byte[] bytes) { return string.Empty; }
    public static string MoveAfterDownOver(string name, int version) { return string.Empty; }
    public static void LoadMD5() { }
}

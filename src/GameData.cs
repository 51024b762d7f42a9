using EvtaRen;

/// <summary>
/// 客户端的全局数据
/// </summary>
public class GameData : Singleton<GameData>
{
    /// <summary>
    /// Part of every temporary download name in HttpDownLoad, so a change leaves earlier temp files
    /// unmatched.
    /// </summary>
    public string mVersion = "1.0.0";   //客户端版本 x.y.z
    public string channelCode = string.Empty;
    public AccountType accountType = AccountType.AT_Unknown;
}

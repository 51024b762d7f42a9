/*
 * Translates account types to and from their string names and maps Unity's runtime platform to a
 * client device type. The name mapping is not symmetric. An unrecognised name becomes AT_Unknown,
 * but AT_Unknown converts back to "Internal". A round trip through both methods therefore turns it
 * into AT_Internal.
 */
using UnityEngine;

public class AccountTypeConvertor
{
    public static AccountType convertFromName(string name)
    {
        // Matching is exact and case-sensitive, so "internal" or a null name falls through to
        // AT_Unknown.
        switch (name)
        {
            case "Internal": return AccountType.AT_Internal;
            case "Business": return AccountType.AT_Business;
            case "SohaGame": return AccountType.AT_SohaGame;
            default: return AccountType.AT_Unknown;
        }
    }

    public static string convertFromType(AccountType accountType)
    {
        switch (accountType)
        {
            case AccountType.AT_Internal: return "Internal";
            case AccountType.AT_Business: return "Business";
            case AccountType.AT_SohaGame: return "SohaGame";
            // Any type without its own case, including AT_Unknown, is written out as "Internal".
            default: return "Internal";
        }
    }

    public static ClientDeviceType convertDeviceType(RuntimePlatform platform)
    {
        // Editor and player builds of the same desktop OS map to the same device type; any
        // platform not listed here yields CDT_Unknown.
        switch (platform)
        {
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.OSXDashboardPlayer:
                return ClientDeviceType.CDT_MacOS;
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.WindowsEditor:
                return ClientDeviceType.CDT_Windows;
            case RuntimePlatform.OSXWebPlayer:
            case RuntimePlatform.WindowsWebPlayer:
                return ClientDeviceType.CDT_WebPlayer;
            case RuntimePlatform.IPhonePlayer:
                return ClientDeviceType.CDT_IOS;
            case RuntimePlatform.Android:
                return ClientDeviceType.CDT_Android;
            case RuntimePlatform.NaCl:
                return ClientDeviceType.CDT_Chrome;
            case RuntimePlatform.FlashPlayer:
                return ClientDeviceType.CDT_Flash;
            case RuntimePlatform.PS3:
                return ClientDeviceType.CDT_PS3;
            case RuntimePlatform.XBOX360:
                return ClientDeviceType.CDT_XBOX360;

            default:
                return ClientDeviceType.CDT_Unknown;
        }
    }
}

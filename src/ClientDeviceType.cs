/*
 * Platform tags for the client device, numbered from zero with CDT_Unknown first.
 */
using UnityEngine;

/// <summary>
/// 设备平台标记
/// </summary>
public enum ClientDeviceType
{
    CDT_Unknown,
    CDT_IOS,
    CDT_Android,
    CDT_WebPlayer,
    CDT_Windows,
    CDT_MacOS,
    CDT_Linux,
    CDT_Chrome,
    CDT_Flash,
    CDT_PS3,
    CDT_XBOX360,
}

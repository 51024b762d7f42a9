/*
 * Shared game definitions: enums for screen effects, camera roles, visual effect groups and
 * editions, structs the Unity inspector can serialize for camera tracking, cutscene dialog lines
 * and narration text, and navigation area bit flags.
 */
using System;
using UnityEngine;

public enum EffectType
{
    e_RadialBlurEffect,
    e_WaterWaveEffect,
}

// 摄像机类型
public enum CamType
{
	Unknown,
    MainCamera,         //3D主摄像机
    MeshCamera,         //剧情摄像机
    TopCamera,          //云顶摄像机 
    uiCamera,           //UI摄像机
}

/// <summary>
/// Explicit values run from 0 to 5, so each group keeps its number if members are reordered.
/// </summary>
public enum VisualEffectGroup
{
    AlwaysShow = 0,
    Common = 1,
    LocalPlayer = 2,
    OtherPlayer = 3,
    BossNpc = 4,
    CommonNpc = 5,
}

/// <summary>
/// Holds fields only, so a TrackTarget is copied by value whenever it is assigned or passed.
/// </summary>
[Serializable]
public struct TrackTarget
{
    public GameObject track;
    public float height;
    public float dampTime;
    public float dampTimeAutoPath;
    public float angleInWorld;
    public float distance;
    public Vector3 lookOffset;
}

[Serializable]
public struct CutSceneDialog
{
    public string content;
    public float duration;
    public AudioClip clip;
    public Camera cam;
    public MonoBehaviour actor;
    public string actorAnimState;
    public float transitDuration;
    public float transitTargetPercent;
}

[Serializable]
public struct Narratir
{
    public string narratirContent;
    public float narratirSpeed;
    public bool nshow;
}

[Serializable]
public struct NarratirTwo
{
    public string narratirContentTwo;
    public float narratirSpeedTwo;
    public bool nshowTwo;
}

public enum EditionType
{
    LAN,
    CD,
    BJ,
    Test,
    /// <summary>
    /// Max has the value 4, one past Test, the last edition.
    /// </summary>
    Max,
}

public static class NavMask
{
    /// <summary>
    /// Each flag is a single bit: Walkable is bit 0 and Fly is bit 3 (value 8), so flags combine
    /// with bitwise OR, for example Walkable | Fly = 9.
    /// </summary>
    public const int None = 0;                     // 无
    public const int Walkable = 1;                     // 可行走
    public const int Fly = 1 << 3;                     // 可飞行
}

/*
 * Serializable records that name visual and sound effects by bundle and resource, with their
 * playback settings, plus a bone binding and a movement flag.
 */
using System;
using UnityEngine;

[System.Serializable]
public struct VfxDefine
{
    public string vfxName;
    public string abName;
    public string resName;
    /// <summary>
    /// VfxDesc is a struct held by value, so copying a VfxDefine copies its settings too.
    /// </summary>
    public VfxDesc vfxDesc;
    public string bindBoneName;
}

[System.Serializable]
public struct VfxDesc
{
    public bool loop;
    public float duration;
    public bool bindRotate;
    public bool bindActive;
}

[System.Serializable]
public struct ActorStateFlag
{
    public bool canMove;
}

[System.Serializable]
public struct BindObject
{
    public GameObject bindObject;
    public string boneName;
}

[System.Serializable]
public struct SfxDefine
{
    public string name;
    public string abName;
    public string clipName;
    /// <summary>
    /// SfxDesc is also held by value inside each SfxDefine.
    /// </summary>
    public SfxDesc desc;
}

[System.Serializable]
public struct SfxDesc
{
    public bool loop;
    public int maxPlayCnt;
    public float cooldown;
    public bool bindRotation;
    public bool bindActive;
    public float spatialBlend;
    public bool playEventIfNotLoad;
    public float volume;    // 声音大小
    public float maxDistance;   // 最大距离
    public float minDistance;   // 最小距离
}

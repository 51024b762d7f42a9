/*
 * Serializable runtime description of one actor: identity numbers, movement and jump values,
 * skeleton and mesh part assets, effect, sound and skill data sources, and its asset load queue.
 */
using UnityEngine;
using System;

// 运行时单体数据呈现

[System.Serializable]
public struct ActorDesc
{
    public string name;
    public uint id;
    public uint classId;
    public uint defId;
    public float radius;
    public float moveSpeed;
    public float moveRate;
    public float rotateSpeed;
    public float jumpDistance;
    public float jumpSpeed;
    public string skeletonBuddle;
    public string skeletonName;
    /// <summary>
    /// Each entry names one mesh part by bundle (abName) and resource (resName).
    /// </summary>
    public ActorPartMeshDesc[] allParts;
    public VisualEffectGroup vfxGroup;
    public string vfxDefCollectionBundle;
    public string vfxDefCollectionName;
    public string sfxDefCollectionBundle;
    public string sfxDefCollectionName;
    public string skillDataBundle;
    public string skillData;
    /// <summary>
    /// Load queue from eAssetLoadQueue; its None member is 0.
    /// </summary>
    public eAssetLoadQueue queue;
}

[System.Serializable]
public struct ActorPartMeshDesc
{
    public string abName;
    public string resName;
}

using UnityEngine;

/// <summary>
/// 合理的资源分组使用
/// </summary>
public enum eAssetLoadQueue
{
    /// <summary>
    /// None is 0, the default, and Num stays last as the count, 4.
    /// </summary>
    None = 0,
    /// <summary>
    /// 快
    /// </summary>
    Quick,
    /// <summary>
    /// 普通
    /// </summary>
    Normal,
    /// <summary>
    /// 不重要
    /// </summary>
    Slow,

    /// <summary>
    /// 数量
    /// </summary>
    Num
}

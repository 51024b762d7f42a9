using UnityEngine;

/// <summary>
/// Values are implicit, from none = 0 to stall = 9. Add new entries only at the end.
/// </summary>
public enum eChatOperateType
{
    /// <summary>
    /// 空气
    /// </summary>
    none = 0,
    /// <summary>
    /// 表情
    /// </summary>
    emoticon,
    /// <summary>
    /// 物品
    /// </summary>
    prop,
    /// <summary>
    /// 玩家信息
    /// </summary>
    roleInfo,
    /// <summary>
    /// 当前坐标
    /// </summary>
    curPos,
    /// <summary>
    /// 输入历史
    /// </summary>
    inputHistory,
    /// <summary>
    /// 衣柜装扮的分享
    /// </summary>
    wardrobeShare,
    /// <summary>
    /// 宠物
    /// </summary>
    pet,
    /// <summary>
    /// 星梦红包
    /// </summary>
    redPacket,
    /// <summary>
    /// 分享摊位
    /// </summary>
    stall,
}

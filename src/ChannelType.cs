using UnityEngine;

public enum ChannelType
{
    /// <summary>
    /// Every value is explicit, so removing an entry does not renumber the others.
    /// </summary>
    ChannelType_Unknown = 0,

    ChannelType_Screen = 1,           // 当前屏
    ChannelType_World = 2,           // 当前服世界频道
    ChannelType_GM = 3,           // 管理员
    ChannelType_City = 4,           // 游戏全服世界频道
    ChannelType_Team = 5,           // 组队
    ChannelType_Kin = 6,           // 家族（个人所属，以后）
    ChannelType_Tong = 7,           // 帮会（个人所属，以后）
    ChannelType_TongUnion = 8,           // 帮会联盟（以后）
    ChannelType_Faction = 9,           // 门派
    ChannelType_War = 10,          // 战局 -- 暂时（阵营频道）
    ChannelType_ChatRoom = 11,          // 自建聊天室
    ChannelType_Custom = 12,          // 自建频道
    ChannelType_Friend = 13,          // 好友（未实现）
    ChannelType_AuctionAdv = 14,          // 拍卖消息
    ChannelType_Server = 15,          // 系统信息
    ChannelType_Group = 16,          // 群
    ChannelType_BroadInFriends = 17,          // 组队中好友广播
    ChannelType_Activity = 18,          // 活动广播频道

    ChannelType_Camp = 19,          // 阵营播报

    ChannelType_EquipEndurance = 20,          // 装备修理提示

    ChannelType_BagIsFilled = 21,       // 背包已满

    ChannelType_MakePointFilled = 22,  // 制造点已满

    ChannelType_AutoMedicineCount = 23, // 金创药剩余个数提示

    /// <summary>
    /// The comment gives the condition for this prompt: life below 10% and not dead.
    /// </summary>
    ChannelType_PetCurLife = 24, // 宠物生命提示（当生命少于10%且没有死亡时）

    /// <summary>
    /// Must stay last and equal the number of entries, 0 through 24.
    /// </summary>
    ChannelType_Count = 25,
}

using UnityEngine;

/// <summary>
/// Values are implicit from HEAD = 0 to W_FACE = 26. Inserting an entry shifts every later slot.
/// </summary>
public enum KE_EQUIP_POSITION
{
    HEAD,       //头盔
    BODY,       //衣服
    BELT,       //腰带
    WEAPON,     //武器
    FOOT,       //鞋子
    CUFF,       //护腕
    AMULET,     //护身符
    RING,       //戒指
    NECKLACE,   //项链
    PENDANT,    //护符
    HORSE,      //坐骑装备
    MASK,       //面罩
    BOOK,       //武功秘籍装备位
    ZHEN,       //阵装备位
    SIGNET,     //印装备位
    MANTLE,     //披风
    CHOP,       //印
    TOKEN,      //令
    W_HEAD,     // 婚服-头
    W_BODY,     // 婚服-身
    W_LEG,      // 婚服-腿
    W_BELT,     // 婚服-腰
    W_FOOT,     // 婚服-足
    W_BACK,     // 婚服-背
    W_MASK,     // 婚服-脸
    W_HEADDRESS,    // 婚服-首饰
    W_FACE,    // 婚戒-脸部装饰

    /// <summary>
    /// Must equal the entry count. Update it when adding a slot.
    /// </summary>
    NUM = 27,
}

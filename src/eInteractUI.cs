/// <summary>
/// Enumerates interaction button types, covering chat, team, friend, family and removal actions,
/// and the interfaces that call them; in each enum Num comes last, so its value equals the count of
/// members before it.
/// </summary>
public enum eInteractBtnType
{
    None,
    PrivateChat,
    ViewRoleInfo,
    MakeTeam,
    ApplyTeam,
    InviteTeam,
    ApplyFriend,
    GiveingGift,
    InviteKin,
    InviteTong,
    ApplyTong,
    ApplyChuanGong,
    ChuanGong,
    Teacher,
    Student,
    PK,
    BlackList,
    RemoveTeammate,
    MoveCaptain,
    SendTeamCoordinate,
    DoSceenChat,
    DoKinChat,
    DoTongChat,
    DoCampChat,
    ApplyCaptain, // 申请队长
    ApplyKin,   // 申请入族
    RemoveFriend,
    DoWorldChat,
    RemoveBlackList,
    MoveFamilyCaptain,
    RemoveFamilyMember,    // 移除家族职位
    RemoveEnemey,
    Num,
}

public enum eInteractCallUI
{
    None,
    Main,
    Team,
    Chat,
    Rank,
    Family,
    Relations,
    Num,
}

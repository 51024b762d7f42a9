public enum eFunctionType
{
	None,
	Role,			// 角色
	Att, 			// 属性
	Skill, 			// 技能
	Title, 			// 称号
	EquipUpStar, 	// 装备升星
	EquipRefinement,// 装备精练
	EquipStudded,	// 装备镶嵌
	EquipInherit,   // 装备继承
	MapWorld, 		// 世界地图
	MapCur, 		// 当前地图
	PlayerInfo, 	// 角色状态
	ABTitle, 		// 榜单称号
	LifeSkill1,		// 生活技能：强化符文
	LifeSkill2,		// 		 ：采集
	LifeSkill3,		// 		 ：打造
	LifeSkill4,		// 	     ：制药
	LifeSkill5,		// 		 ：烹饪
	LifeSkill6,		// 		 ：附魔
	ActInfo,		// 活动完成情况
	ActWeek, 		// 本周活动
	Activity3,		// 活动3
	Activity4,		// 活动4
	Activity5,		// 活动5
	Activity6,		// 活动6
	Activity7,		// 活动7
	Activity8,		// 活动8
	Relation,		// 关系
	Mail, 			// 邮箱
	IBShop1,			// 商城1
	IBShop2,			// 商城2
	IBShop3,			// 商城3
	IBShop4,			// 商城4
	IBShop5,			// 商城5
	IBShop6,			// 商城6
	IBShop7,			// 商城7
	IBShop8,			// 商城8
	FamilyMain,		// 家族主界面
	FamilyMemberList,	// 家族成员列表
	FamilyActivity,		// 家族活动
	FamilyFriendlyHelp,	// 友情帮助
	Camp1, 			// 天人宫
	Camp2,			// 承欢谷
	Camp3,			// 牧云庄
	Camp4,			// 啸月寒
	
	Wing, 			// 翅膀
	EquipRepair,	// 装备修理

	FashionPanel,		//时装界面
	WeaponPanel,		//武器界面
	BeastPanel,			//魔兽界面,
	HairPanel,			// 发型界面
	MainPetPanel, // 灵宠主页
	RfreshPetPanel,// 灵宠洗练
	SetCampPetPanel,//灵宠设置
	HandBookPetPanel,//灵宠图鉴
	PetEquipPanel,//灵宠装备
	AptitudePetPanel,//灵宠资质

	/// <summary>
	/// Members above are numbered implicitly from None = 0 up to AptitudePetPanel = 56, so adding
	/// more than three entries before this line would run into the explicit value 60.
	/// </summary>
	Team = 60,		// 组队
	/// <summary>
	/// Values 61 to 64 are unused; Mall continues from here as 66.
	/// </summary>
	TeamApply = 65,		// 组队申请
	Mall,			// 坊市
	SklPos,			// 技能
	/// <summary>
	/// Deprecated entries stay in place so that every later implicit value keeps its number.
	/// </summary>
	att_Deprecated,			// 属性 过时弃用
	depot,			// 仓库
	exchange,		// 摆摊交易
	Auction,		// 拍卖
	FamilyBattle,	// 宗门战
	FamilyBounty,	// 悬赏
	FamilyHelp,		// 互助
	PointShop,		// 积分商店
	PetLottery, 	// 灵宠抽奖
	num_Deprecated,			// 宝石 过时弃用
	Setting,		// 系统设置
	Autofignt,		// 自动战斗
	Automedicine,	// 自动打药
	Anquan,			// 人物安全码
	
	CardView,		// 卡片 查看
	CardSolder,		// 卡片士兵
	CardShop,		// 卡片 卡商
	
	Card2,	//卡片2
	Card3,	//卡片3
	//材料合成
	MaterialScience1, //人参果合成
	MaterialScience2, //输阳赤玉合成
	MaterialScience3, //青丘狐狸尾合成
	MaterialScience4, //泰坦巨猿之脑合成
	MaterialScience5, //月华露合成
	
	WingSystemWing,	//翅膀系统,
	GodWeapon,	//神兵,
	
	SmallWorldBoss,	//小世界首领,
	PersonalBoss,	//个人首领
	WorldBoss,	//世界首领
	
	RoleRefine,	//角色精炼界面,
	
	FamilyBattleShow,	//掠城之战演示,
	GodEquipment,//神兵装备列表
	GodEquipmentWardrobe,//衣橱界面
	Marry,			//情缘
	
	CoupleRing, //情缘：求婚戒
	GodRide,//神骑
	GodRideWardrobe,//神骑衣橱
	HomeWorldBoss,	//幕天洞
	EquipRune,      // 臻晶符文界面
	Enemy,
	GodRideEquipment,	//神骑装备界面
	
	/// <summary>
	/// The reserved slots let new screens take a name here without shifting num.
	/// </summary>
	Reserved0,    // 保留组0
	Reserved1,
	Reserved2,
	Reserved3,
	Reserved4,
	Reserved5,
	Reserved6,
	Reserved7,
	Reserved8,
	Reserved9,
	
	/// <summary>
	/// num equals the count of the highest member plus one, not the number of named members,
	/// because of the gaps before Team and TeamApply.
	/// </summary>
	num           // 数量
}

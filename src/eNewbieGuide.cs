/// <summary>
/// Enumerates relogin dungeon outcomes, numbered explicitly, and guide box placement sides.
/// </summary>
public enum eReloginDungeonType
{
	none = 0,

	win1 = 1,
	win2 = 2,
	win3 = 3,
	exit = 4,
	failure = 5,
}

public enum eNewbieGuideBoxType
{
    None,
    Left,
    Right,
    Top,
    Bottom,
}

/// <summary>
/// Names keys for local settings; its single member has value 0.
/// </summary>
public enum localSettingKey
{
	key_last_promote_tm,
}

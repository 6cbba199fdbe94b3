/// <summary>
/// Two states; NULL is zero, so it is the default for an unset value.
/// </summary>
public enum eAchievementState
{
	NULL,
	ACHIEVED
}

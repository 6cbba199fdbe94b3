/// <summary>
/// Two places, with MAIN_MENU as zero and so the default.
/// </summary>
public enum eLocation
{
	MAIN_MENU,
	IN_GAME
}

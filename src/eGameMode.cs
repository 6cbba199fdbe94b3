/// <summary>
/// ENDLESS and KID are aliases of NORMAL, so all three compare equal.
/// </summary>
public enum eGameMode
{
	NORMAL = 0,
	TIME_TRIAL = 1,
	FREE_MODE = 2,
	ENDLESS = NORMAL,
	KID = NORMAL
}

/// <summary>
/// The character index saved in PlayerPrefs; NULL follows SHOPKEEPER as 7.
/// </summary>
public enum eCharacter
{
	BOY = 0,
	GIRL = 1,
	DOG = 2,
	SNOWMAN = 3,
	ROCKET = 4,
	PENGZ = 5,
	SHOPKEEPER = 6,
	NULL
}

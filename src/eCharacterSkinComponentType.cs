/// <summary>
/// Skin part kinds; Board is 0 and is the default.
/// </summary>
public enum eCharacterSkinComponentType
{
	Board,
	Outfit
}

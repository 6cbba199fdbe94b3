/// <summary>
/// Sticker kinds; NORMAL is zero and therefore the default.
/// </summary>
public enum eStickerType
{
	NORMAL,
	REWARD
}

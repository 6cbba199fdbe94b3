/// <summary>
/// The values are signed -1, 0 and 1, so a cast to int gives a direction.
/// </summary>
public enum eLeftMidRight
{
	LEFT = -1,
	MID = 0,
	RIGHT = 1
}

/// <summary>
/// Item states; NULL is zero, so an unset state reads as NULL.
/// </summary>
public enum eItemState
{
	NULL,
	OWNED,
	HIDDEN
}

/// <summary>
/// Animal kinds; the names form sound names, so BEAR gives "BEARAngry".
/// </summary>
public enum eAnimal
{
	NULL,
	BEAR,
	OWL
}

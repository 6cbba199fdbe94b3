/// <summary>
/// An object's kind, one of three values counted from zero.
/// </summary>
public enum ObjectType
{
	Platform,
	Scene,
	PowerUp
}

/// <summary>
/// The appearance rules of power-ups, which stand on platform slots like other collidables.
/// </summary>
public class PowerUpAppearanceRules : CollidableAppearanceRules
{
}

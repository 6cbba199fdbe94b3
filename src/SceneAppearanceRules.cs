/// <summary>
/// The appearance rules of scenery.
/// </summary>
public class SceneAppearanceRules : AppearanceRules
{
}

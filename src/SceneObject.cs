using UnityEngine;

[RequireComponent(typeof(SceneAppearanceRules))]
[RequireComponent(typeof(AppearanceProbability))]
public class SceneObject : InfiniteObject
{
	public Vector3 overrideSize;
	[HideInInspector]
	public bool sectionTransition = false; // this scene object is the bridge into or out of a section
	/// <summary>
	/// Zero by default, so the center is used as is unless set.
	/// </summary>
	public Vector3 centerOffset = Vector3.zero;



    public override void init()
    {
        base.init();
        // Set after base.init() so this type is the last one written.
        this.objectType = ObjectType.Scene;
    }
}

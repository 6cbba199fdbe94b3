/*
 * Static helpers for toggling a transform hierarchy and evaluating a quadratic Bezier curve.
 */
using UnityEngine;

public class InfiniteRunnerStarterPackUtility : MonoBehaviour
{
    // General Utilities


    public static void ActiveRecursively(Transform root, bool active)
    {
        // Children are set before their parent, depth first.
        foreach (Transform child in root)
        {
            ActiveRecursively(child, active);
        }
        root.gameObject.SetActive(active);
    }


    // Math Utilities


    public static Vector3 CalculateBezierPoint(Vector3 p0, Vector3 p1, Vector3 p2, float t)
    {
        // At t = 0.5 the weights of p0, p1, p2 are 0.25, 0.5, 0.25.
        float u = 1f - t;
        float tt = t * t;
        float uu = u * u;
        
        Vector3 point = uu * p0;
        point += 2f * t * u * p1;
        point += tt * p2;

        return point;
    }
}

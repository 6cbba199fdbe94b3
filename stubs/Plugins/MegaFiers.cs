// Stand-in for the MegaFiers mesh deformation plug-in (MegaModifyObject, MegaStretch): the
// modifier object keeps the mesh's original vertices (taken again on MeshUpdated) and each frame
// writes them back through its stretch modifiers; a stretch scales y by 1 + amount and x and z by
// 1 / sqrt(1 + amount).
using UnityEngine;

public class MegaModifyObject : MonoBehaviour
{
	Mesh mesh;
	Vector3[] original;

	public void MeshUpdated()
	{
		MeshFilter filter = GetComponent<MeshFilter>();
		mesh = filter != null ? filter.mesh : null;
		original = mesh != null ? mesh.vertices : null;
	}

	void LateUpdate()
	{
		if (original == null)
		{
			return;
		}
		Vector3[] verts = (Vector3[])original.Clone();
		foreach (MegaStretch stretch in GetComponents<MegaStretch>())
		{
			stretch.Modify(verts);
		}
		mesh.vertices = verts;
	}
}

public class MegaStretch : MonoBehaviour
{
	public float amount { get; set; }

	internal void Modify(Vector3[] verts)
	{
		float along = 1f + amount;
		float across = along > 0f ? 1f / Mathf.Sqrt(along) : 1f;
		for (int i = 0; i < verts.Length; i++)
		{
			Vector3 v = verts[i];
			verts[i] = new Vector3(v.x * across, v.y * along, v.z * across);
		}
	}
}

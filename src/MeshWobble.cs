/*
 * Builds a flat grid mesh in Start, then in FixedUpdate swings it into view, fades it in and
 * drives a MegaStretch amount with a shrinking sine wobble. The vertex, UV and triangle arrays are
 * made once and handed to a new Mesh. After that, MegaModifyObject, if present, is told the mesh
 * changed.
 */
using UnityEngine;

public class MeshWobble : MonoBehaviour
{
	/// <summary>
	/// Vertex counts per row and column. Each must be at least 2, because positions divide by size
	/// minus 1.
	/// </summary>
	public int m_XSize = 5;
	public int m_YSize = 5;
	public float m_Width = 0.5f;
	public float m_Height = 0.25f;
	
	private Spring m_WobbleSpring = new Spring();
	private float m_Rotation;
	private float m_RotationSpeed = 20.0f;
	private float m_RotationScale = 0.3f;
	private float m_Time;
	private Vector3[] m_MeshVertices;
	private Vector2[] m_MeshUVs;
	private int[] m_MeshTriangles;
	
	// Use this for initialization
	void Start()
	{
	    // These overwrite the field initialisers, so the values set here are the ones in effect.
	    m_Rotation = 0.0f;
		m_RotationScale = 0.42f;
		m_Time = -0.3f;
		m_RotationSpeed = 17.0f;
		m_WobbleSpring.SetConstants(2, 3, 0.3f);
		m_WobbleSpring.SetCurrent(3, true);
		m_WobbleSpring.SetTarget(0);
		
		// For example, 5 x 5 gives 25 vertices, and 4·4 cells × 2 triangles × 3 = 96 triangle
		// indices.
		int PointCount = m_XSize*m_YSize;
		int Triangle_Max = (m_XSize-1)*(m_YSize-1);
		Triangle_Max *= 3;
		Triangle_Max *= 2;
		
		m_MeshVertices = new Vector3[PointCount];
		m_MeshUVs = new Vector2[PointCount];
		m_MeshTriangles = new int[Triangle_Max];
		
		int TriangleIndex = 0;
		for (int Row=0; Row<m_YSize; ++Row)
		{
			for (int Col=0; Col<m_XSize; ++Col)
			{
				int Index = Row*m_XSize + Col;
				
				float XPos = (float)Col/(float)(m_XSize-1);
				float YPos = (float)Row/(float)(m_YSize-1);
				// Vertices span -Width/2..Width/2 and -Height/2..Height/2, centred on the object,
				// and the U coordinate is flipped.
				m_MeshVertices[Index] = new Vector3(XPos*m_Width - m_Width/2.0f, 
								                    YPos*m_Height - m_Height/2.0f, 
													0);
				m_MeshUVs[Index] = new Vector2(1.0f - XPos, YPos);
				
				if (Col < m_XSize-1 && Row < m_YSize-1)
				{
					// Each cell becomes two triangles: (i, i+1, i+X) and (i+1, i+X+1, i+X).
					m_MeshTriangles[TriangleIndex++] = Index;
					m_MeshTriangles[TriangleIndex++] = Index+1;
					m_MeshTriangles[TriangleIndex++] = Index+m_XSize;
					
					m_MeshTriangles[TriangleIndex++] = Index+1;
					m_MeshTriangles[TriangleIndex++] = Index+m_XSize+1;
					m_MeshTriangles[TriangleIndex++] = Index+m_XSize;
				}
			}
		}
		
		 // create a new Mesh
         Mesh GeneratedMesh = new Mesh();
		 GetComponent<MeshFilter>().mesh = GeneratedMesh;

         // assign the array of vertices to the mesh
         GeneratedMesh.vertices = m_MeshVertices;
		 
		 // assign the array of UVs to the mesh
         GeneratedMesh.uv = m_MeshUVs;

         // assign the array of triangels to the mesh
         GeneratedMesh.triangles = m_MeshTriangles;

         // automatically calculate normals for the mesh
         GeneratedMesh.RecalculateNormals();

		 GeneratedMesh.Optimize();
		
		 MegaModifyObject MegaMod = GetComponent(typeof(MegaModifyObject)) as MegaModifyObject;
		 if (MegaMod != null)
		 {
            MegaMod.MeshUpdated();
		 }
		
		 // Hide Object to start with (to avoid tween flicker)
		 GetComponent<Renderer>().material.color = new Color(1,1,1,0);
	}
	
	void FixedUpdate()
	{
		float Alpha = 0.0f;
		// m_Time starts at -0.3, so for the first 0.3 s the mesh holds the fixed angle, stays
		// hidden and skips the wobble decay.
		if (m_Time < 0)
		{
			transform.eulerAngles = new Vector3(62,180,0);
			m_Time += Time.deltaTime;
			return;
		}
		else if (m_Time < 0.5f)
		{
			// Over 0..0.5 s the y angle goes from about 270 back to 180. The opacity, 1 -
			// clamp(2·Alpha-1), starts near 0 and is full from about 0.17 s, when Alpha drops to
			// 0.5.
			Alpha = 1.0f - Mathf.Cos((0.5f - m_Time)*3.141f);
			transform.eulerAngles = new Vector3(62, 180 + Alpha*90, 0);
			
			Alpha *= 2;
			Alpha -= 1;
			if (Alpha < 0)
			{
				Alpha = 0.0f;
			}
			if (Alpha > 1)
			{
				Alpha = 1.0f;
			}
			
			// Enable Object and faded in
			GetComponent<Renderer>().material.color = new Color(1,1,1,1-Alpha);
		}
		else if (m_Time < 2.0f)
		{
			transform.eulerAngles = new Vector3(62,180,0);
			GetComponent<Renderer>().material.color = new Color(1,1,1,1-Alpha);
		}
		
		m_Time += Time.deltaTime;
		
		// Shrinks the wobble by 5.3% per fixed step; after 50 steps it is about 0.066 of its
		// starting size.
		m_RotationScale *= 0.947f;
				
		// Rotation
		m_Rotation += m_RotationSpeed * Time.deltaTime;
		
		// Apply Mesh Deformation
		MegaStretch MegaStr = GetComponent(typeof(MegaStretch)) as MegaStretch;
		if (MegaStr != null)
		{
        	// Mathf.Sin treats m_Rotation as radians.
        	MegaStr.amount = Mathf.Sin (m_Rotation) * (m_RotationScale) * 1.0f;
		}
	}
}

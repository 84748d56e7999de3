/*
 * Keeps a particle mesh facing the camera. Awake copies the renderer's mesh and its original
 * vertices. Before each render, the vertices are rotated to the camera's orientation and the
 * object's own rotation is undone, and the result is written into the copy.
 */
using UnityEngine;
[RequireComponent (typeof (ParticleSystemRenderer))]
public class WFX_ParticleMeshBillboard : MonoBehaviour
{
	private Mesh mesh;
	private Vector3[] vertices;
	private Vector3[] rvertices;
	
	void Awake ()
	{
		// Cloning means the vertex edits change only this renderer's mesh, not the shared asset.
		mesh = (Mesh)Object.Instantiate (GetComponent<ParticleSystemRenderer>().mesh);
		GetComponent<ParticleSystemRenderer>().mesh = mesh;
		vertices = new Vector3[mesh.vertices.Length];
		for (int i = 0; i < vertices.Length; i++)
		{
			vertices[i] = mesh.vertices[i];
		}
		rvertices = new Vector3[vertices.Length];
	}

	void OnWillRenderObject ()
	{
		if (mesh == null || Camera.current == null)
		{
			return;
		}
		Quaternion cameraDir = Quaternion.LookRotation (Camera.current.transform.forward, Camera.current.transform.up);
		Quaternion invRot = Quaternion.Inverse (transform.rotation);
		for (int i = 0; i < rvertices.Length; i++)
		{
			rvertices[i] = cameraDir * vertices[i];
			// The inverse rotation cancels the object's rotation, which is applied again when the
			// mesh is rendered.
			rvertices[i] = invRot * rvertices[i];
		}
		mesh.vertices = rvertices;
	}
}

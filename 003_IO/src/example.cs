/*
 * Combines the shared mesh of every MeshFilter under this object, including its own, into one new
 * mesh on this object's MeshFilter. Each source is placed in world space by its
 * localToWorldMatrix. It then adds a MeshCollider built from that mesh, with an optional physic
 * material. With mergeSource set, the sources are deactivated, the combined renderer is shown, and
 * a material is taken from the first source if none is assigned.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class example : MonoBehaviour 
{
	public float speed = 10.0f;
	public PhysicMaterial pMat;
	private int i = 0;
	
	public MeshFilter [] meshFilters;
	public CombineInstance[] combine;
	public Material material;
	public Vector3[] pos;
	public float[] finalSpeed;
	public bool done = false;
	public bool mergeSource = false;
	
	
	void Start () 
	{	
	
	meshFilters = GetComponentsInChildren<MeshFilter>();
	
	combine = new CombineInstance[meshFilters.Length];

	
	while(i < meshFilters.Length)
	{
		if(mergeSource && material == null && meshFilters[i].gameObject.renderer.material)
		{
			material = meshFilters[i].gameObject.renderer.material;
		}
		
		combine[i].mesh = meshFilters[i].sharedMesh;
		combine[i].transform = meshFilters[i].transform.localToWorldMatrix;
		
		if(mergeSource)
		meshFilters[i].gameObject.SetActive(false);
					
		i++;
	}
		// The combined vertices are already in world space, so placing this object at the origin
		// keeps them where the sources were, as long as it has no rotation or scale.
		transform.position = new Vector3(0,0,0);
		transform.GetComponent<MeshFilter>().mesh = new Mesh();
		transform.GetComponent<MeshFilter>().mesh.CombineMeshes(combine);
		gameObject.renderer.enabled = mergeSource ? true : false;
		
		if(mergeSource)
		{
			// This object's own MeshFilter is in the list, so the loop also deactivated it; this
			// turns it back on.
			transform.gameObject.SetActive(true);
		}
		
		
		gameObject.AddComponent<MeshCollider>();
		transform.GetComponent<MeshCollider>().sharedMesh = null;	
		transform.GetComponent<MeshCollider>().sharedMesh = transform.GetComponent<MeshFilter>().mesh;
		
		if(pMat)
			collider.material = pMat;
		
		
		GC.Collect();
		
		
	}
}

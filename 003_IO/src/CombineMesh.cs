/*
 * Merges the meshes of a list of MeshFilters into one mesh drawn by a SkinnedMeshRenderer on this
 * object, with each source's transform acting as a bone. If the list is empty, it uses every
 * MeshFilter on this object and its children. Start makes a first pass that only sums array sizes.
 * A second pass over the same order copies vertices, normals, UVs and shifted triangle indices,
 * then hides the old renderers. Last, it builds the mesh, swaps in the skinned renderer and adds a
 * MeshCollider that uses the combined mesh.
 */
using UnityEngine;

public class CombineMesh : MonoBehaviour 
{
	public MeshFilter[] meshFilters;
	public Material material;
	
	void Start()
	{
		// An empty inspector list falls back to all MeshFilters found by GetComponentsInChildren,
		// which includes one on this object itself.
		if(meshFilters.Length == 0)
		{
			Component[] filters = GetComponentsInChildren(typeof(MeshFilter));
			meshFilters = new MeshFilter[filters.Length];
			
			int filterIndex = 0;
			foreach(Component filter in filters)
			{
				meshFilters[filterIndex++] = filter as MeshFilter;
			}	
		}
		
		int vertexSize = 0;
		int normalSize = 0;
		int triSize = 0;
		int uvSize = 0;
		
		// This pass only sizes the combined arrays; when no material is assigned, the first
		// source's material is taken.
		foreach(MeshFilter filter in meshFilters)
		{
			vertexSize += filter.mesh.vertices.Length;
			normalSize += filter.mesh.normals.Length;
			triSize += filter.mesh.triangles.Length;
			uvSize += filter.mesh.uv.Length;
			
			if(material == null)
			{
				material = filter.gameObject.renderer.material;
			}
		}
		
		Vector3 [] vertices = new Vector3[vertexSize];
		Vector3 [] normals = new Vector3[normalSize];
		// One bone and one identity bind pose per source filter, both indexed by i in the copy
		// loop below.
		Transform [] bones = new Transform[meshFilters.Length];
		Matrix4x4[] bindPoses = new Matrix4x4[meshFilters.Length];
		BoneWeight [] weights = new BoneWeight[vertexSize];
		Vector2 [] uvs = new Vector2 [uvSize];
		
		int [] combinedTriangles = new int[triSize];
		
		/// used for indexing array topics
		int vertexIndex = 0;
		int normalIndex = 0;
		int triIndex = 0;
		int uvIndex = 0;
		int i = 0;
		
		foreach(MeshFilter filter in meshFilters)
		{
			foreach(int triangle in filter.mesh.triangles)
			{
				// Indices are offset by the vertices already copied, so with a 24-vertex first
				// mesh the second mesh's index 0 becomes 24; this loop must run before this mesh's
				// vertices advance vertexIndex.
				combinedTriangles[triIndex++] = triangle + vertexIndex;
			}
			
			bones[i] = filter.transform;
			bindPoses[i] = Matrix4x4.identity;
				
			foreach(Vector3 vertex in filter.mesh.vertices)
			{
				// Every vertex gets full weight on its own source's bone, so it follows that
				// filter's transform.
				weights[vertexIndex].weight0 = 1.0f;
				weights[vertexIndex].boneIndex0 = i;
				vertices[vertexIndex++] = vertex;
			} 
			
			foreach(Vector3 normal in filter.mesh.normals)
			{
				normals[normalIndex++] = normal;
			}
			
			foreach(Vector2 uv in filter.mesh.uv)
			{
				uvs[uvIndex++] = uv;
			}
			
			i++;
			
			MeshRenderer oldRender = filter.gameObject.GetComponent(typeof(MeshRenderer)) as MeshRenderer;
			
			// Source renderers are only disabled, so just the combined mesh is drawn while the
			// source objects stay in place.
			if(oldRender)
			{
				oldRender.enabled = false;
			}
		}
		
		Mesh mesh = new Mesh();
		mesh.name = gameObject.name;
		mesh.vertices = vertices;
		mesh.normals = normals;
		mesh.boneWeights = weights;
		mesh.uv = uvs;
		mesh.triangles = combinedTriangles;
		mesh.bindposes = bindPoses;
		
		// An object holds one renderer, so one on this object (whose own mesh may be a source) goes first.
		if(GetComponent<MeshRenderer>())
			DestroyImmediate(GetComponent<MeshRenderer>());
		SkinnedMeshRenderer smr = gameObject.AddComponent(typeof(SkinnedMeshRenderer)) as SkinnedMeshRenderer;
		smr.sharedMesh = mesh;
		smr.bones = bones;
		
		// After the MeshRenderer is removed, this renderer is the SkinnedMeshRenderer added above.
		renderer.material = material;
		
		gameObject.AddComponent<MeshCollider>();
		// The collider may already hold a mesh from when it was added, so it is cleared before the
		// combined mesh is assigned.
		transform.GetComponent<MeshCollider>().sharedMesh = null;
		transform.GetComponent<MeshCollider>().sharedMesh = mesh;
	}
}

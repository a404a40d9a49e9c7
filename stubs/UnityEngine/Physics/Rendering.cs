// Part of the stand-in for Unity 4's UnityEngine: renderers, meshes, materials, shaders, text meshes, particle
// emitters and audio; nothing is drawn or played.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Find makes a new shader on each call and gives one for any name. Unity returns its existing
    /// shader object, or null when no shader has that name.
    /// </summary>
    public class Shader : Object
    {
        // No shaders are compiled here; any name gives a shader of that name.
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; mainTexture = source.mainTexture; color = source.color; name = source.name; }

        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Renderer : Component
    {
        Material shared = new Material(Shader.Find("Diffuse")) { name = "Default-Diffuse" };
        [System.NonSerialized] bool instanced;

        public bool enabled { get; set; } = true;

        // The renderer's own copy of its material, made on first use, as in Unity.
        public Material material
        {
            get
            {
                if (!instanced && shared != null)
                {
                    shared = new Material(shared) { name = shared.name + " (Instance)" };
                    instanced = true;
                }
                return shared;
            }
            set { shared = value; instanced = true; }
        }
    }

    public sealed class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; }
    }

    public sealed class MeshFilter : Component
    {
        Mesh shared;
        [System.NonSerialized] bool instanced;

        public Mesh sharedMesh { get => shared; set { shared = value; instanced = false; } }

        // The filter's own copy of its mesh (a new empty mesh if it has none), made on first use, as in Unity.
        public Mesh mesh
        {
            get
            {
                if (!instanced)
                {
                    shared = shared == null ? new Mesh() : shared.Copy(shared.name + " Instance");
                    instanced = true;
                }
                return shared;
            }
            set { shared = value; instanced = true; }
        }
    }

    public sealed class Mesh : Object
    {
        Vector3[] verts = new Vector3[0], norms = new Vector3[0];
        Vector2[] uvs = new Vector2[0];
        int[] tris = new int[0];
        BoneWeight[] weights = new BoneWeight[0];
        Matrix4x4[] poses = new Matrix4x4[0];

        // The arrays are copied in and out, as in Unity.
        public Vector3[] vertices { get => (Vector3[])verts.Clone(); set => verts = (Vector3[])value.Clone(); }
        public Vector3[] normals { get => (Vector3[])norms.Clone(); set => norms = (Vector3[])value.Clone(); }
        public Vector2[] uv { get => (Vector2[])uvs.Clone(); set => uvs = (Vector2[])value.Clone(); }
        /// <summary>
        /// No index is checked against the vertex count here, unlike Unity, which refuses triangles
        /// that point past the vertices and logs an error.
        /// </summary>
        public int[] triangles { get => (int[])tris.Clone(); set => tris = (int[])value.Clone(); }
        public BoneWeight[] boneWeights { get => (BoneWeight[])weights.Clone(); set => weights = (BoneWeight[])value.Clone(); }
        public Matrix4x4[] bindposes { get => (Matrix4x4[])poses.Clone(); set => poses = (Matrix4x4[])value.Clone(); }
        public int vertexCount => verts.Length;

        public void Clear()
        {
            verts = new Vector3[0]; norms = new Vector3[0]; uvs = new Vector2[0]; tris = new int[0];
            weights = new BoneWeight[0];
        }

        internal Mesh Copy(string newName) => new Mesh
        {
            name = newName, verts = verts, norms = norms, uvs = uvs, tris = tris, weights = weights, poses = poses
        };

        // Merges the meshes into this one, each placed by its instance's matrix; channels a mesh lacks are zero.
        public void CombineMeshes(CombineInstance[] combine)
        {
            var v = new List<Vector3>(); var n = new List<Vector3>(); var u = new List<Vector2>(); var t = new List<int>();
            bool hasNormals = false, hasUv = false;
            foreach (CombineInstance ci in combine)
            {
                Mesh m = ci.mesh;
                if (m == null) { Debug.LogError("Combine mesh instance is null"); continue; }
                Matrix4x4 mx = ci.transform;
                foreach (int i in m.tris) t.Add(i + v.Count);
                for (int i = 0; i < m.verts.Length; i++)
                {
                    v.Add(mx.MultiplyPoint3x4(m.verts[i]));
                    n.Add(i < m.norms.Length ? mx.MultiplyVector(m.norms[i]).normalized : Vector3.zero);
                    u.Add(i < m.uvs.Length ? m.uvs[i] : Vector2.zero);
                }
                hasNormals |= m.norms.Length > 0;
                hasUv |= m.uvs.Length > 0;
            }
            Clear();
            verts = v.ToArray();
            norms = hasNormals ? n.ToArray() : new Vector3[0];
            uvs = hasUv ? u.ToArray() : new Vector2[0];
            tris = t.ToArray();
        }
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
    }

    public class ParticleEmitter : Component
    {
        public bool emit { get; set; } = true;
    }

    public sealed class AudioClip : Object { }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }

        public void PlayOneShot(AudioClip clip) { }
    }
}

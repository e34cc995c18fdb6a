// Stand-in for the game engine (not the engine itself), written from the game's calls: meshes,
// materials, textures and renderers, kept as data; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public struct CombineInstance
    {
        public Mesh mesh;
        public Matrix4x4 transform;
    }

    public class Mesh : Object
    {
        Vector3[] vertexArray = new Vector3[0];
        Vector3[] normalArray = new Vector3[0];
        Vector2[] uvArray = new Vector2[0];
        Color[] colorArray = new Color[0];
        List<int[]> subMeshes = new List<int[]>() { new int[0] };

        // Arrays are copied in and out, as in the engine.
        public Vector3[] vertices { get { return (Vector3[])vertexArray.Clone(); } set { vertexArray = (Vector3[])value.Clone(); } }
        public Vector3[] normals { get { return (Vector3[])normalArray.Clone(); } set { normalArray = (Vector3[])value.Clone(); } }
        public Vector2[] uv { get { return (Vector2[])uvArray.Clone(); } set { uvArray = (Vector2[])value.Clone(); } }
        public Color[] colors { get { return (Color[])colorArray.Clone(); } set { colorArray = (Color[])value.Clone(); } }
        public int[] triangles
        {
            get { return subMeshes.SelectMany(t => t).ToArray(); }
            set { subMeshes = new List<int[]>() { (int[])value.Clone() }; }
        }

        /// <summary>
        /// Joins the meshes, moved by their matrices; each stays a submesh of its own unless
        /// mergeSubMeshes.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true)
        {
            var newVertices = new List<Vector3>();
            var newNormals = new List<Vector3>();
            var newUv = new List<Vector2>();
            var newColors = new List<Color>();
            var newSubMeshes = new List<int[]>();
            foreach (var instance in combine)
            {
                int offset = newVertices.Count;
                newVertices.AddRange(instance.mesh.vertexArray.Select(v => instance.transform.MultiplyPoint3x4(v)));
                newNormals.AddRange(instance.mesh.normalArray);
                newUv.AddRange(instance.mesh.uvArray);
                newColors.AddRange(instance.mesh.colorArray);
                newSubMeshes.AddRange(instance.mesh.subMeshes.Select(t => t.Select(i => i + offset).ToArray()));
            }
            vertexArray = newVertices.ToArray();
            normalArray = newNormals.ToArray();
            uvArray = newUv.ToArray();
            colorArray = newColors.ToArray();
            subMeshes = mergeSubMeshes ? new List<int[]>() { newSubMeshes.SelectMany(t => t).ToArray() } : newSubMeshes;
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Always makes a new shader under the given name, so an unknown name never gives null
        /// here, unlike Unity, which returns null for a shader it can't find.
        /// </summary>
        public static Shader Find(string name) { return new Shader() { name = name }; }
    }

    public class Material : Object
    {
        internal Shader shader;

        public Material(Shader shader) { this.shader = shader; }

        public Texture mainTexture { get; set; }
    }

    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public class Texture : Object
    {
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        readonly int size;
        internal byte[] data;

        /// <summary>
        /// With a mip chain, the raw data holds every level, each half the size of the one before,
        /// down to 1 × 1.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            for (int w = width, h = height; ; w = Math.Max(1, w / 2), h = Math.Max(1, h / 2))
            {
                size += w * h * (int)format;
                if (!mipChain || (w == 1 && h == 1))
                    break;
            }
            data = new byte[size];
        }

        public void LoadRawTextureData(byte[] data)
        {
            if (data.Length < size)
                throw new UnityException("LoadRawTextureData: not enough data provided (will result in overread).");
            this.data = (byte[])data.Clone();
        }

        /// <summary>
        /// Does nothing in this stub, whereas in Unity, Apply uploads the changed pixels to the
        /// graphics card.
        /// </summary>
        public void Apply() { }
    }

    public class TextAsset : Object
    {
        readonly string content;

        public TextAsset(string text) { content = text; }

        public string text { get { return content; } }
        public byte[] bytes { get { return Encoding.UTF8.GetBytes(content); } }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class Renderer : Component
    {
        bool isEnabled = true;
        Material[] materials = new Material[0];

        public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
        public Material[] sharedMaterials { get { return (Material[])materials.Clone(); } set { materials = (Material[])value.Clone(); } }
        public Material sharedMaterial { get { return materials.FirstOrDefault(); } set { materials = new Material[] { value }; } }
        /// <summary>
        /// Gives the shared material itself, unlike Unity, where reading material makes and assigns
        /// a copy for this renderer alone. Here a change reaches every renderer that shares the
        /// material.
        /// </summary>
        public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    public class LineRenderer : Renderer
    {
        internal Vector3[] positions = new Vector3[2];
        internal float startWidth = 1, endWidth = 1;
        internal Color startColor = Color.white, endColor = Color.white;

        public bool useWorldSpace { get; set; } = true;

        public void SetVertexCount(int count) { Array.Resize(ref positions, count); }
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
    }

    public class TextMesh : Component
    {
        public string text { get; set; }
        public float characterSize { get; set; } = 1;
        public Color color { get; set; } = Color.white;
    }

    public class Light : Behaviour
    {
    }

    public class Canvas : Behaviour
    {
    }
}

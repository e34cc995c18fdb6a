/*
 * Builds a sphere by projecting six subdivided cube faces onto a radius, keeping each face as its
 * own submesh. Each face gets its own texture, coloured from layered Perlin noise mapped through
 * the ground and ocean gradients. Awake fetches the mesh components and Start builds the mesh and
 * materials, so radius, details, gradients and flags must be set before Start runs. OnDestroy
 * releases the generated mesh, textures and materials.
 */
using UnityEngine;

[RequireComponent (typeof (MeshFilter))]
[RequireComponent(typeof (MeshRenderer))]
public class PlanetarMesh : MonoBehaviour {
	[SerializeField]
	public bool haveOcean;
	[SerializeField]
	public bool isUnlit;
	[SerializeField]
	public bool isGasGiant;
	protected MeshFilter meshFilter;
	protected MeshRenderer meshRenderer;
	[SerializeField]
	public float radius = 6f;
	[SerializeField]
	public Gradient groundColor = new Gradient();
	[SerializeField]
	public Gradient oceanColor = new Gradient();
	[SerializeField]
	public float oceanLevel = 0.2f;
	[SerializeField]
	public float oceanLevelShift = 0.02f;
	[SerializeField]
	public int textureSize = 512;
	[SerializeField]
	public int details = 18;
	/// <summary>
	/// Rotations that turn the +Z face into each of the six cube faces; their order gives the
	/// submesh index and the matching material index.
	/// </summary>
	static Quaternion[] sides = new Quaternion[] { Quaternion.Euler (0, 0, 0), Quaternion.Euler (180, 0, 0), Quaternion.Euler (0, 90, 0), Quaternion.Euler (0, -90, 0), Quaternion.Euler (90, 0, 0), Quaternion.Euler (-90, 0, 0) };
	Mesh CreateMesh (float radius) {
		int res = this.details;
		
		// A face is a (res+1) by (res+1) vertex grid, so details 18 gives 19 × 19 = 361 vertices.
		int planeVertexCount = (res + 1) * (res + 1);
		CombineInstance[] combine = new CombineInstance[sides.Length];
		
		for (int side = 0; side < sides.Length; side++) { 
			Vector3[] normals = new Vector3[planeVertexCount];
			Vector2[] uv = new Vector2[planeVertexCount];
			Vector3[] vertices = new Vector3[planeVertexCount];
			Color[] colors = new Color[planeVertexCount];
			
			int[] triangles = new int[res * res * 2 * 6];
			
			for (int y = 0; y <= res; y++)
				for (int x = 0; x <= res; x++) {
					// Maps x and y from 0..res to +1..-1 on the z = 1 plane, then rotates and
					// normalizes; with res 18, x = 9 lands on 0.
					normals [x + y * (res + 1)] = (sides [side] * new Vector3 (1 - 2 * x / ((float)res), 1 - 2 * y / ((float)res), 1)).normalized;
				}
			
			for (int y = 0; y <= res; y++)
				for (int x = 0; x <= res; x++) {
					vertices [x + y * (res + 1)] = normals [x + y * (res + 1)] * radius;
					colors [x + y * (res + 1)] = new Color(1, 1, 1);
					uv [x + y * (res + 1)] = new Vector2 (1f * x / res, 1f * y / res);
				}
			
			for (int x = 0; x < res; x++)
				for (int y = 0; y < res; y++) {
					// Each grid cell becomes two triangles sharing the edge between its (x+1, y)
					// and (x, y+1) corners.
					triangles [(x + y * res) * 6] = x + y * (res + 1);
					triangles [(x + y * res) * 6 + 1] = x + 1 + y * (res + 1);
					triangles [(x + y * res) * 6 + 2] = x + (y + 1) * (res + 1);
	
					triangles [(x + y * res) * 6 + 3] = x + (y + 1) * (res + 1);
					triangles [(x + y * res) * 6 + 4] = x + 1 + y * (res + 1);
					triangles [(x + y * res) * 6 + 5] = x + 1 + (y + 1) * (res + 1);
				}
			combine [side] = new CombineInstance ();
			combine [side].transform = Matrix4x4.identity;
			Mesh m = new Mesh ();
			m.vertices = vertices;
			m.uv = uv;
			m.colors = colors;
			m.triangles = triangles;
			m.normals = normals;
			combine [side].mesh = m;
			
		}
		Mesh mesh = new Mesh ();
		// Passing false keeps six submeshes so each face can take its own material, and the
		// temporary face meshes are destroyed once their data is copied.
		mesh.CombineMeshes (combine, false);
		foreach (CombineInstance part in combine)
			Destroy (part.mesh);
		return mesh;
	}
	
	void Awake () {
		meshFilter = Utils.GetOrCreateComponent<MeshFilter> (gameObject);
		meshRenderer = Utils.GetOrCreateComponent<MeshRenderer> (gameObject);
	}
	
	// Use this for initialization
	void Start () {
		meshFilter.mesh = CreateMesh (radius);
		meshRenderer.sharedMaterials = CreateMaterial ();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	// The mesh, textures and materials made here are not freed with the object, so they are freed here.
	void OnDestroy () {
		Destroy (meshFilter.mesh);
		foreach (Material material in meshRenderer.sharedMaterials) {
			Destroy (material.mainTexture);
			Destroy (material);
		}
	}
	Material[] CreateMaterial () {
		Material[] m = new Material[sides.Length];
		float min = 1, max = 0;
		for (int side = 0; side < sides.Length; side ++) {
			byte[] rawData = new byte[textureSize * textureSize * 4];
			
			for (int x = 0; x < textureSize; x++) {
				for (int y = 0; y < textureSize; y++) {
					// Uses the same cube-to-sphere mapping as the mesh, but from pixel indices
					// that run from +textureSize/2 downward, so each texel takes the direction of
					// its place on the face.
					Vector3 pos = (sides [side] * new Vector3 (textureSize - x - textureSize * 0.5f, textureSize - y - textureSize * 0.5f, textureSize * 0.5f)).normalized;
					if (isGasGiant)
						pos.y *= 7;
					// Six noise octaves around 0.5, each with a higher frequency and a smaller
					// weight, and the weights sum to 1.375.
					float h = 0.5f 
						+ (Noise.Perlin(pos, 2.10f)*0.60f
						+ Noise.Perlin(pos, 4.8f)*0.40f
						+ Noise.Perlin(pos, 8.7f)*0.20f
						+ Noise.Perlin(pos, 16.07f)*0.10f
						+ Noise.Perlin(pos, 28.07f)*0.05f
						+ Noise.Perlin(pos, 50.07f)*0.025f);
					min = Mathf.Min(min, h);
					max = Mathf.Max(max, h);
					
					
					Color c;
					if (!haveOcean) {
						c = groundColor.Evaluate(h);
					} else {
						// Below oceanLevel the ocean gradient is sampled at h/oceanLevel, and
						// above oceanLevel + oceanLevelShift the ground gradient is sampled from 0
						// to 1. In the narrow band between, the two gradient ends are blended, so
						// with level 0.2 and shift 0.02, h = 0.21 gives t = 0.5.
						if (h < oceanLevel) {
							c = oceanColor.Evaluate(h/oceanLevel);
						} else if (h > oceanLevel + oceanLevelShift) {
							c = groundColor.Evaluate((h - oceanLevel - oceanLevelShift)/(1-oceanLevel-oceanLevelShift));
						} else {
							float t = (h - oceanLevel)/oceanLevelShift;
							c = Color.Lerp(oceanColor.Evaluate(1), groundColor.Evaluate(0), t);
						}
					}
					// Writes three bytes per pixel as red, green and blue, in the byte order of
					// the RGB24 texture made in CreateTexture.
					rawData[(x + y * textureSize)*3] = (byte)(c.r*255);
					rawData[(x + y * textureSize)*3 + 1] = (byte)(c.g*255);
					rawData[(x + y * textureSize)*3 + 2] = (byte)(c.b*255);
				}
			}
			
			Texture2D texture = CreateTexture (rawData, textureSize, textureSize);
			
			// The shader is looked up by name at runtime.
			if (isUnlit) {
				m [side] = new Material (Shader.Find ("Unlit/Texture"));
			} else {
				m [side] = new Material (Shader.Find ("Mobile/Diffuse"));
			}
			m [side].mainTexture = texture;
		}
		return m;
	}
	
	/// <summary>
	/// Builds an RGB24 texture with mipmaps from the raw bytes, applies it and sets bilinear
	/// filtering with clamped edges.
	/// </summary>
	static Texture2D CreateTexture (byte[] rawData, int width, int height) {
		// Create a new texture with the given parameters
		Texture2D texture = new Texture2D (width, height, TextureFormat.RGB24, true);
		texture.LoadRawTextureData(rawData);
		texture.Apply();
		texture.filterMode = FilterMode.Bilinear;
		texture.wrapMode = TextureWrapMode.Clamp;
		return texture;
	}
}

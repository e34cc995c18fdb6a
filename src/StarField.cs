/*
 * Draws a background of stars as one mesh that is built once in Start. Awake fetches or adds the
 * filter and renderer. CreateMesh places starsCount small diamond quads in random directions on a
 * sphere of the given radius around the object's origin, each quad with its own four vertices and
 * full 0 to 1 UVs.
 */
using UnityEngine;
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class StarField : MonoBehaviour
{
    [SerializeField] Material material;
    protected MeshFilter meshFilter = null;
    protected MeshRenderer meshRenderer = null;
    [SerializeField] float radius = 10;
    [SerializeField] int starsCount = 500;
    [SerializeField] float size = 0.5f;

    Mesh CreateMesh(float radius, int details = 18)
    {
        Mesh mesh = new Mesh();
        Vector3[] vertices = new Vector3[starsCount * 4];
        Vector2[] uv = new Vector2[starsCount * 4];
        int[] triangles = new int[starsCount * 6];
        Quaternion rotation;
        for (int i = 0; i < starsCount; i++)
        {
            // Each star's direction comes from three integer-degree rotations (0..359) about Z, Y
            // and X; the corners are offset by size from the point radius along +Z and then
            // rotated, so they lie in the sphere's tangent plane.
            rotation = Quaternion.AngleAxis(Random.Range(0, 360), new Vector3(0, 0, 1)) * Quaternion.AngleAxis(Random.Range(0, 360), new Vector3(0, 1, 0)) * Quaternion.AngleAxis(Random.Range(0, 360), new Vector3(1, 0, 0));
            vertices[i * 4] = rotation * new Vector3(size, 0, radius);
            vertices[i * 4 + 1] = rotation * new Vector3(0, size, radius);
            vertices[i * 4 + 2] = rotation * new Vector3(-size, 0, radius);
            vertices[i * 4 + 3] = rotation * new Vector3(0, -size, radius);

            uv[i * 4] = new Vector2(0, 0);
            uv[i * 4 + 1] = new Vector2(1, 0);
            uv[i * 4 + 2] = new Vector2(1, 1);
            uv[i * 4 + 3] = new Vector2(0, 1);
        }
        for (int i = 0; i < starsCount; i++)
        {
            // Triangles (0,2,1) and (0,3,2) cover each diamond; with Unity's clockwise front faces
            // they face the centre, so the field is seen from inside.
            triangles[i * 6] = i * 4;
            triangles[i * 6 + 1] = i * 4 + 2;
            triangles[i * 6 + 2] = i * 4 + 1;
            triangles[i * 6 + 3] = i * 4;
            triangles[i * 6 + 4] = i * 4 + 3;
            triangles[i * 6 + 5] = i * 4 + 2;
        }
        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = triangles;
        return mesh;
    }


    void Awake()
    {
        meshFilter = Utils.GetOrCreateComponent<MeshFilter>(gameObject);
        meshRenderer = Utils.GetOrCreateComponent<MeshRenderer>(gameObject);
    }

    void Start()
    {
        meshFilter.mesh = CreateMesh(radius);
    }

    void Update()
    {
    }
}

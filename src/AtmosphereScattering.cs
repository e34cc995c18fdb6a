/*
 * Builds the mesh for an atmosphere shell that is turned to match the camera: 65 angular columns
 * by 8 height rings, all on a sphere of the given radius, rising from the disc plane toward
 * negative z and coloured by a vertical gradient texture. Awake caches the mesh components. Start
 * builds the mesh and material once from the inspector values and picks the first camera if none
 * is assigned. Update then copies that camera's rotation every frame. Changing radius or the
 * gradient after Start leaves the built mesh and texture unchanged.
 */
using UnityEngine;

/// <summary>
/// Объект истонения частиц атмосферы
/// </summary>
public class AtmosphereScattering : MonoBehaviour {

    /// <summary>
    /// количество угловых делений 
    /// </summary>
    private const int details = 64;

    /// <summary>
    /// размер текстуры атмосферы
    /// </summary>
    private const int textureSize = 32;

    #region PublicData

    /// <summary>
    /// Цвет атмосферы в зависимости от точки на текстуре
    /// </summary>
    [SerializeField]
    public Gradient atmosphereColor;

    /// <summary>
    /// Радиус атмосферы 
    /// </summary>
    [SerializeField]
    public float radius = 6.0f;

    /// <summary>
    /// Число, отвечающее за угол обзора
    /// </summary>
    [SerializeField]
    public float visibleAngle = 20f;

    /// <summary>
    /// Объект камеры относительно которого будет ориентироваться обьект
    /// </summary>
    [SerializeField]
    public Transform targetCameraTransform;

    #endregion

    #region PrivateData

    /// <summary>
    /// Ссылка на meshFilter
    /// </summary>
    MeshFilter meshFilter;

    /// <summary>
    /// Ссылка на meshRenderer
    /// </summary>
    MeshRenderer meshRenderer;

    /// <summary>
    /// Ссылка на transform этого объекта
    /// </summary>
    Transform objectTransform;

    #endregion

    #region SystemMethods
    private void Awake()
    {
        // The components are fetched in Awake so that they exist before Start fills them with the
        // mesh and material.
        meshFilter = Utils.GetOrCreateComponent<MeshFilter>(gameObject);
        meshRenderer = Utils.GetOrCreateComponent<MeshRenderer>(gameObject);

        objectTransform = this.transform;
    }

    // Use this for initialization
    private void Start () {

        // The mesh is built only here, from the radius value as it is at Start.
        meshFilter.mesh = CreateDiscMesh(radius);
        meshRenderer.sharedMaterial = CreateMaterial();

        // With no camera assigned, the first entry of Camera.allCameras is used.
        if (targetCameraTransform == null)
            targetCameraTransform = Camera.allCameras[0].transform;
    }

    /// <summary>
    /// Создает меш (диск) атмосферы
    /// </summary>
    /// <param name="innerRadius">Внутренний радиус диска атмосферы</param>
    private Mesh CreateDiscMesh(float innerRadius)
    {
        // The 65th column repeats the first at 360°, so u can run from 0 to 1 without wrapping
        // back. With details = 64, each step is 5.625°.
        int vertexAngleCount = details + 1;
        int vertexHeightCount = 8;

        Vector3[] normals = new Vector3[vertexAngleCount * vertexHeightCount];
        Vector3[] vertexMeshComponent = new Vector3[vertexAngleCount * vertexHeightCount];
        Vector2[] uv = new Vector2[vertexAngleCount * vertexHeightCount];
        Color[] colors = new Color[vertexAngleCount * vertexHeightCount];

        // Two triangles of 3 indices for each quad between neighbouring columns and rings: 64 * 7
        // * 6 = 2688 indices.
        int[] triangles = new int[details * (vertexHeightCount - 1) * 6];

        // вычисление нормалей
        for (int heightStep = 0; heightStep < vertexHeightCount; heightStep++)
        {
            // Ring heightStep is tilted heightStep * 11 degrees out of the disc plane, so the
            // rings run from 0° to 77°. Ring 7 has sine ≈ 0.974 (the z depth) and cosine ≈ 0.225
            // (the in-plane scale).
            var angleForHeightStep = Mathf.Sin((heightStep * 11) / 180f * Mathf.PI);
            var radiusForHeightStep = Mathf.Cos((heightStep * 11) / 180f * Mathf.PI);

            for (int angleStep = 0; angleStep <= details; angleStep++)
            {
                // This works out to angleStep * 5.625°, in radians. At angleStep 0 the division
                // gives infinity, and 360 over infinity is 0, so the first column sits at 0°. At
                // angleStep 16 the angle is 90°.
                var angle = (360f / ((float)details / angleStep)) / 180f * Mathf.PI;

                // Vertex index is angleStep * 8 + heightStep, so each angular column keeps its 8
                // rings together. The vector is already unit length because cos² + sin² = 1.
                normals[angleStep * vertexHeightCount + heightStep] = new Vector3(Mathf.Cos(angle) * radiusForHeightStep, Mathf.Sin(angle) * radiusForHeightStep, -angleForHeightStep).normalized;
            }
        }

        // вычисление вершин
        for (int heightStep = 0; heightStep < vertexHeightCount; heightStep++)
        {
            for (int angleStep = 0; angleStep <= details; angleStep++)
            {
                // Scaling the unit normal by innerRadius puts every vertex on a sphere of that
                // radius, centred on this object.
                vertexMeshComponent[angleStep * vertexHeightCount + heightStep] = normals[angleStep * vertexHeightCount + heightStep] * innerRadius;
                colors[angleStep * vertexHeightCount + heightStep] = new Color(1, 1, 1);

                // u follows the angle from 0 to 1; v is heightStep / 7, so ring 0 gets v = 0 and
                // ring 7 gets v = 1.
                uv[angleStep * vertexHeightCount + heightStep] = new Vector2(1.0f * angleStep / details, (heightStep * 1.0f) / (vertexHeightCount - 1));
            }
        }

        // вычисление полигонов
        for (int heightStep = 0; heightStep < vertexHeightCount - 1; heightStep++)
            for (int angleStep = 0; angleStep < details; angleStep++)
            {
                // Quad (angleStep, heightStep) writes its six indices from (angleStep * 7 +
                // heightStep) * 6. For angleStep 1 and heightStep 2 that is index 54, giving
                // triangles 10, 11, 18 and 18, 11, 19. Their winding order decides which side
                // faces out.
                triangles[(angleStep * (vertexHeightCount - 1) + heightStep) * 6 + 0] = angleStep * vertexHeightCount + heightStep;
                triangles[(angleStep * (vertexHeightCount - 1) + heightStep) * 6 + 1] = angleStep * vertexHeightCount + (heightStep + 1);
                triangles[(angleStep * (vertexHeightCount - 1) + heightStep) * 6 + 2] = (angleStep + 1) * vertexHeightCount + heightStep;

                triangles[(angleStep * (vertexHeightCount - 1) + heightStep) * 6 + 3] = (angleStep + 1) * vertexHeightCount + heightStep;
                triangles[(angleStep * (vertexHeightCount - 1) + heightStep) * 6 + 4] = angleStep * vertexHeightCount + (heightStep + 1);
                triangles[(angleStep * (vertexHeightCount - 1) + heightStep) * 6 + 5] = (angleStep + 1) * vertexHeightCount + (heightStep + 1);
            }

        Mesh discMesh = new Mesh();
        discMesh.vertices = vertexMeshComponent;
        discMesh.uv = uv;
        discMesh.colors = colors;
        discMesh.triangles = triangles;
        discMesh.normals = normals;

        return discMesh;
    }

    /// <summary>
    /// Создает материал с оформлением атмосферы по указанному градиенту
    /// </summary>
    private Material CreateMaterial()
    {
        // 32 × 32 pixels at 4 bytes each (RGBA) makes 4096 bytes. This layout must match the
        // RGBA32 format used below.
        byte[] textData = new byte[textureSize * 4 * textureSize];
        Color color;
        for (int x = 0; x < textureSize; x++)
            for (int y = 0; y < textureSize; y++)
            {
                // Colour depends only on the row y, so the gradient runs from row 0 (gradient 0)
                // to row 31 (gradient 1). With Unity's bottom-left texture origin, ring 0 (v = 0)
                // gets the start of the gradient.
                color = atmosphereColor.Evaluate((float)y / (textureSize - 1));

                // Each channel is truncated to a byte: 1.0 becomes 255 and 0.5 becomes 127.
                textData[(x + y * textureSize) * 4] = (byte)(color.r * 255);
                textData[(x + y * textureSize) * 4 + 1] = (byte)(color.g * 255);
                textData[(x + y * textureSize) * 4 + 2] = (byte)(color.b * 255);
                textData[(x + y * textureSize) * 4 + 3] = (byte)(color.a * 255);
            }
        Texture2D texture = new Texture2D(textureSize, textureSize, TextureFormat.RGBA32, false);
        texture.LoadRawTextureData(textData);
        // Apply uploads the raw bytes to the GPU texture; without it the loaded data would not be
        // used.
        texture.Apply();
        texture.filterMode = FilterMode.Trilinear;
        // Clamp stops sampling near v = 1 from blending in colours from v = 0.
        texture.wrapMode = TextureWrapMode.Clamp;
        Material resultMaterial = new Material(Shader.Find("Sprites/Diffuse"));
        resultMaterial.mainTexture = texture;

        return resultMaterial;
    }

    // Update is called once per frame
    private void Update () {
        // Only rotation follows the camera; the position and the mesh stay fixed.
        if (targetCameraTransform != null)
            objectTransform.rotation = this.targetCameraTransform.rotation;
    }
    #endregion
}

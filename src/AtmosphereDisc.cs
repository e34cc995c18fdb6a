using UnityEngine;

/// <summary>
/// Объект атмосферного диска
/// </summary>
public class AtmosphereDisc : MonoBehaviour {

    /// <summary>
    /// количество угловых делений 
    /// </summary>
    private const int details = 64;

    /// <summary>
    /// размер текстуры атмосферы
    /// </summary>
    private const int textureSize = 16;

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
    /// outerRadius атмосферы
    /// </summary>
    [SerializeField]
    public float outerRadius = 6.6f;

    /// <summary>
    /// Обьект камеры относительно которого будет ориентироваться диск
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

    /// <summary>
    /// Расстояние до камеры
    /// </summary>
    float distanceToCamera;

    /// <summary>
    /// Лист нормалей(для изменения базиса отображения в случае изменения растояния до камеры)
    /// </summary>
    Vector3[] normals;

    /// <summary>
    /// Лист вершин(для изменения базиса отображения в случае изменения растояния до камеры)
    /// </summary>
    Vector3[] vertexMeshComponent;

    #endregion

    #region SystemFunctions
    /// <summary>
    /// Fetched in Awake so they exist before Start builds the mesh.
    /// </summary>
    private void Awake()
    {
        meshFilter = Utils.GetOrCreateComponent<MeshFilter>(gameObject);        
        meshRenderer = Utils.GetOrCreateComponent<MeshRenderer>(gameObject);

        objectTransform = this.transform;
    }

    // Use this for initialization
    private void Start ()
    {
        // The mesh must exist before Update, because RefreshAtmosphericCone writes into the arrays
        // CreateDiscMesh allocates.
        meshFilter.mesh = CreateDiscMesh(radius, outerRadius);
        meshRenderer.sharedMaterial = CreateMaterial();

        // Falls back to the first camera; with no camera the index throws.
        if (targetCameraTransform == null)
            targetCameraTransform = Camera.allCameras[0].transform;
    }

    /// <summary>
    /// Пересчитывает отображение конуса атмосферы в соответствии с расстоянием до камеры
    /// </summary>
    /// <param name="innerRadius">Внутренний радиус диска атмосферы</param>
    /// <param name="outerRadius">Внешний радиус диска атмосферы</param>
    private void RefreshAtmosphericCone(float innerRadius, float outerRadius)
    {
        // Runs only while the camera is outside the outer radius; nearer, Acos would get a ratio
        // above 1, so the mesh keeps its last shape.
        if (outerRadius < distanceToCamera)
        {
            // Example: outerRadius 6.6 at distance 13.2 gives ratio 0.5, angle 60°, xz -0.5 and y
            // about 0.87, tilting the ring toward -z.
            var angle = Mathf.Acos(outerRadius / distanceToCamera);
            var xz = -Mathf.Cos(angle);
            var y = Mathf.Sin(angle);

            for (int angleStep = 0; angleStep <= details; angleStep++)
            {
                // Equals angleStep / details * 2π, e.g. step 16 gives π/2; at step 0 the float
                // division yields infinity, so the angle is 0 without an exception.
                var angle1 = (360f / ((float)details / angleStep)) / 180f * Mathf.PI;

                normals[angleStep * 2] = new Vector3(Mathf.Cos(angle1) * y, Mathf.Sin(angle1) * y, xz).normalized;
                normals[angleStep * 2 + 1] = new Vector3(Mathf.Cos(angle1) * y, Mathf.Sin(angle1) * y, xz).normalized;
            }

            for (int angleStep = 0; angleStep <= details; angleStep++)
            {
                vertexMeshComponent[angleStep * 2] = normals[angleStep * 2] * innerRadius;
                vertexMeshComponent[angleStep * 2 + 1] = normals[angleStep * 2 + 1] * outerRadius;
            }

            // Whole arrays are reassigned because Mesh copies them on set; editing the fields
            // alone would not update the mesh.
            meshFilter.mesh.normals = normals;
            meshFilter.mesh.vertices = vertexMeshComponent;
        }
    }

    /// <summary>
    /// Создает меш (диск) атмосферы
    /// </summary>
    /// <param name="innerRadius">Внутренний радиус диска атмосферы</param>
    /// <param name="outerRadius">Внешний радиус диска атмосферы</param>
    private Mesh CreateDiscMesh(float innerRadius, float outerRadius)
    {
        // details + 1 columns duplicate the seam vertex so u runs from 0 to 1; 64 gives 130
        // vertices, even indices inner, odd outer.
        int vertexCount = (details + 1) * 2;
        this.normals = new Vector3[vertexCount];
        this.vertexMeshComponent = new Vector3[vertexCount];
        Vector2[] uv = new Vector2[vertexCount];
        Color[] colors = new Color[vertexCount];

        // One quad of two triangles per segment: 64 × 2 × 3 = 384 indices.
        int[] triangles = new int[details * 2 * 3];

        for (int angleStep = 0; angleStep <= details; angleStep++)
        {
            var angle = (360f / ((float)details / angleStep)) / 180f * Mathf.PI;

            normals[angleStep * 2] = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0).normalized;
            normals[angleStep * 2 + 1] = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0).normalized;
        }

        for (int angleStep = 0; angleStep <= details; angleStep++)
        {
            vertexMeshComponent[angleStep * 2] = normals[angleStep * 2] * innerRadius;
            vertexMeshComponent[angleStep * 2 + 1] = normals[angleStep * 2 + 1] * outerRadius;
        }

        for (int angleStep = 0; angleStep <= details; angleStep++)
        {
            colors[angleStep * 2] = new Color(1, 1, 1);
            colors[angleStep * 2 + 1] = new Color(1, 1, 1);

            // v is 0 on the inner edge and 1 on the outer, matching the gradient along texture y.
            uv[angleStep * 2] = new Vector2(1.0f * angleStep / details, 0);
            uv[angleStep * 2 + 1] = new Vector2(1.0f * angleStep / details, 1);
        }

        for (int angleStep = 0; angleStep < details; angleStep++)
        {
            triangles[angleStep * 6 + 0] = angleStep * 2 + 0;
            triangles[angleStep * 6 + 1] = (angleStep + 1) * 2 + 0;
            triangles[angleStep * 6 + 2] = angleStep * 2 + 1;

            triangles[angleStep * 6 + 3] = angleStep * 2 + 1;
            triangles[angleStep * 6 + 4] = (angleStep + 1) * 2 + 0;
            triangles[angleStep * 6 + 5] = (angleStep + 1) * 2 + 1;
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
        // RGBA32 takes four bytes per pixel: 16 × 16 × 4 = 1024.
        byte[] textData = new byte[textureSize * 4 * textureSize];
        Color color;
        for (int x = 0; x < textureSize; x++)
            for (int y = 0; y < textureSize; y++)
            {
                // Colour depends only on y: row 0 samples the gradient at 0, row 15 at 1.
                color = atmosphereColor.Evaluate((float)y / (textureSize - 1));

                textData[(x + y * textureSize) * 4] = (byte)(color.r * 255);
                textData[(x + y * textureSize) * 4 + 1] = (byte)(color.g * 255);
                textData[(x + y * textureSize) * 4 + 2] = (byte)(color.b * 255);
                textData[(x + y * textureSize) * 4 + 3] = (byte)(color.a * 255);
            }
        Texture2D texture = new Texture2D(textureSize, textureSize, TextureFormat.RGBA32, false);
        texture.LoadRawTextureData(textData);
        texture.Apply();
        texture.filterMode = FilterMode.Trilinear;
        texture.wrapMode = TextureWrapMode.Clamp;
        Material resultMaterial = new Material(Shader.Find("Sprites/Diffuse"));
        resultMaterial.mainTexture = texture;

        return resultMaterial;
    }

    // Update is called once per frame
    private void Update ()
    {
        if (targetCameraTransform != null)
        {
            // Copying the camera rotation keeps the disc facing the viewer.
            objectTransform.rotation = this.targetCameraTransform.rotation;

            var tempDistance = (objectTransform.position - targetCameraTransform.position).magnitude;
            // Exact float comparison; the cone is rebuilt only when the distance changes, and the
            // stored distance starts at 0, so the first Update rebuilds unless the camera sits on
            // the object.
            if (tempDistance != distanceToCamera)
            {
                distanceToCamera = tempDistance;
                RefreshAtmosphericCone(radius, outerRadius);
            }
        }
    }
    #endregion
}

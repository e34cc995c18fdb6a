/*
 * Draws an arc of a circle in the object's local XZ plane with a LineRenderer, fading from opaque
 * white at the start to transparent at the end. Create adds the component at runtime and sets the
 * radius, start angle and material. Awake caches the transform, and Start finds or adds the
 * LineRenderer, fills its points, and turns the object about Y to the start angle.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class OrbitalLine : MonoBehaviour
{
    public float startLineWidht = 0.065f;
    public float finalLineWidht = 0.055f;
    public int details = 85;
    public float radius = 1f;
    public float sectorAngle = 220f;
    public float startAngle = 0.0f;

    public Material lineMaterial;

    private Transform selfTransform;
    private LineRenderer line;

    public static OrbitalLine Create(GameObject gameObject, float radius, float startAngle, Material material)
    {
        var orbita = gameObject.AddComponent<OrbitalLine>();
        orbita.lineMaterial = material;
        orbita.radius = radius;
        orbita.startAngle = startAngle;
        // This relies on AddComponent running Awake on an active object, which caches
        // selfTransform before this line uses it.
        orbita.selfTransform.eulerAngles = new Vector3(0.0f, startAngle, 0.0f);
        return orbita;
    }

    private void Awake()
    {
        selfTransform = transform;
    }

    void Start()
    {
        line = gameObject.GetComponent<LineRenderer>();

        if (line == null)
        {
            line = gameObject.AddComponent<LineRenderer>();
        }

        SetLineParams(details);
        selfTransform.eulerAngles = new Vector3(0.0f, startAngle, 0.0f);
    }

    void SetLineParams(int details)
    {
        line.SetWidth(startLineWidht, finalLineWidht);
        line.SetColors(new Color(1, 1, 1, 1), new Color(1, 1, 1, 0)); // Set Color с бесцветным концом полной дуги, для антиалисинга

        if (lineMaterial != null) 
        {
            line.sharedMaterial = lineMaterial;
        }

        line.SetVertexCount(details);

        // Point i sits at i times -sectorAngle/(details-1) degrees around Y from (radius,0,0), so
        // the first point is at 0 and the last at -sectorAngle; with 85 points and 220 degrees
        // each step is about -2.62 degrees.
        for (int i = 0; i < details; i++)
        {
            // Math to get Quaternion
            line.SetPosition(i, (Quaternion.AngleAxis(i * (-1.0f * sectorAngle / (details - 1)), new Vector3(0f, 1f, 0f)) * new Vector3(radius, 0f, 0f)));
        }

        // It makes line local to selfTransform, so you can move this object to work with line
        line.useWorldSpace = false;
    }
}

/*
 * Builds the scene object for one star or planet from its map record. Generate creates a holder
 * object and has GeneratePlanet attach and configure a PlanetarMesh child. It places that child on
 * the local X axis at the orbit distance, adds a click collider for non-stars and draws the orbit
 * line. The holder is the collider's parent, and StarSystemState relies on that when matching
 * clicks.
 */
using UnityEngine;

public class PlanetarController : MonoBehaviour
{
    public PlanetarMesh planetarMesh;
    SphereCollider planetCollider;

    public static PlanetarController Generate(Transform transform, StarMap.SpaceObject props)
    {
        var newObj = new GameObject(props.name);
        newObj.transform.parent = transform;
        var script = newObj.AddComponent<PlanetarController>();
        script.GeneratePlanet(props);
        script.planetarMesh.transform.localPosition = new Vector3(props.distance, 0);
        if (props.type != SpaceObjectType.star)
        {
            script.planetCollider = script.planetarMesh.gameObject.AddComponent<SphereCollider>();
            // Stars get no collider, so they cannot be clicked; the radius is 1.5 times size, e.g.
            // 0.6 for a planet of size 0.4.
            script.planetCollider.radius = props.size * 1.5f;
        }
        Material material = Resources.Load<Material>("Meshes/Planets/Materials/planet_line");
        OrbitalLine.Create(script.gameObject, props.distance, props.angle, material);
        return script;
    }

    void Start()
    {
    }

    PlanetarMesh GeneratePlanet(StarMap.SpaceObject planet)
    {
        GameObject obj = new GameObject();
        obj.transform.parent = transform;
        planetarMesh = obj.AddComponent<PlanetarMesh>();
        GradientColorKey[] colorKeys = new GradientColorKey[planet.colorKeys.Length];
        for (int colorIndex = 0; colorIndex < planet.colorKeys.Length; colorIndex++)
        {
            // Keys are spaced at index divided by length, so four colours sit at times 0, 0.25,
            // 0.5 and 0.75; the gradient's existing alpha keys are kept.
            colorKeys[colorIndex] = new GradientColorKey(planet.colorKeys[colorIndex], (float)colorIndex / planet.colorKeys.Length);
        }
        planetarMesh.groundColor.SetKeys(colorKeys, planetarMesh.groundColor.alphaKeys);
        planetarMesh.radius = planet.size;
        planetarMesh.textureSize = 64;
        planetarMesh.isGasGiant = planet.type == SpaceObjectType.gasGiant;
        planetarMesh.details = 6;
        planetarMesh.isUnlit = planet.type == SpaceObjectType.star;
        return planetarMesh;
    }

    void Update()
    {
    }
}

/*
 * Checks the generated meshes, textures, line renderers and moving panels that the game scenes
 * build. Each test resets the engine, then changes scenes with Application.LoadLevelAsync or
 * Game.SetGameState and advances time with Engine.Run before reading components. Counts come from
 * vertex arrays, material textures and line positions, with positions compared within small
 * tolerances.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Meshes and pieces that the scenes hold (J17).
/// </summary>
public class ScenePieceTests
{
    public ScenePieceTests()
    {
        // xUnit creates a new instance per test, so each test starts from a reset engine.
        Engine.Reset();
    }

    [Fact]
    public void J17_PlanetsAtmosphereStarFieldOrbitsAndPanelsInTheGameScene()
    {
        // The menu is loaded and Player.info set before GameScene, so the game scene has a player
        // to read.
        Application.LoadLevelAsync("MainMenu");
        Engine.Run(0.1f);
        Player.info = new Player();
        Application.LoadLevelAsync("GameScene");
        Engine.Run(0.2f);
        // The star field mesh has 2000 vertices.
        Assert.Equal(2000, Object.FindObjectOfType<StarField>().GetComponent<MeshFilter>().mesh.vertices.Length);

        Game.SetGameState(Game.State.StarSystem);
        Engine.Run(0.2f);
        var planets = Object.FindObjectsOfType<PlanetarMesh>();
        // The system makes one PlanetarMesh per object of star 0.
        Assert.Equal(StarMap.Stars[0].objects.Count, planets.Length);
        foreach (var planet in planets)
        {
            // 6 * 7 * 7 = 294 vertices, and six materials each carry a texture.
            Assert.Equal(6 * 7 * 7, planet.GetComponent<MeshFilter>().mesh.vertices.Length);
            var textures = planet.GetComponent<MeshRenderer>().sharedMaterials.Select(m => (Texture2D)m.mainTexture).ToArray();
            Assert.Equal(6, textures.Length);
            // Over ten distinct texel values, so a texture is not one flat colour.
            Assert.True(textures[0].data.Distinct().Count() > 10);
        }
        // Every orbit line has 85 points.
        Assert.All(Object.FindObjectsOfType<OrbitalLine>(), line => Assert.Equal(85, line.GetComponent<LineRenderer>().positions.Length));

        // Lands on the first object of star 0 whose type is planet.
        Player.info.currentObjectId = StarMap.Stars[0].objects.FindIndex(o => o.type == SpaceObjectType.planet);
        Game.SetGameState(Game.State.PlanetarScene);
        Engine.Run(0.2f);
        var surface = Object.FindObjectsOfType<PlanetarMesh>().Single();
        // The landed surface has 6 * 19 * 19 = 2166 vertices. The disc has 130 and the scattering
        // 520, and both take the camera's rotation.
        Assert.Equal(6 * 19 * 19, surface.GetComponent<MeshFilter>().mesh.vertices.Length);
        var camera = Camera.main.transform;
        var disc = Object.FindObjectOfType<AtmosphereDisc>();
        var scattering = Object.FindObjectOfType<AtmosphereScattering>();
        Assert.Equal(130, disc.GetComponent<MeshFilter>().mesh.vertices.Length);
        Assert.Equal(520, scattering.GetComponent<MeshFilter>().mesh.vertices.Length);
        Assert.Equal(camera.rotation, disc.transform.rotation);
        Assert.Equal(camera.rotation, scattering.transform.rotation);
        Assert.NotNull(disc.GetComponent<MeshRenderer>().sharedMaterial);
        Assert.NotNull(scattering.GetComponent<MeshRenderer>().sharedMaterial);

        // Another planet frees the mesh, textures and materials of the one before.
        var mesh = surface.GetComponent<MeshFilter>().mesh;
        var material = surface.GetComponent<MeshRenderer>().sharedMaterials[0];
        var texture = material.mainTexture;
        Player.info.currentObjectId = 0;
        Game.SetGameState(Game.State.StarSystem);
        Game.SetGameState(Game.State.PlanetarScene);
        Engine.Run(0.2f);
        // The references are compared with Unity's == null, which is true once an object is
        // destroyed. Landing on object 0 destroys the previous mesh, material and texture.
        Assert.True(mesh == null && material == null && texture == null);

        Game.SetGameState(Game.State.ShipDetails);
        var panels = Object.FindObjectsOfType<FoldController>();
        Engine.Run(1.5f);
        // Ship detail panels read y 0.5 after 1.5 s and 0 after 3 s more.
        Assert.All(panels, panel => Assert.True(panel.transform.localPosition.y == 0.5f));
        Engine.Run(3);
        Assert.All(panels, panel => Assert.True(panel.transform.localPosition.y == 0));
    }

    [Fact]
    public void AtmosphereConeFollowsTheCameraWhileItIsOutside()
    {
        var camera = new GameObject("Camera", typeof(Camera));
        // The camera sits 13.2 units out on -z, and the test name gives that position as outside.
        camera.transform.position = new Vector3(0, 0, -13.2f);
        var disc = Engine.Make<AtmosphereDisc>("Atmosphere");
        disc.atmosphereColor = new Gradient();
        disc.targetCameraTransform = camera.transform;
        Engine.Run(0.1f);

        var vertices = disc.GetComponent<MeshFilter>().mesh.vertices;
        // The first two vertices lie along (0.866, 0, -0.5), at lengths 6 and 6.6.
        Assert.True((vertices[0] - new Vector3(0.866f, 0, -0.5f) * 6).magnitude < 0.01f);
        Assert.True((vertices[1] - new Vector3(0.866f, 0, -0.5f) * 6.6f).magnitude < 0.01f);

        camera.transform.position = new Vector3(0, 0, -5);
        Engine.Run(0.1f);
        // With the camera moved to 5 units, the vertices stay as they were.
        Assert.Equal(vertices, disc.GetComponent<MeshFilter>().mesh.vertices);
    }

    [Fact]
    public void PanelWaitsMovesAndStopsAtItsEnd()
    {
        var panel = Engine.Make<FoldController>("Panel");
        Engine.Run(0.1f);
        // Unfolding leaves y near 0 after 0.1 s, 0.5 after 0.5 s and 1 later, where it stays.
        // Folding brings it back to 0.5 after 0.5 s.
        panel.folded = false;
        Engine.Run(0.1f);
        Assert.Equal(0, panel.transform.localPosition.y, 2);
        Engine.Run(0.4f);
        Assert.Equal(0.5f, panel.transform.localPosition.y, 2);
        Engine.Run(1);
        Assert.Equal(1, panel.transform.localPosition.y);
        panel.folded = true;
        Engine.Run(0.5f);
        Assert.Equal(0.5f, panel.transform.localPosition.y, 2);
    }

    [Fact]
    public void OrbitIsAnArcOfItsSectorTurnedToItsStartAngle()
    {
        var planet = new GameObject("Planet");
        // An orbit of radius 2 with start angle 30, given no parent.
        OrbitalLine.Create(planet, 2, 30, null);
        Engine.Run(0.1f);

        var line = planet.GetComponent<LineRenderer>();
        Assert.False(line.useWorldSpace);
        // Positions are local: index 0 is (2, 0, 0), index 42 is turned by -110 degrees and index
        // 84 by -220. The 85 points therefore span 220 degrees, and the planet object turns 30
        // degrees about y.
        Assert.Equal(new Vector3(2, 0, 0), line.positions[0]);
        Assert.True((line.positions[42] - Quaternion.AngleAxis(-110, Vector3.up) * new Vector3(2, 0, 0)).magnitude < 0.001f);
        Assert.True((line.positions[84] - Quaternion.AngleAxis(-220, Vector3.up) * new Vector3(2, 0, 0)).magnitude < 0.001f);
        Assert.True((planet.transform.rotation * Vector3.forward - Quaternion.Euler(0, 30, 0) * Vector3.forward).magnitude < 0.001f);
    }
}

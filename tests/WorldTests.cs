/*
 * Tests the static player record and its save, the Logic trigger table, the generated StarMap
 * galaxy, Noise.Perlin and the Utils angle helpers. Player.info and Logic.triggers are shared
 * static state, so each test that uses them first assigns fresh instances.
 */
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using Xunit;

/// <summary>
/// The player's record and its save, the generated galaxy, noise and angles.
/// </summary>
public class WorldTests
{
    public WorldTests()
    {
        // xUnit builds a new instance for every test, so this path is set before each one.
        Application.persistentDataPath = Engine.dataFolder;
    }

    [Fact]
    public void VisitedPointsAreKeptPerStarAndPlanet()
    {
        // A fresh record keeps visits from earlier tests from leaking in.
        Player.info = new Player() { starId = 2, currentObjectId = 1 };
        Assert.False(Player.IsPlanetVisited(1));
        // Visiting point 4 of the current planet also marks planet 1 of star 2 as visited.
        Player.VisitPoint(4);
        Player.DiscoverPoint(5);

        Assert.True(Player.IsPlanetVisited(1));
        Assert.True(Player.IsPointVisited(4));
        // Discovering and visiting are tracked apart: point 4 was visited but never discovered.
        Assert.False(Player.IsPointDiscovered(4));
        Assert.True(Player.IsPointDiscovered(5));
        // Visits are keyed by planet, so on planet 2 point 4 is unvisited.
        Player.info.currentObjectId = 2;
        Assert.False(Player.IsPointVisited(4));
        // They are keyed by star too, so planet 1 of star 3 counts as new.
        Player.info.starId = 3;
        Assert.False(Player.IsPlanetVisited(1));
    }

    [Fact]
    public void SaveAndLoadBringBackPlaceVisitsAndTriggers()
    {
        Player.info = new Player() { currentObjectId = 2, scannerPower = 1 };
        Player.info.StarId = 7;
        Player.VisitPoint(3);
        Logic.triggers = new Logic();
        Logic.triggers.triggerList.Add("transuranic", new Logic.Trigger("transuranic", 12, Logic.Trigger.Type.resource));
        Logic.triggers["grib"] = 1;
        Player.Save("/round.xml");

        // Changes made after the save must be undone by the load: grib returns to 1 and other
        // disappears.
        Logic.triggers["grib"] = 5;
        Logic.triggers["other"] = 1;
        Player.Load("/round.xml");

        Assert.Equal(7, Player.info.StarId);
        Assert.Equal(2, Player.info.currentObjectId);
        Assert.Equal(1, Player.info.scannerPower);
        Assert.True(Player.IsPointVisited(3));
        Assert.Equal(12, Logic.triggers["transuranic"]);
        Assert.Equal(1, Logic.triggers["grib"]);
        Assert.False(Logic.triggers.triggerList.ContainsKey("other"));
        // A trigger of resource type also appears in ResourceList with its value.
        Assert.Contains(Player.info.ResourceList, t => t.name == "transuranic" && t.value == 12);
        Assert.True(Player.IsHaveSaveFile("/player.xml"));

        // Loading a file that does not exist leaves a reset state: StarId 0 and no triggers.
        Player.Load("/none.xml");
        Assert.Equal(0, Player.info.StarId);
        Assert.Empty(Logic.triggers.triggerList);
    }

    [Fact]
    public void GalaxyHasContiguousIdsAndPlanetsWithNumberedPoints()
    {
        var stars = StarMap.Stars;
        Assert.True(stars.Count > 300);
        // Each star's index equals its list position, and the nearest star to its own position is
        // itself.
        for (int i = 0; i < stars.Count; i++)
        {
            Assert.Equal(i, stars[i].index);
            Assert.Equal(i, StarMap.GetNearestStar(stars[i].position));
            Assert.Equal(SpaceObjectType.star, stars[i].objects[0].type);
            // The star itself is objects[0], so this allows three to seven planets.
            Assert.InRange(stars[i].objects.Count, 4, 8);
            foreach (var planet in stars[i].objects.Skip(1))
            {
                // Gas giants carry no points; other planets have none or ids 0 to n-1 in order.
                if (planet.type == SpaceObjectType.gasGiant)
                    Assert.Null(planet.points);
                else if (planet.points != null)
                    Assert.Equal(Enumerable.Range(0, planet.points.Length), planet.points.Select(p => p.id));
            }
        }
        Assert.Contains(stars.SelectMany(s => s.objects), o => o.type == SpaceObjectType.gasGiant);
    }

    [Fact]
    public void GalaxySavedAndReadBackIsTheSame()
    {
        StarMap.Save("/map_copy.xml");
        // Comparing the XML text of both lists checks every serialized field at once.
        var serializer = new XmlSerializer(typeof(System.Collections.Generic.List<StarMap.StarSystem>));
        var original = new StringWriter();
        var copy = new StringWriter();
        serializer.Serialize(original, StarMap.Stars);
        serializer.Serialize(copy, StarMap.LoadFromFile("/map_copy.xml").stars);
        Assert.Equal(original.ToString(), copy.ToString());
    }

    [Fact]
    public void NoiseRepeatsAndStaysWithinHalf()
    {
        var values = Enumerable.Range(0, 2000).Select(i => Noise.Perlin(new Vector3(i * 0.37f, -i * 0.11f, i * 0.05f), 3.1f)).ToArray();
        Assert.All(values, v => Assert.InRange(v, -0.5f, 0.5f));
        Assert.Equal(values[123], Noise.Perlin(new Vector3(123 * 0.37f, -123 * 0.11f, 123 * 0.05f), 3.1f));
        // More than 1900 distinct values out of 2000 rules out a constant or coarse output.
        Assert.True(values.Distinct().Count() > 1900);
    }

    /// <summary>
    /// Degrees run clockwise from +y: (1,0) gives 90 and (-1,-1) gives 225.
    /// </summary>
    [Theory]
    [InlineData(0, 1, 0)]
    [InlineData(1, 0, 90)]
    [InlineData(0, -1, 180)]
    [InlineData(-1, -1, 225)]
    [InlineData(-1, 0, 270)]
    public void AngleRunsFromUpTowardsRight(float x, float y, float angle)
    {
        Assert.Equal(angle, Utils.GetAngle(new Vector2(x, y)), 3);
    }

    /// <summary>
    /// From 350 towards 10 the shorter way crosses 360, giving 355; with step 30 from 10, the
    /// 20-degree gap is closed exactly at 350.
    /// </summary>
    [Theory]
    [InlineData(350, 10, 5, 355)]
    [InlineData(10, 350, 5, 5)]
    [InlineData(5, 350, 10, 355)]
    [InlineData(10, 350, 30, 350)]
    public void RotationTakesTheShorterWayByAtMostTheStep(float current, float need, float step, float result)
    {
        Assert.Equal(result, Utils.RotateToAngle(current, need, step), 3);
    }
}

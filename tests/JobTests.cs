/*
 * Plays the whole game through Host.Play and checks what it prints, one test per player job.
 * Host.Play takes a number, a script of semicolon-separated steps (press, click, wait, key, drag,
 * scroll, look) and an optional data folder, and returns the text output. Host.LastLook cuts the
 * last look block out of that output as lines. Tests compare the screen, its buttons, sprite
 * colours and object positions in those lines, and also read the player.xml and map.xml files left
 * in the folder. Shared script prefixes such as Host.Land and Host.JumpAndBattle put several tests
 * in the same game position. In these looks, 640 360 is where the current star and a focused
 * planet show.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each job as a player runs it from the host (J-numbers as the design names them).
/// </summary>
public class JobTests
{
    [Fact]
    public void J1_LaunchShowsTheMenuWithContinueOnlyWhenASaveExists()
    {
        // Starts from a folder of its own, so the first look runs with neither player.xml nor
        // map.xml present.
        var data = Host.NewDataFolder();
        // A look lists the view or screen, then each button indented two spaces with on or off.
        // With no save, ContinueGame is off and the other three buttons are on.
        Assert.Equal(new[] { "screen MainMenuUI", "  button ContinueGame off", "  button StartNewGame on", "  button Settings on", "  button ExitButton on" },
            Host.LastLook(Host.Play(1, "look", data)));

        // A player.xml holding only starId 0 is enough for the next launch to count as a save.
        File.WriteAllText(Path.Combine(data, "player.xml"), "<Player starId=\"0\" />");
        Assert.Contains("  button ContinueGame on", Host.LastLook(Host.Play(1, "look", data)));
    }

    [Fact]
    public void J2_NewGameGoesToTheStarMapAndTheGalaxyIsMadeOnce()
    {
        var data = Host.NewDataFolder();
        var first = Host.LastLook(Host.Play(2, "press StartNewGame;wait 3;look", data));
        Assert.Equal("view StarMap", first[0]);
        Assert.Equal("screen StarMapUI", first[1]);
        // Keeps the map text so later runs can show it was not rewritten.
        var map = File.ReadAllText(Path.Combine(data, "map.xml"));
        Assert.True(Host.Objects(first, "StarMap/Star(Clone)").Length > 3);

        // This second run passes 7 instead of 2 and uses the same folder. The test still asserts
        // the same map.xml text and the same star positions, so the galaxy is read back from the
        // file rather than made again.
        var second = Host.LastLook(Host.Play(7, "press StartNewGame;wait 3;look", data));
        Assert.Equal(map, File.ReadAllText(Path.Combine(data, "map.xml")));
        Assert.Equal(Host.Objects(first, "Star(Clone)"), Host.Objects(second, "Star(Clone)"));

        // A map file that can't be read is made anew.
        File.WriteAllText(Path.Combine(data, "map.xml"), "<StarMap><stars>");
        // The map file is cut off mid-element. The run must still produce the first look and write
        // back identical text, so the galaxy made anew must match the one made the first time.
        Assert.Equal(first, Host.LastLook(Host.Play(2, "press StartNewGame;wait 3;look", data)));
        Assert.Equal(map, File.ReadAllText(Path.Combine(data, "map.xml")));
    }

    [Fact]
    public void J3_ContinueBringsBackTheSavedStarAndPlanet()
    {
        var data = Host.NewDataFolder();
        // click 665 601 selects the star that J6 shows to be star 1, within jump distance. The
        // jump is then made and saved.
        var jumped = Host.LastLook(Host.Play(2, "press StartNewGame;wait 3;click 665 601;wait 0.5;press StartHyperJump;wait 3;look", data));
        var continued = Host.LastLook(Host.Play(2, "press ContinueGame;wait 3;look", data));

        Assert.Equal("view StarMap", continued[0]);
        // Positions go through Host.Point and are compared in order with a 3-pixel tolerance, not
        // as exact strings.
        var before = Host.Objects(jumped, "Star(Clone)").Select(Host.Point).ToArray();
        var after = Host.Objects(continued, "Star(Clone)").Select(Host.Point).ToArray();
        Assert.Equal(before.Length, after.Length);
        Assert.All(before.Zip(after), pair => Assert.True((pair.First - pair.Second).magnitude < 3));

        // Saved on a planet: the system shows the ship above that planet, and the camera on it.
        var landed = Host.NewDataFolder();
        // Landing and going back to the system leaves a save that names the planet in objId.
        Host.Play(2, Host.Land + ";press StarSystem;wait 3", landed);
        var id = (int)XElement.Load(Path.Combine(landed, "player.xml")).Attribute("objId");
        // The planet name is read from the first s element of map.xml, taking its o child at index
        // objId.
        var planet = XElement.Load(Path.Combine(landed, "map.xml")).Descendants("s").First().Descendants("o").ElementAt(id).Attribute("n").Value;
        var system = Host.LastLook(Host.Play(2, "press ContinueGame;wait 3;press ShowStarSystem;wait 3;look", landed));
        var at = Host.Point(Host.Objects(system, "StarSystem/" + planet + "/").Single());
        // The second and third fields of the ShipMarker line are its x and y.
        var ship = Host.Point(string.Join(" ", system.Single(l => l.EndsWith("StarSystem/ShipMarker")).Split(' ').Skip(1).Take(2)));
        // The camera centres the saved planet within 3 pixels of 640 360. The ship sits at the
        // same x within 3 pixels and between 0 and 20 pixels higher in y.
        Assert.True((at - new Vector2(640, 360)).magnitude < 3);
        Assert.True(Math.Abs(ship.x - at.x) < 3 && ship.y - at.y > 0 && ship.y - at.y < 20);
    }

    [Fact]
    public void J4_SettingsLogsAndExitOrEscapeEndTheGame()
    {
        // The whole output is the single settings log line. No look block follows ExitButton, so
        // the game ended before the look step.
        Assert.Equal("OnSettingsClick\n", Host.Play(1, "press Settings;press ExitButton;look"));
        // Escape on the star map also ends the run before look prints anything.
        Assert.Equal(string.Empty, Host.Play(1, "press StartNewGame;wait 3;key Escape;look"));
    }

    [Fact]
    public void J5_AStarWithinJumpDistanceIsGreenAndCanBeJumpedTo()
    {
        var look = Host.LastLook(Host.Play(2, "press StartNewGame;wait 3;look"));
        // Drops the current star at the centre, which can print as 640 360 or 639 359.
        var stars = Host.Objects(look, "Star(Clone)").Where(p => p != "640 360" && p != "639 359").ToArray();
        // One run clicks every other star in turn, with a look after each, so each look holds one
        // selection.
        var output = Host.Play(2, "press StartNewGame;wait 3;" + string.Concat(stars.Select(p => "click " + p + ";wait 0.5;look;")));

        // Splitting on the view line gives one chunk per look.
        var looks = output.Split("view StarMap").Skip(1).ToArray();
        Assert.Equal(stars.Length, looks.Length);
        // The marker colour fields read 0 1 0 (green) with the jump button on, or 1 0 0 (red) with
        // it off.
        int green = looks.Count(l => l.Contains(" 0 1 0 StarMap/SelectedMarker") && l.Contains("button StartHyperJump on"));
        int red = looks.Count(l => l.Contains(" 1 0 0 StarMap/SelectedMarker") && l.Contains("button StartHyperJump off"));
        Assert.Equal(3, green);  // stars 1, 16 and 17 of this galaxy lie within 5 of star 0
        // Each clicked star must be exactly one of green or red.
        Assert.Equal(stars.Length, green + red);
    }

    [Fact]
    public void J6_HyperJumpMovesToTheStarAndSavesIt()
    {
        var data = Host.NewDataFolder();
        var look = Host.LastLook(Host.Play(2, "press StartNewGame;wait 3;click 665 601;wait 0.5;press StartHyperJump;wait 3;look", data));

        // The jump to the star clicked at 665 601 writes starId 1.
        Assert.Equal("1", XElement.Load(Path.Combine(data, "player.xml")).Attribute("starId").Value);
        // After the jump the current marker is white at the centre, the jump button goes off and
        // no selection marker is left.
        Assert.Contains("sprite 640 360 1 1 1 StarMap/CurrentMarker", look);
        Assert.Contains("  button StartHyperJump off", look);
        Assert.DoesNotContain(look, l => l.Contains("SelectedMarker"));
    }

    [Fact]
    public void J7_StarSystemShowsPlanetsAndTheShipFliesToTheClickedOne()
    {
        var data = Host.NewDataFolder();
        // Planets counted here are one fewer than the o children of the first star in map.xml.
        var system = Host.LastLook(Host.Play(3, "press StartNewGame;wait 3;press ShowStarSystem;wait 3;scroll -10;wait 3;look", data));
        var star = XElement.Load(Path.Combine(data, "map.xml")).Descendants("s").First();
        Assert.Equal("view StarSystem", system[0]);
        Assert.Equal(star.Descendants("o").Count() - 1, Host.Objects(system, "StarSystem/planet").Length);

        // One run does four looks: the system, after clicking a planet, back on the star map, and
        // in ship details reached from the system.
        var output = Host.Play(3, "press StartNewGame;wait 3;press ShowStarSystem;wait 3;look;click 650 521;wait 3;look;press StarMap;wait 3;look;press ShowStarSystem;wait 3;press ShipDetails;wait 3;look");
        // Each chunk begins with the view name, so StartsWith checks the view and then the screen.
        var looks = output.Split("view ").Skip(1).ToArray();
        // Scan stays off until the ship has flown to the clicked planet.
        Assert.Contains("button Scan off", looks[0]);
        Assert.Contains("button Scan on", looks[1]);
        // Within the 60 characters before the planet 0 line there is a sprite at x 640 with y
        // starting in 3, after the flight.
        Assert.Contains("sprite 640 3", looks[1].Substring(looks[1].IndexOf("StarSystem/planet 0") - 60));
        Assert.StartsWith("StarMap\nscreen StarMapUI", looks[2]);
        Assert.StartsWith("LocalSpace\nscreen ShipDetailsUI", looks[3]);
    }

    [Fact]
    public void J8_ScanLandsOrStartsABattleAndAlwaysLandsWhereLandedBefore()
    {
        // The scripted jump ends in the battle view, not a landing.
        Assert.Equal("view Battle", Host.LastLook(Host.Play(3, Host.JumpAndBattle + ";wait 3;look"))[0]);

        var output = Host.Play(2, Host.Land + ";look;press StarSystem;wait 3;press Scan;wait 4;look;press StarSystem;wait 3;press Scan;wait 4;look");
        // Splitting on the landing look and subtracting one counts landings. One comes from
        // Host.Land and one from each of the two scans, so both scans land again.
        Assert.Equal(3, output.Split("view PlanetarSpace\nscreen PlanetarUI").Length - 1);
    }

    [Fact]
    public void J9_CollectingAPointAddsResourcesAndDiscoversItsNeighbours()
    {
        var data = Host.NewDataFolder();
        // click 624 531 hits the interest point shown there after landing.
        var output = Host.Play(2, Host.Land + ";look;click 624 531;wait 1;look;press StarSystem;wait 3", data);
        // Cutting the output before its last view line makes LastLook return the look taken right
        // after landing, before the click.
        var before = Host.LastLook(output.Substring(0, output.LastIndexOf("view ")));
        var after = Host.LastLook(output);

        Assert.Contains("624 531", Host.Objects(before, "InterestPoint"));
        Assert.Contains("transuranic: 0", before.Single(l => l.Contains("DebugResourceInfo")));
        Assert.DoesNotContain("transuranic: 0", after.Single(l => l.Contains("DebugResourceInfo")));
        var save = XElement.Load(Path.Combine(data, "player.xml"));
        // Collecting writes exactly one u element and at least one d element. J10 shows scanners
        // write d elements but no u.
        Assert.Single(save.Descendants("u"));
        Assert.NotEmpty(save.Descendants("d"));
        Assert.NotEqual("0", save.Descendants("t").Single(t => t.Attribute("n").Value == "transuranic").Attribute("v").Value);
    }

    [Fact]
    public void J10_DropScannerSpendsOneAndDiscoversPointsNearTheSpot()
    {
        var data = Host.NewDataFolder();
        // Five more drops after the first make six in total against a starting count of 5.
        var drops = string.Concat(Enumerable.Repeat("press DropScanner;click 640 420;wait 1;", 5));
        var output = Host.Play(2, Host.Land + ";look;press DropScanner;click 640 420;wait 1;look;" + drops + "look;press StarSystem;wait 3", data);
        var looks = output.Split("view PlanetarSpace").Skip(1).ToArray();

        // The first look, taken before any drop, shows 5 scanners and no point at the drop spot.
        Assert.Contains("text DropScannerCountLabel \"5\"", looks[0]);
        Assert.DoesNotContain("640 420", looks[0]);
        // One drop takes 5 to 4. The next five take it to 0 and no lower, and the button goes off.
        Assert.Contains("text DropScannerCountLabel \"4\"", looks[1]);
        Assert.Contains("text DropScannerCountLabel \"0\"", looks[2]);
        Assert.Contains("button DropScanner off", looks[2]);
        var save = XElement.Load(Path.Combine(data, "player.xml"));
        Assert.Empty(save.Descendants("u"));
        Assert.NotEmpty(save.Descendants("d"));
    }

    [Fact]
    public void J11_DialogHidesFailedAnswersAndFollowsTheChosenOne()
    {
        // Space opens the dialog on the landed planet. The script then answers with the first
        // answer and then with the answer in slot 1.
        var output = Host.Play(2, Host.Land + ";key Space;wait 2;look;press SelectAnswer0;look;press SelectAnswer1;look");
        // Keeps only the indented button and label lines of each DialogUI block.
        var looks = output.Split("screen DialogUI").Skip(1).Select(l => string.Join("\n", l.Split('\n').Where(x => x.StartsWith("  ")))).ToArray();

        Assert.Equal(new[] { "  button SelectAnswer0 on", "  button SelectAnswer1 on", "  button SelectAnswer2 on", "  text QuestionLabel \"Привет, ты кто?\"", "  text AnswerLabels0 \"3аново\"", "  text AnswerLabels1 \"Я гриб\"", "  text AnswerLabels2 \"Я не гриб\"" },
            looks[0].Split('\n'));
        // After the first answer, the second answer text is gone and the third moves up into slot
        // 1. Pressing slot 1 then leaves the dialog unchanged.
        Assert.DoesNotContain("Я гриб\"", looks[1]);
        Assert.Contains("text AnswerLabels1 \"Я не гриб\"", looks[1]);
        Assert.Equal(looks[1], looks[2]);
    }

    [Fact]
    public void J12_ShipDetailsShowsOneCargoCellPerResourceHeld()
    {
        // The point at 624 531 is collected. Ship details is then opened twice, once from the
        // planet and once from the system, and only the last look is checked.
        var look = Host.LastLook(Host.Play(2, Host.Land + ";click 624 531;wait 1;press ShipDetails;wait 3;look;press StarSystem;wait 3;press ShipDetails;wait 3;look"));

        // The whole screen holds exactly one cargo name and count pair, transuranic with 7.
        Assert.Equal(new[] { "view LocalSpace", "screen ShipDetailsUI", "  button StarSystem on", "  button Cargo on", "  button Artifacts on", "  button Equip on", "  text CargoNameLabel \"transuranic\"", "  text CargoCountLabel \"7\"" }, look);
    }

    [Fact]
    public void J13_BattleWeaponsReloadHitAndTheEnemyFiresAfterTwoSeconds()
    {
        // Looks come at 1 s, at 3.5 s, 0.3 s after firing weapons 0 and 1, and 3 s after that.
        var output = Host.Play(3, Host.JumpAndBattle + ";wait 1;look;wait 2.5;look;press Fire0;press Fire1;wait 0.3;look;wait 3;look");
        var looks = output.Split("view Battle").Skip(1).ToArray();

        // Hero hit points are still 200 at 1 s and lower by 3.5 s, the two-second mark of the test
        // name falling between.
        Assert.Contains("text HeroHitPointsCount \"200\"", looks[0]);
        Assert.DoesNotContain("text HeroHitPointsCount \"200\"", looks[1]);
        // A fired weapon goes off and its timer image leaves 0, while the unused Fire2 stays on.
        // Three seconds later Fire0 is on again and the enemy is below 100.
        Assert.Contains("button Fire0 off", looks[2]);
        Assert.Contains("button Fire2 on", looks[2]);
        Assert.DoesNotContain("image WeaponTimers0 0\n", looks[2]);
        Assert.Contains("button Fire0 on", looks[3]);
        Assert.DoesNotContain("text EnemyHitPointsCount \"100\"", looks[3]);
        Assert.Contains("explosion(Clone)", looks[2]);
        Assert.Contains("label ", looks[2]);
    }

    [Fact]
    public void J14_WonBattleShowsTheResultAndReturnsToTheSystem()
    {
        var data = Host.NewDataFolder();
        // Host.FireUntilEnd fires until the battle ends. The first resource is then collected and
        // the game returns to the system.
        var output = Host.Play(3, Host.JumpAndBattle + ";wait 3;" + Host.FireUntilEnd + "press CollectResource0;press GoToStarSystem;wait 3;look", data);
        var looks = output.Split("view Battle").Skip(1).ToArray();
        // Finds the first battle look showing BattleResultUI. It must not be the first look, so at
        // least one look was taken mid-fight.
        int won = Array.FindIndex(looks, l => l.StartsWith("\nscreen BattleResultUI\n"));

        Assert.True(won > 0);
        var parts = Host.LastLook(looks[won]).Where(l => l.Contains("ship_2(Clone)/")).ToArray();
        Assert.NotEmpty(parts);
        // Parts under ship_2(Clone) change between the result look and the next one.
        Assert.NotEqual(parts, Host.LastLook(looks[won + 1]).Where(l => l.Contains("ship_2(Clone)/")));
        Assert.Contains("0Resource collected", output);
        Assert.Equal(new[] { "view StarSystem", "screen StarSystemUI" }, Host.LastLook(output).Take(2));
        // Winning and returning saves objId 1.
        Assert.Equal("1", XElement.Load(Path.Combine(data, "player.xml")).Attribute("objId").Value);
    }

    [Fact]
    public void J15_LostBattleReturnsToAMenuThatPlaysAgain()
    {
        // Sixty-three seconds without firing end in a loss. The game then goes back to the menu
        // and continues.
        var output = Host.Play(3, Host.JumpAndBattle + ";wait 63;look;press ReturnToMainMenu;wait 3;look;press ContinueGame;wait 3;press ShowStarSystem;wait 3;look");
        var looks = output.Split("view ").Skip(1).ToArray();

        // The menu look has no view line, so it lands in the same chunk as the lose look.
        // ContinueGame is on there, because the save survives the loss.
        Assert.StartsWith("Battle\nscreen LoseUI\n  button ReturnToMainMenu on\n", looks[0]);
        Assert.Contains("screen MainMenuUI\n  button ContinueGame on\n", looks[0]);
        Assert.StartsWith("StarSystem\nscreen StarSystemUI", looks[1]);
        // Continuing after the loss restores the system with planet 0 at 562 244.
        Assert.Contains("object 562 244 StarSystem/planet 0", looks[1]);
    }

    [Fact]
    public void J16_DragAndWheelMoveTheCameraWithinItsLimits()
    {
        // Two drags of 300 pixels after a drag of 100, then scrolls of -20 and -5, each followed
        // by a wait and a look.
        var output = Host.Play(2, "press StartNewGame;wait 3;look;drag 0 -100;wait 3;look;drag 0 -300;wait 3;look;drag 0 -300;wait 3;look;scroll -20;wait 5;look;scroll -5;wait 5;look");
        // Compares only the object lines of each star map look, so buttons and sprites don't
        // affect equality.
        var looks = output.Split("view StarMap").Skip(1).Select(l => string.Join("\n", Host.LastLook("view StarMap" + l).Where(x => x.StartsWith("object")))).ToArray();

        Assert.NotEqual(looks[0], looks[1]);
        Assert.NotEqual(looks[1], looks[2]);
        // The second 300-pixel drag leaves the objects in place, so the first one already reached
        // the limit. In the same way, scroll -5 changes nothing after scroll -20.
        Assert.Equal(looks[2], looks[3]);
        Assert.NotEqual(looks[3], looks[4]);
        Assert.Equal(looks[4], looks[5]);
    }
}

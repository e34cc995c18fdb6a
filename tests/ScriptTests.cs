/*
 * Runs single game scripts on the engine's frame loop: timers, the BaseUI screen stack and its
 * loader, the camera controller, star selection on the map, and interest points on a landed
 * planet. Each test calls Engine.Reset itself and builds only the objects it needs. Private state
 * is read through Engine.Get, and private methods are called by reflection. NewCanvas and Shown
 * clear and read BaseUI's private static displayedUIStack, so screen tests check the stack
 * directly.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's scripts run by the engine stand-in's frame loop: timers, screens, camera, the planet
/// surface.
/// </summary>
public class ScriptTests
{
    [Fact]
    public void TimerHandsProgressEndsOnceWaitsStopsAndTakesNewTimersFromCallbacks()
    {
        Engine.Reset();
        var progress = new List<float>();
        var delayed = new List<float>();
        int ends = 0, stoppedEnds = 0, chainedEnds = 0;
        // Four progress callbacks arrive for the 0.11 s timer. The first is above 0.2 and the last
        // exactly 1, and the end callback runs once.
        Timer.Add(0.11f, p => progress.Add(p), () => ends++);
        // This timer, built with -0.12 and 0.5, reports nothing in the first 0.1 s but reports
        // within the next 0.4 s.
        Timer.Add(-0.12f, 0.5f, p => delayed.Add(p), null);
        int stopped = Timer.Add(0.05f, null, () => stoppedEnds++);
        // A timer added from inside an end callback still runs and ends within the same test run.
        Timer.Add(0.05f, null, () => Timer.Add(0.05f, null, () => chainedEnds++));
        // A stopped timer never calls its end. Stop(-1) on a handle not given out throws nothing.
        Timer.Stop(stopped);
        Timer.Stop(-1);

        Engine.Run(0.1f);
        Assert.Empty(delayed);
        Engine.Run(0.4f);

        Assert.Equal(4, progress.Count);
        Assert.True(progress[0] > 0.2f && progress[1] > progress[0] && progress[2] < 1);
        Assert.Equal(1f, progress[3]);
        Assert.Equal(1, ends);
        Assert.NotEmpty(delayed);
        Assert.Equal(0, stoppedEnds);
        Assert.Equal(1, chainedEnds);
    }

    /// <summary>
    /// Destroys every canvas and empties both private static collections and the registration flag,
    /// so screens from an earlier test are not found again.
    /// </summary>
    static GameObject NewCanvas()
    {
        foreach (var canvas in Object.FindObjectsOfType<Canvas>())
            Object.DestroyImmediate(canvas.gameObject);
        ((IList)Engine.Get(null, "displayedUIStack", typeof(BaseUI))).Clear();
        ((IDictionary)Engine.Get(null, "registeredUI", typeof(BaseUI))).Clear();
        BaseUI.isInitialComponentRegistered = false;
        return new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(DontDublicateCanvas));
    }

    static string[] Shown()
    {
        // Names of the shown screens in stack order, bottom first.
        return ((IEnumerable<BaseUI>)Engine.Get(null, "displayedUIStack", typeof(BaseUI))).Select(s => s.GetType().Name).ToArray();
    }

    [Fact]
    public void ShowHidesFromItsLevelUpAndMovesAScreenAlreadyShown()
    {
        Engine.Reset();
        var canvas = NewCanvas();
        BaseUI.Show<StarMapUI>();
        BaseUI.Show<StarSystemUI>(1);
        BaseUI.ShowModal<DialogUI>();
        Assert.Equal(new[] { "StarMapUI", "StarSystemUI", "DialogUI" }, Shown());

        // Showing at level 1 hides everything from level 1 up, so StarSystemUI and the modal
        // dialog go. StarSystemUI is also destroyed.
        BaseUI.Show<ShipDetailsUI>(1);
        Assert.Equal(new[] { "StarMapUI", "ShipDetailsUI" }, Shown());
        Assert.False(Object.FindObjectsOfType<StarSystemUI>().Any());

        // Showing an already shown screen moves it to the top instead of adding a second copy. The
        // canvas child order follows the stack.
        BaseUI.Show<StarMapUI>(1);
        Assert.Equal(new[] { "ShipDetailsUI", "StarMapUI" }, Shown());
        Assert.Equal(Shown(), canvas.GetComponentsInChildren<BaseUI>().Select(s => s.GetType().Name));

        BaseUI.Hide<StarMapUI>();
        Assert.Equal(new[] { "ShipDetailsUI" }, Shown());
        // After Hide, Create returns a screen that is not shown.
        Assert.False(BaseUI.Create<StarMapUI>().IsShowed);

        // The stack changes while the loader fades out; the loader is the one removed.
        BaseUI.Show<LoaderUI>(1);
        // The loader is hidden mid-fade while the stack changes under it. After the fade only the
        // loader is removed, and the dialog stays.
        Engine.Run(0.5f);
        BaseUI.Hide<LoaderUI>();
        BaseUI.ShowModal<DialogUI>();
        BaseUI.Hide<ShipDetailsUI>();
        Engine.Run(0.5f);
        Assert.Equal(new[] { "DialogUI" }, Shown());
    }

    [Fact]
    public void ScreensPlacedUnderTheCanvasAreRegisteredNotMadeAgain()
    {
        Engine.Reset();
        var canvas = NewCanvas();
        new GameObject("MainMenuUI", typeof(RectTransform), typeof(MainMenuUI)).transform.SetParent(canvas.transform, false);
        // A screen already under the canvas is registered, so Show uses it and no second
        // MainMenuUI is made.
        BaseUI.RegisterAllChildUI();
        BaseUI.Show<MainMenuUI>();

        Assert.Equal(new[] { "MainMenuUI" }, Shown());
        Assert.Single(Object.FindObjectsOfType<MainMenuUI>());
    }

    [Fact]
    public void LoaderCoversTheLoadAndOnlyItOutlivesASceneChange()
    {
        Engine.Reset();
        NewCanvas();
        // A scene with an empty builder, used as the load target below.
        Application.RegisterScene("Other", () => { });
        BaseUI.Show<StarMapUI>();
        bool loaded = false;
        // The loader is stacked over StarMapUI. The callback has not run at 0.3 s but has by 1.8
        // s, and then only StarSystemUI is shown.
        BaseUI.AsyncShowWithLoaderUI<StarSystemUI, LoaderUI>(0, () => loaded = true);
        Assert.Equal(new[] { "StarMapUI", "LoaderUI" }, Shown());
        Engine.Run(0.3f);
        Assert.False(loaded);
        Engine.Run(1.5f);
        Assert.True(loaded);
        Assert.Equal(new[] { "StarSystemUI" }, Shown());

        var oldScreen = Object.FindObjectOfType<StarSystemUI>();
        // Loading with a scene name changes the scene. The old screen is destroyed, the loader
        // object survives, and the stack holds only the new StarMapUI.
        BaseUI.AsyncShowWithLoaderUI<StarMapUI, LoaderUI>(0, null, "Other");
        var loader = Object.FindObjectOfType<LoaderUI>();
        Engine.Run(2f);
        Assert.Equal("Other", Application.loadedLevelName);
        Assert.True(oldScreen == null);
        Assert.False(loader == null);
        Assert.Equal(new[] { "StarMapUI" }, Shown());
    }

    [Fact]
    public void CameraStaysWithinTheBordersItIsGiven()
    {
        Engine.Reset();
        var rig = new GameObject("CameraRig");
        var camera = new GameObject("Camera", typeof(Camera));
        camera.transform.SetParent(rig.transform, false);
        var controller = rig.AddComponent<CameraController>();
        // A distance of 100 reads 30 after SetBorders(50, 3, 30, 40, 60), and the angle reads 60.
        CameraController.SetNeedDistance(100);
        CameraController.SetBorders(50, 3, 30, 40, 60);
        Assert.Equal(30f, Engine.Get(controller, "needDistance"));
        Assert.Equal(60f, ((Vector2)Engine.Get(controller, "cameraAngles")).y);

        // Twenty scroll frames take the distance to 3, and a drag 860 pixels down takes the angle
        // to 40. Neither value passes those numbers.
        for (int i = 0; i < 20; i++)
            Input.QueueFrame(Vector3.zero, scroll: 0.1f);
        Input.QueueFrame(new Vector3(640, 360), mouseDown: true);
        Input.QueueFrame(new Vector3(640, -500));
        Input.QueueFrame(new Vector3(640, -500), mouseUp: true);
        Engine.Run(1);
        Assert.Equal(3f, Engine.Get(controller, "needDistance"));
        Assert.Equal(40f, ((Vector2)Engine.Get(controller, "cameraAngles")).y);

        Engine.Run(5);
        // The camera's local z follows the distance to -3 within 5 s.
        Assert.Equal(-3f, camera.transform.localPosition.z, 2);
    }

    [Fact]
    public void AReachableStarOffersTheJumpWithoutASelectionMarker()
    {
        Engine.Reset();
        var stars = StarMap.Stars;
        // First star with another within squared distance 25, that is closer than 5, and then that
        // neighbour.
        int from = stars.FindIndex(a => stars.Any(b => b != a && (b.position - a.position).sqrMagnitude < 25));
        int to = stars.FindIndex(b => b != stars[from] && (b.position - stars[from].position).sqrMagnitude < 25);
        Player.info = new Player() { starId = from };
        Application.LoadLevelAsync("MainMenu");
        Engine.Run(0.1f);
        Application.LoadLevelAsync("GameScene");
        Engine.Run(0.2f);
        var map = Object.FindObjectOfType<StarMapState>();
        // Removes the selection marker, so SelectStar must enable the jump button without it.
        Scenes.Set(map, "selectedSystemMarker", null);

        typeof(StarMapState).GetMethod("SelectStar", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(map, new object[] { to });
        Assert.True(Object.FindObjectOfType<StarMapUI>().GetComponentsInChildren<UnityEngine.UI.Button>().Single(b => b.name == "StartHyperJump").interactable);
    }

    /// <summary>
    /// Builds an InterestPoint object with a collider and a child sprite, made before any point is
    /// created.
    /// </summary>
    static InterestPointController NewPointPrototype()
    {
        var prototype = new GameObject("InterestPoint", typeof(SphereCollider));
        new GameObject("Marker", typeof(SpriteRenderer)).transform.SetParent(prototype.transform, false);
        return prototype.AddComponent<InterestPointController>();
    }

    [Fact]
    public void PointsShowByScannerPowerAndDiscovery()
    {
        Engine.Reset();
        NewPointPrototype();
        // Scanner power 1, with point 3 discovered and point 4 visited.
        Player.info = new Player() { starId = 40, currentObjectId = 1, scannerPower = 1 };
        Player.DiscoverPoint(3);
        Player.VisitPoint(4);
        PointType[] types = { PointType.resoursePoint, PointType.biologycalPoint, PointType.energyPoint, PointType.energyPoint, PointType.resoursePoint, PointType.artificalPoint };
        int[] visibility = { 0, 1, 2, 3, 0, 3 };
        var points = Enumerable.Range(0, 6).Select(i => InterestPointController.Create(null, new StarMap.InterestPoint(types[i], new Vector3(0, 0.3f, 0), visibility[i]) { id = i })).ToArray();
        Engine.Run(0.5f);

        var sprites = points.Select(p => p.GetComponentInChildren<SpriteRenderer>()).ToArray();
        // Sprite scales read 1, 1, 0.5, 1, 0, 0 and the first four colours read white, green, gray
        // and yellow. Visited point 4 and undiscovered point 5, of visibility 3, are both at scale
        // 0. A point placed at y 0.3 ends at local y 3.05.
        Assert.Equal(new[] { 1f, 1f, 0.5f, 1f, 0f, 0f }, sprites.Select(s => s.transform.localScale.x));
        Assert.Equal(new[] { Color.white, Color.green, Color.gray, Color.yellow }, sprites.Take(4).Select(s => s.color));
        Assert.Equal(3.05f, points[0].transform.localPosition.y, 3);

        // Discovering point 5 and calling UpdateState turns it blue at scale 1.
        Player.DiscoverPoint(5);
        points[5].UpdateState();
        Engine.Run(0.5f);
        Assert.Equal(Color.blue, sprites[5].color);
        Assert.Equal(1f, sprites[5].transform.localScale.x);
    }

    [Fact]
    public void ShuttleAndDropScannerDiscoverWithinTheirRanges()
    {
        Engine.Reset();
        NewPointPrototype();
        var star = StarMap.Stars[0];
        int planetId = star.objects.FindIndex(o => o.type == SpaceObjectType.planet);
        // Four points on the first planet of star 0: point 1 lies 0.15 from point 0, point 2 lies
        // 0.25 from it, and point 3 is on the far side.
        star.objects[planetId].points = new[]
        {
            new StarMap.InterestPoint(PointType.resoursePoint, new Vector3(0.3f, 0, 0), 3) { id = 0 },
            new StarMap.InterestPoint(PointType.resoursePoint, new Vector3(0.3f, 0.15f, 0), 3) { id = 1 },
            new StarMap.InterestPoint(PointType.resoursePoint, new Vector3(0.3f, 0.25f, 0), 3) { id = 2 },
            new StarMap.InterestPoint(PointType.resoursePoint, new Vector3(-0.3f, 0, 0), 3) { id = 3 },
        };
        Player.info = new Player() { starId = 0, currentObjectId = planetId };
        Logic.triggers = new Logic();
        Logic.triggers["drop_scanner"] = 5;
        var state = Engine.Make<PlanetarSpaceState>("PlanetarSpace");
        state.OnStateShow(false);

        // The shuttle at point 0 visits it, adds resources and discovers point 1 but not point 2
        // or 3.
        typeof(PlanetarSpaceState).GetMethod("DropShuttle", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(state, new object[] { 0 });
        Assert.True(Player.IsPointVisited(0));
        Assert.True(Logic.triggers["rare_materials"] + Logic.triggers["transuranic"] > 0);
        Assert.Equal(new[] { false, true, false, false }, Enumerable.Range(0, 4).Select(Player.IsPointDiscovered));

        // The spot (3, 2.5, 0) is point 2's position taken ten times. The drop spends one scanner,
        // 5 to 4, discovers point 2 and leaves sensor mode off.
        typeof(PlanetarSpaceState).GetMethod("DropSensor", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(state, new object[] { new Vector3(3, 2.5f, 0) });
        Assert.Equal(4, Logic.triggers["drop_scanner"]);
        Assert.Equal(new[] { false, true, true, false }, Enumerable.Range(0, 4).Select(Player.IsPointDiscovered));
        Assert.False(PlanetarSpaceState.DropSensorMode);
    }
}

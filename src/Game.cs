/*
 * Switches between five scene controllers, keeping exactly one active at a time. Start makes a
 * static reference to the component, hides all five, loads the player if needed and enters the
 * star map. SetGameState then lets other code change state through that reference. Each switch
 * passes the next controller whether it came from a larger-scale state by comparing relativeSize
 * values.
 */
using UnityEngine;

public class Game : MonoBehaviour
{
    [SerializeField] private SpaceStateController starmap;
    [SerializeField] private SpaceStateController system;
    [SerializeField] private SpaceStateController localSpace;
    [SerializeField] private SpaceStateController planetSpace;
    [SerializeField] private SpaceStateController battleSpace;

    /// <summary>
    /// State numbers for SetGameState, in the order of SetState's switch.
    /// </summary>
    public static class State
    {
        public const int StarMap = 0, StarSystem = 1, ShipDetails = 2, PlanetarScene = 3, Battle = 4;
    }

    private static Game instance = null;

    /// <summary>
    /// This is null until the first SetState, which is why the first switch uses the fallback size
    /// of 100.
    /// </summary>
    private SpaceStateController currentStateObject = null;

    private int currentState = 1;  // set to not 0, to call enter event in setstate fucntion


    private void Start()
    {
        instance = this;

        starmap.SetActive(false);
        system.SetActive(false);
        localSpace.SetActive(false);
        planetSpace.SetActive(false);
        battleSpace.SetActive(false);

        // The player is loaded only if no player info exists yet.
        if (Player.info == null)
            Player.Load("/player.xml");

        // Uses the default, StarMap (0). It differs from the initial currentState of 1, so the
        // star map is shown.
        SetState();

        BaseUI.Show<StarMapUI>();
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
            Application.Quit();
    }

    /// <summary>
    /// Calls made before Start has set instance are ignored.
    /// </summary>
    public static void SetGameState(int state = State.StarMap)
    {
        if (instance != null)
            instance.SetState(state);
    }

    private void SetState(int state = State.StarMap)
    {
        if (state == currentState)
            return;

        // 100 stands in for the previous size when there is no previous controller.
        int lastStateRelativeSize = 100;

        if (currentStateObject != null)
        {
            lastStateRelativeSize = currentStateObject.relativeSize;
            currentStateObject.SetActive(false);
        }

        // A number outside the cases leaves the previous controller selected, so it is activated
        // and shown again.
        switch (state)
        {
            case State.StarMap:
                currentStateObject = starmap;
                break;
            case State.StarSystem:
                currentStateObject = system;
                break;
            case State.ShipDetails:
                currentStateObject = localSpace;
                break;
            case State.PlanetarScene:
                currentStateObject = planetSpace;
                break;
            case State.Battle:
                currentStateObject = battleSpace;
                break;
        }

        currentState = state;

        if (currentStateObject != null)
        {
            currentStateObject.SetActive(true);
            // fromBigger is true when the previous relativeSize is larger. For example, going from
            // 100 to 10 passes true.
            currentStateObject.OnStateShow(lastStateRelativeSize > currentStateObject.relativeSize);
        }
    }
}

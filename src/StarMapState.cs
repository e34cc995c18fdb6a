/*
 * Runs the galaxy map view: it shows the current star, routes to every star within jump range and
 * clickable colliders for nearby stars, and it performs hyperjumps. EndHyperJump is the shared
 * refresh, called from Start, OnStateShow and the end of a jump; it redraws the routes, moves the
 * current marker, clears the selection and rebuilds the collider pool. A click selects a star
 * through TracePlayerTouch and SelectStar, which enables the jump button only when the star is
 * reachable. MakeHyperJump then moves the player and schedules the refresh 0.6 seconds later.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// This class controls and manages starMap on AU, shows stars and routes. It also makes a hyperjumps.
/// </summary>
public class StarMapState : SpaceStateController
{
    [SerializeField] GameObject starObject;

    [SerializeField] Material routeMaterial;

    [SerializeField] Camera playerCamera;

    [SerializeField] Color reachableStarColor = Color.green;
    [SerializeField] Color unreachableStarColor = Color.red;
    [SerializeField] GameObject currentSystemMarker;
    [SerializeField] GameObject selectedSystemMarker;
    /// <summary>
    /// Reusable star colliders; entries are never removed, only marked unused with their collider
    /// disabled, and each used entry's id is an index into StarMap.Stars.
    /// </summary>
    List<CachedStar> starsPool = new List<CachedStar>();
    /// <summary>
    /// Route lines are reused: hidden lines are reactivated before any new line is created.
    /// </summary>
    List<LineRenderer> routes = new List<LineRenderer>();

    int selectedStar = -1;
    const float routeWidth = 0.05f;

    public static StarMapState instance = null;

    public override void OnStateShow(bool fromBigger)
    {
        EndHyperJump();
        CameraController.SetPosition(StarMap.Stars[Player.info.StarId].position);
        CameraController.SetNeedDistance(7f);
        CameraController.SetBorders(minCameraDistance + 1, minCameraDistance, maxCameraDistance, cameraMinYAngle, cameraMaxYAngle);
    }

    public void MakeHyperJump()
    {
        // Hides the button straight away; the jump needs selectedStar to be a valid index, and
        // SelectStar shows the button only after setting one.
        StarMapUI.ShowHyperJumpButton(false);
        if (IsCanReachStar(Player.info.StarId, selectedStar))
        {
            Player.info.StarId = selectedStar;
            // Object 0 is the system's star, so the ship arrives at the star.
            Player.info.currentObjectId = 0;
            if (currentSystemMarker != null)
                Timer.Add(0.06f, (float anim) =>
                {
                    // The marker shrinks over 0.06 s with scale 1 - anim², and the end callback
                    // pins it at zero.
                    currentSystemMarker.transform.localScale = Vector3.one * (1 - (anim) * (anim));
                }, () =>
                {
                    currentSystemMarker.transform.localScale = Vector3.zero;
                });
            HideRoutes();
            CameraController.SetPosition(StarMap.Stars[Player.info.StarId].position, true);
            // Routes stay hidden during this 0.6 s timer, whose step does nothing; its end
            // callback runs EndHyperJump to redraw everything around the new star.
            Timer.Add(0.6f, (float anim) =>
            {
            }, () =>
            {
                EndHyperJump();
            });
        }
    }

    void EndHyperJump()
    {
        MarkNearestStars(Player.info.StarId, Player.info.jumpDistance);
        MarkCurrentStar(Player.info.StarId);
        SelectStar(-1);
        StarMapUI.ShowHyperJumpButton(false);
        RegenerateStars();
    }

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        EndHyperJump();
    }

    void RegenerateStars()
    {
        List<int> stars = new List<int>();
        // Stars closer than 40 units (squared 1600) to the current star need a collider; for
        // example, a star 30 units away (900) is kept and one 45 away (2025) is not.
        Vector3 currentStarPosition = StarMap.Stars[Player.info.StarId].position;
        for (int i = 0; i < StarMap.Stars.Count; i++)
        {
            Vector3 offset = StarMap.Stars[i].position - currentStarPosition;
            if (offset.sqrMagnitude < 1600)
                stars.Add(i);
        }
        // First pass: entries already on a wanted star keep it and remove it from the list; the
        // rest are released and their colliders disabled, which also stops raycasts from hitting
        // them.
        foreach (var one in starsPool)
        {
            if (stars.Contains(one.id))
            {
                stars.Remove(one.id);
                if (!one.used)
                    one.collider.enabled = true;
                one.used = true;
            }
            else
            {
                one.used = false;
                one.collider.enabled = false;
            }
        }
        // Second pass moves free entries onto the remaining wanted stars in list order until none
        // are left.
        foreach (var one in starsPool)
        {
            if (!one.used)
            {
                if (stars.Count == 0)
                    break;
                one.id = stars[0];
                one.used = true;
                one.collider.transform.position = StarMap.Stars[stars[0]].position;
                one.collider.enabled = true;
                stars.Remove(one.id);
            }
        }
        // Any star still wanted gets a newly instantiated object, so the pool grows to the largest
        // nearby set seen.
        if (stars.Count > 0)
        {
            foreach (var one in stars)
            {
                starsPool.Add(new CachedStar() { id = one, used = true, collider = LoadStar(StarMap.Stars[one].position) });
            }
        }
    }

    SphereCollider LoadStar(Vector3 position)
    {
        // Copies starObject, activates the copy and parents it under this object; the copy needs a
        // SphereCollider for clicks to find it, since GetComponent returns null otherwise.
        var obj = Instantiate(starObject);
        obj.SetActive(true);
        obj.transform.parent = transform;
        obj.transform.position = position;
        return obj.GetComponent<SphereCollider>();
    }

    class CachedStar
    {
        public SphereCollider collider;
        public bool used;
        public int id;
    }

    bool IsCanReachStar(int currentStarIndex, int needStarIndex)
    {
        // Compares squared distances: with jumpDistance 10, a star 9.9 units away (98.01 < 100) is
        // reachable and one exactly 10 away is not.
        return (StarMap.Stars[currentStarIndex].position - StarMap.Stars[needStarIndex].position).sqrMagnitude < Player.info.jumpDistance * Player.info.jumpDistance;
    }

    /// <summary>
    /// Marks nearest stars and makes routes
    /// </summary>
    /// <param name="startStarIndex">Star index from which we jump.</param>
    /// <param name="distance">What far can we jump.</param>
    void MarkNearestStars(int startStarIndex, float distance = 10)
    {
        HideRoutes();

        // Draws one route per reachable star other than the start star, reusing hidden lines.
        for (int i = 0; i < StarMap.Stars.Count; i++)
        {
            if (i != startStarIndex && IsCanReachStar(startStarIndex, i))
            {
                ShowRoute(StarMap.Stars[startStarIndex].position, StarMap.Stars[i].position);
            }
        }
    }

    /// <summary>
    /// Marks star and shows start hyperjump button if it is possible.
    /// </summary>
    /// <param name="starIndex">If -1 star must unselected and no button must be shown.</param>
    void SelectStar(int starIndex = -1)
    {
        // A negative index only hides the marker and the jump button.
        if (starIndex < 0)
        {
            if (selectedSystemMarker != null)
                selectedSystemMarker.SetActive(false);
            StarMapUI.ShowHyperJumpButton(false);
        }
        else
        {
            selectedStar = starIndex;
            if (selectedSystemMarker != null)
            {
                selectedSystemMarker.SetActive(true);
                selectedSystemMarker.transform.position = StarMap.Stars[starIndex].position;
                selectedSystemMarker.transform.localScale = Vector3.zero;
                // The marker grows from scale zero over 0.2 s (anim²) and is tinted by
                // reachability; the button follows the same check.
                Timer.Add(0.2f, (float anim) =>
                {
                    selectedSystemMarker.transform.localScale = Vector3.one * (anim * anim);
                }, () =>
                {
                    selectedSystemMarker.transform.localScale = Vector3.one;
                });
                var renderer = selectedSystemMarker.GetComponent<SpriteRenderer>();

                renderer.color = IsCanReachStar(Player.info.StarId, starIndex) ? reachableStarColor : unreachableStarColor;
            }
            StarMapUI.ShowHyperJumpButton(IsCanReachStar(Player.info.StarId, starIndex));
        }
    }

    void MarkCurrentStar(int starIndex)
    {
        if (currentSystemMarker != null)
        {
            currentSystemMarker.transform.position = StarMap.Stars[starIndex].position;

            // Grows the marker back over 0.14 s; after a jump its scale was left at zero by the
            // shrink in MakeHyperJump.
            Timer.Add(0.14f, (float anim) =>
            {
                currentSystemMarker.transform.localScale = Vector3.one * (anim * anim);
            }, () =>
            {
                currentSystemMarker.transform.localScale = Vector3.one;
            });
        }
    }

    void HideRoutes()
    {
        foreach (var route in routes)
        {
            if (route != null)
                route.gameObject.SetActive(false);
        }
    }

    void ShowRoute(Vector3 start, Vector3 end)
    {
        for (int i = 0; i < routes.Count; i++)
        {
            if (!routes[i].gameObject.activeSelf)
            {
                routes[i].gameObject.SetActive(true);
                routes[i].SetPosition(0, start);
                routes[i].SetPosition(1, end);
                return;
            }
        }


        // A new line is created only when every existing line is active; it uses local space and
        // routeWidth at both ends.
        LineRenderer renderer = Utils.Create<LineRenderer>(transform, "star_route");
        renderer.material = routeMaterial;
        renderer.SetPosition(0, start);
        renderer.SetPosition(1, end);
        renderer.SetWidth(routeWidth, routeWidth);
        renderer.useWorldSpace = false;

        routes.Add(renderer);
    }

    void Update()
    {
        TracePlayerTouch();
    }

    void TracePlayerTouch()
    {
        if (playerCamera == null)
        {
            Debug.LogError("StarMapController " + name + " does not set player camera");
            return;
        }
        // Selection fires on left-button release and ignores clicks over UI; the ray reaches 50
        // units, and only enabled pooled colliders can be hit.
        if (!EventSystem.current.IsPointerOverGameObject() && Input.GetMouseButtonUp(0))
        {
            RaycastHit hit = new RaycastHit();
            if (Physics.Raycast(playerCamera.ScreenPointToRay(Input.mousePosition), out hit, 50f))
            {
                if (hit.collider != null)
                {
                    foreach (var one in starsPool)
                    {
                        if (hit.collider == one.collider)
                        {
                            SelectStar(one.id);
                            break;
                        }
                    }
                }
            }
        }
    }
}

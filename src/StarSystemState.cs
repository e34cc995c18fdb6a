/*
 * Runs the view of the player's current star system. On show it rebuilds the planet objects only
 * when the system has changed, then places the ship marker at Player.info.currentObjectId without
 * animation. Clicks on planet colliders move the ship there with a timed animation, update the
 * camera and store the choice in Player.info. spaceObjects follows the order of the system's
 * objects list, so indices match between the two.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class StarSystemState : SpaceStateController 
{
    [SerializeField] Camera playerCamera;

    List<PlanetarController> spaceObjects = new List<PlanetarController>();
    [SerializeField] GameObject shipMarker;
    const float shipSpeed = 12;
    /// <summary>
    /// Id of the running ship animation, or -1 when none runs; it is kept so that a new move can
    /// stop the old one.
    /// </summary>
    int timerId = -1;

    public override void OnStateShow(bool fromBigger)
    {
        CameraController.SetPosition(Vector3.zero);
        // Reference comparison, so returning to the same system keeps the existing objects.
        if (currentSystem != StarMap.Stars[Player.info.StarId])
        {
            currentSystem = StarMap.Stars[Player.info.StarId];
            Regenerate(currentSystem);
        }
        float minPosition = 0;
        if (fromBigger)
            minPosition = maxCameraDistance + 5;

        CameraController.SetNeedDistance(8f);
        CameraController.SetBorders(minPosition, minCameraDistance, maxCameraDistance, cameraMinYAngle, cameraMaxYAngle);
        MoveShipToSpaceObject(Player.info.currentObjectId, false);
    }

    StarMap.StarSystem currentSystem = null;

    void Regenerate(StarMap.StarSystem system)
    {
        if (system == null)
            return;
        foreach (var planet in spaceObjects)
        {
            // Old objects are destroyed before the new ones are built from system.objects in
            // order.
            Object.Destroy(planet.gameObject);
        }
        spaceObjects.Clear();

        foreach (var planet in system.objects)
        {
            spaceObjects.Add(PlanetarController.Generate(transform, planet));
        }
    }

    void Start()
    {
    }

    void Update()
    {
        TracePlayerTouch();
    }

    void SelectSpaceObject(int id)
    {
        MoveShipToSpaceObject(id);
    }

    void MoveShipToSpaceObject(int id = 0, bool withAnimation = true)
    {
        if (shipMarker != null && spaceObjects != null && spaceObjects.Count > 0)
        {
            Vector3 startPoint = shipMarker.transform.position;
            // The ship stops 1.2 radii above the object in Y; an id outside spaceObjects throws.
            Vector3 needPoint = spaceObjects[id].planetarMesh.transform.position + new Vector3(0, spaceObjects[id].planetarMesh.radius * 1.2f);
            Player.info.currentObjectId = id;

            Timer.Stop(timerId);
            if (withAnimation)
            {
                CameraController.SetPosition(spaceObjects[id].planetarMesh.transform.position, true);
                // Duration is distance divided by shipSpeed 12, so a 24-unit trip lasts 2 s.
                timerId = Timer.Add((startPoint - needPoint).magnitude / shipSpeed, (float anim) =>
                {
                    shipMarker.transform.position = Vector3.Lerp(startPoint, needPoint, anim);
                }, () =>
                {
                    shipMarker.transform.position = needPoint;
                    timerId = -1;
                });
            }
            else
            {
                CameraController.SetPosition(spaceObjects[id].planetarMesh.transform.position);
                shipMarker.transform.position = needPoint;
            }
            // The scan button shows only when the object has interest points, which stars and gas
            // giants are never given at generation.
            StarSystemUI.ShowScanButton(StarMap.Stars[Player.info.StarId].objects[Player.info.currentObjectId].points != null);
        }
    }

    void TracePlayerTouch()
    {
        if (playerCamera == null)
        {
            Debug.LogError("StarMapController " + name + " does not set player camera");
            return;
        }
        if (!EventSystem.current.IsPointerOverGameObject() && Input.GetMouseButtonUp(0))
        {
            RaycastHit hit = new RaycastHit();
            if (Physics.Raycast(playerCamera.ScreenPointToRay(Input.mousePosition), out hit, 50f))
            {
                if (hit.collider != null)
                {
                    for (int i = 0; i < spaceObjects.Count; i++)
                    {
                        // Colliders sit on the mesh child, so the code compares the collider's
                        // parent; the star has no collider and cannot be picked here.
                        if (hit.collider.transform.parent.gameObject == spaceObjects[i].gameObject)
                        {
                            SelectSpaceObject(i);
                            break;
                        }
                    }
                }
            }
        }
    }
}

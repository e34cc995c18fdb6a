/*
 * Game state for orbiting the current planet. When shown, it rebuilds the planet mesh and point
 * markers if the player's current object changed, then sets the camera limits. Every frame a mouse
 * release is raycast either to collect a touched point or to drop a sensor on the surface. Index i
 * ties together currentPlanet.points[i], pointsOfInterest[i] and the point ids kept by Player.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using System.Collections.Generic;

public class PlanetarSpaceState : SpaceStateController  {
	private const float sizeMultiplier = 10f;
	
	static PlanetarSpaceState instance = null;
	/// <summary>
	/// Reads and writes the instance set in Start; before that the getter returns false and the
	/// setter does nothing.
	/// </summary>
	public static bool DropSensorMode {
		get { return (instance == null) ? false : instance.dropSensorMode; }
		set { if (instance != null) instance.dropSensorMode = value; }
	}
	
	[SerializeField]
	private Camera playerCamera;
	[SerializeField]
	private Light sun;
	
	private StarMap.SpaceObject currentPlanet;
	private PlanetarMesh planetarMesh;
	private SphereCollider planetarSphere;
	private List<InterestPointController> pointsOfInterest = new List<InterestPointController>();
	private bool dropSensorMode = false;
	
	public override void OnStateShow(bool fromBigger) {
		DropSensorMode = false;
		CameraController.SetPosition(Vector3.zero);
		
		// Compares object references, so returning to the same planet keeps the existing mesh,
		// markers and camera distances.
		if (currentPlanet != StarMap.Stars[Player.info.StarId].objects[Player.info.currentObjectId]) {
			currentPlanet = StarMap.Stars[Player.info.StarId].objects[Player.info.currentObjectId];
	
			RegeneratePlanet(currentPlanet);
			
			cameraMinYAngle = -90;
			cameraMaxYAngle = 90;
			
			// A planet of size 0.6 gets radius 6, so the camera ranges from 8 to 21.
			minCameraDistance = currentPlanet.size * sizeMultiplier + 2; 
			maxCameraDistance = currentPlanet.size * sizeMultiplier + 15;
		}
		
		float start = minCameraDistance;
		
		// Coming from a larger view starts the camera beyond the maximum (26 in that example), and
		// it then moves toward the needed distance of min + 6.
		if (fromBigger) 
			start = maxCameraDistance + 5;
		
		CameraController.SetNeedDistance(minCameraDistance + 6);
		CameraController.SetBorders(start, minCameraDistance, maxCameraDistance, cameraMinYAngle, cameraMaxYAngle);
	}
	
	static Color From32(Color32 color) {
		return new Color(color.r / 255f, color.g / 255f, color.b / 255f);
	}
	
	public void RegeneratePlanet(StarMap.SpaceObject planet) {
		if (planetarMesh != null) {
			Destroy(planetarMesh.gameObject);
		}
		
		GameObject go = new GameObject(planet.name);
		go.transform.parent = transform;
		planetarMesh = go.AddComponent<PlanetarMesh>();
		
		GradientColorKey[] colorKeys = new GradientColorKey[planet.colorKeys.Length];
		for (int i = 0; i < planet.colorKeys.Length;i ++) {
			// Key times run i/n, so four colours sit at 0, 0.25, 0.5 and 0.75 and the last colour
			// holds from there to 1.
			colorKeys[i] = new GradientColorKey(From32(planet.colorKeys[i]), (float)i/planet.colorKeys.Length);
		}
		// Keeps the gradient's existing alpha keys.
		planetarMesh.groundColor.SetKeys(colorKeys, planetarMesh.groundColor.alphaKeys);
		
		planetarMesh.radius = planet.size * sizeMultiplier;
		planetarMesh.textureSize = 512;
		planetarMesh.details = 18;
		planetarMesh.isGasGiant = (planet.type == SpaceObjectType.gasGiant);
		
		planetarMesh.transform.localEulerAngles = new Vector3 (0, planet.angle,0);
		
		planetarSphere = planetarMesh.gameObject.AddComponent<SphereCollider>();
		planetarSphere.radius = planetarMesh.radius;
		
		if (sun != null) {
			sun.transform.localEulerAngles = new Vector3 (0, planet.angle + 90,0);
		}
		
		pointsOfInterest.ForEach(delegate(InterestPointController point) {
			if (point) {
				Destroy(point.gameObject);
			}
		});
		pointsOfInterest.Clear();
		
		// Reads points from currentPlanet, not from the argument, so currentPlanet must be
		// assigned first, as OnStateShow does.
		if (currentPlanet.points != null) {
			for (int i = 0; i < currentPlanet.points.Length;i++) {
				// A null returned by Create is still added, so list indexes stay aligned with
				// point ids.
				pointsOfInterest.Add(InterestPointController.Create(transform, currentPlanet.points[i]));
			}
		}
	}
	
	void Start () {
		instance = this;
	}
	
	private void SelectPoint(int pointId) {
		if (Player.IsPointVisited(pointId)) return;
		
		DropShuttle(pointId);
	}
	
	void DropShuttle(int pointId) {
		Player.VisitPoint(pointId);
		// Collect destroys the marker after 0.5 seconds but its entry stays in the list, and
		// Unity's null comparison in TracePlayerTouch then skips it.
		pointsOfInterest[pointId].Collect();
		
		float scanRange = 0.2f;
		ScanRange(currentPlanet.points[pointId].position, scanRange);

	}
	
	void DropSensor(Vector3 position) {
		float scanRange = 0.3f;
		// Uses up one drop_scanner from the trigger counts.
		Logic.triggers["drop_scanner"]--;
		// Scales the hit point by 0.1, the inverse of the ×10 used to place markers, to compare it
		// with point positions.
		ScanRange(position * 0.1f, scanRange);
		dropSensorMode = false;
	}
	
	void ScanRange(Vector3 position, float scanRange) {
		for (int i = 0; i < currentPlanet.points.Length; i++) {
			// Discovers every unvisited point within scanRange and refreshes its marker.
			if ((currentPlanet.points[i].position - position).magnitude <= scanRange && !Player.IsPointVisited(i)) {
				Player.DiscoverPoint(i);
				pointsOfInterest[i].UpdateState();
			}
		}
	}
	
	void Update () {
		TracePlayerTouch();
	}
	
	void TracePlayerTouch() {
		if (playerCamera == null) {
			Debug.LogError("PlanetarSpaceState " + name + " does not set player camera");
			return;
		}
		
		// Acts only on a left mouse release that is not over a UI element, with a ray of length
		// 50.
		if(!EventSystem.current.IsPointerOverGameObject() && 
			Input.GetMouseButtonUp(0)) {
			RaycastHit hit;
			if (Physics.Raycast(playerCamera.ScreenPointToRay(Input.mousePosition), out hit, 50)) {
				if (hit.collider != null) {
					if (dropSensorMode) {
						if (hit.collider == planetarSphere) {
							DropSensor(hit.point);
						}
					} else {
						// Finds the marker whose collider was hit; its index is the point id.
						for (int i = 0; i < pointsOfInterest.Count; i++) {
							if (pointsOfInterest[i] != null && hit.collider == pointsOfInterest[i].selfCollider) {
								SelectPoint(i);
								break;
							}
						}
					}
				}
			}
		}
	}
}

/*
 * Shows one point of interest as a sprite marker near the planet, and each marker is cloned from a
 * single inactive prototype instance. Create clones and places the marker, and Init then sets the
 * sprite's size and colour from the point's visibility, the player's scanner power and the point's
 * discovered or visited state. UpdateState runs the same check again after a scan. Collect adds
 * random resource amounts to Logic.triggers, shrinks the sprite and destroys the marker.
 */
using UnityEngine;

public class InterestPointController : MonoBehaviour {
	private SpriteRenderer sprite;
	
	public SphereCollider selfCollider;
	
	private StarMap.InterestPoint currentPoint;
	
	/// <summary>
	/// The first instance to run Awake becomes the prototype and is deactivated, and until then
	/// Create logs an error and returns null.
	/// </summary>
	private static InterestPointController prototype = null;
	public static InterestPointController Create(Transform parent, StarMap.InterestPoint point) {
		if (prototype == null) {
			Debug.LogError("Interest point marker prototype not created");
			return null;
		}
		
		GameObject res = GameObject.Instantiate(prototype.gameObject);
		res.SetActive(true);
		res.transform.parent = parent;

		// Scales the point's position by 10 and pushes it 0.05 further out along its own
		// direction, so (0, 0.6, 0) becomes (0, 6.05, 0).
		res.transform.localPosition = point.position * 10f + point.position.normalized * 0.05f;
		
		InterestPointController ipc = res.GetComponent<InterestPointController>();
		ipc.currentPoint = point;
		ipc.Init();
		
		return ipc;
	}
	
	void Init() {
		selfCollider = gameObject.GetComponent<SphereCollider>();
		sprite = gameObject.GetComponentInChildren<SpriteRenderer>();
		
		if (sprite != null) {
			// Starts at zero scale, so a point that stays hidden or is already visited shows
			// nothing.
			sprite.transform.localScale = Vector3.zero;
		}
	
		if (!Player.IsPointVisited(currentPoint.id)) {
			// A point whose visibility is one above the scanner power grows to half size in gray.
			// One at or below the power, or already discovered, grows to full size in its type
			// colour, and this second animation is started after the first.
			if (currentPoint.visible == Player.info.scannerPower + 1) {
				AnimateInterpolation(0.5f, Color.gray);
			}
			if (currentPoint.visible <= Player.info.scannerPower || Player.IsPointDiscovered(currentPoint.id)) {
				AnimateInterpolation(1.0f, GetTypeColor(currentPoint.type));
			}
		}
	}
	
	public void UpdateState() {
		if (!Player.IsPointVisited(currentPoint.id)) {
			if (currentPoint.visible == Player.info.scannerPower + 1) {
				AnimateInterpolation(0.5f, Color.gray);
			}
			if (currentPoint.visible <= Player.info.scannerPower || Player.IsPointDiscovered(currentPoint.id)) {
				AnimateInterpolation(1.0f, GetTypeColor(currentPoint.type));
			}
		}
	}
	
	Color GetTypeColor(PointType type) {
		switch (type) {
		case PointType.resoursePoint:
			return Color.white;
		case PointType.biologycalPoint:
			return Color.green;
		case PointType.artificalPoint:
			return Color.blue;
		case PointType.energyPoint:
			return Color.yellow;
		case PointType.activePoint:
			return Color.red;
		default:
			return Color.white;
		}
	}
	
	/// <summary>
	/// Captures the current scale and colour and lerps them to the targets over time through Timer.
	/// The end callback writes the exact targets, and both callbacks recheck sprite because the
	/// marker may be destroyed mid-animation.
	/// </summary>
	void AnimateInterpolation(float size, Color color, float time = 0.25f) {
		if (sprite != null) {
			float startSize = sprite.transform.localScale.x;
			Color startColor = sprite.color;
			Timer.Add(time, delegate(float anim) {
				if (sprite != null) {
					sprite.transform.localScale = Vector3.one * Mathf.Lerp(startSize, size, anim);
					sprite.color = Color.Lerp(startColor, color, anim);
				}
			}, delegate() {
				if (sprite != null) {
					sprite.transform.localScale = Vector3.one * size;
					sprite.color = color;
				}
			});
		}
	}
	
	private void AddResource(string resourceName, int count) {
		Logic.triggers[resourceName] += count;
	}
	
	public void Collect() {
		switch (currentPoint.type) {
		// With integer arguments Random.Range excludes the maximum, so rare_materials gets 5 to 29
		// and transuranic 1 to 14, and Random.Range(1, 2) always yields 1.
		case PointType.resoursePoint:
			if (Random.Range(0, 100) < 50)
				AddResource("rare_materials", Random.Range(5, 30));
			else 
				AddResource("transuranic", Random.Range(1, 15));
			break;
		case PointType.biologycalPoint:
			AddResource("bio_materials", Random.Range(1, 2));
			break;
		case PointType.energyPoint:
			if (Random.Range(0, 100) < 50)
				AddResource("rare_materials", Random.Range(1, 2));
			else 
				AddResource("transuranic", Random.Range(5, 20));
			break;
		case PointType.artificalPoint:
			AddResource("artifical_materials", Random.Range(1, 2));
			break;
		case PointType.activePoint: break;
		}
		AnimateInterpolation(0.0f, GetTypeColor(currentPoint.type));
		// The 0.5 second delay lets the 0.25 second shrink run before the object goes.
		Destroy(gameObject, 0.5f);
	}
	
	void Awake () {
		if (prototype == null) {
			prototype = this;
			gameObject.SetActive(false);
		}
	}
	
	void Start () {
		// Fills sprite when Init has not run, as on the prototype itself.
		if (sprite == null)
			sprite = GetComponentInChildren<SpriteRenderer>();
	}
}

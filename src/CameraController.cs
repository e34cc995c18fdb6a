using UnityEngine;

/// <summary>
/// Orbit camera: the drag turns it, the scroll wheel zooms, and all three follow their targets
/// smoothly.
/// </summary>
public class CameraController : MonoBehaviour
{
    // Transform аттачемителя камеры
    private Transform selfTransform;

    // Управляемая камера
	Camera controlCamera;

    // На сколько быстро меняется положение камер:
    // slow -> y increment
    [SerializeField]
    Vector2 rotationSpeedFactor = new Vector2(0.2f, 0.2f);

    // Минимальная дистанция камеры
    [SerializeField]
    public float minDistance = 3;
    // Максимальная дистанция камеры
    [SerializeField]
    public float maxDistance = 30;

    // Ограничения на угол камеры
    [SerializeField]
    public float cameraMinYAngle = 30;
    [SerializeField]
    public float cameraMaxYAngle = 90;

    // Текущая дистанция камеры и необходимая
    float distance = 10;
    float needDistance = 10;

    // Позиция камеры на игровом поле и необходимая
    Vector3 needPosition = Vector3.zero;

    // угловое положения камеры и необходимое
    Vector2 cameraAngles = new Vector2(0, 75);
    Vector2 needCameraAngles = new Vector2(0, 75);

    // Начало тача для расчета перемещения камера
    Vector2 startTouch = Vector2.zero;

    /// <summary>
    /// Last one woken; the static setters do nothing until Awake has run.
    /// </summary>
    private static CameraController instance = null;

    public static void SetNeedDistance(float distance)
    {
        if (instance != null)
        {
            instance.needDistance = distance;
        }
    }

    public static void SetBorders(float distance, float minDistance, float maxDistance, float cameraMinYAngle, float cameraMaxYAngle)
    {
        if (instance != null)
        {
            instance.distance = distance;
            instance.minDistance = minDistance;
            instance.maxDistance = maxDistance;
            // Clamps the zoom target into the new range, but the current distance is set without
            // clamping.
            instance.needDistance = Mathf.Min(instance.needDistance, maxDistance);
            instance.needDistance = Mathf.Max(instance.needDistance, minDistance);

            instance.cameraMinYAngle = cameraMinYAngle;
            instance.cameraMaxYAngle = cameraMaxYAngle;
            // Clamps the current pitch to the new limits; the eased angle catches up later.
            instance.cameraAngles.y = Mathf.Max(instance.cameraAngles.y, cameraMinYAngle);
            instance.cameraAngles.y = Mathf.Min(instance.cameraAngles.y, cameraMaxYAngle);
        }
    }

    public static void SetPosition(Vector3 position, bool useAnimation = true)
    {
        if (instance != null)
        {
            instance.needPosition = position;

            if (!useAnimation)
                instance.selfTransform.position = position;
        }
    }

	void Awake ()
    {
        instance = this;

		selfTransform = this.transform;
		controlCamera = GetComponentInChildren<Camera> ();
	}

	void Start()
    {
        // Расчет стартового вращения
		selfTransform.localEulerAngles = new Vector3 (cameraAngles.y, cameraAngles.x);
	}
    
    // Обработка вращения камеры выполняется с помощью
    // мыши
	void Update()
    {
        // Позиция камеры
        selfTransform.position = selfTransform.position*0.9f + needPosition * 0.1f;

        // Начало тача
        if (Input.GetMouseButtonDown(0))
        {
            startTouch = Input.mousePosition;
        }

        // Перемещение тача - изменение параметров вращения камеры
        if (Input.GetMouseButton(0))
        {
            Vector2 diff = (Vector2)Input.mousePosition - startTouch;
            // Resetting the start each frame makes diff the change since the last frame.
            startTouch = Input.mousePosition;

            // x - просто вращение
            cameraAngles.x += diff.x * rotationSpeedFactor.x;

            // y - = ограничен, поэтому нужны пределы
            cameraAngles.y += diff.y * rotationSpeedFactor.y;
            cameraAngles.y = Mathf.Max(cameraAngles.y, cameraMinYAngle);
            cameraAngles.y = Mathf.Min(cameraAngles.y, cameraMaxYAngle);
        }

        // Плавное вращение камеры
        needCameraAngles = needCameraAngles * 0.9f + cameraAngles * 0.1f;

        selfTransform.localEulerAngles = new Vector3(needCameraAngles.y, needCameraAngles.x);

        // Изменение дистанции камеры
        var mouseScroll = Input.GetAxis("Mouse ScrollWheel");
        
        if (mouseScroll < 0)
        {
            // One scroll step changes the zoom by 20%, e.g. 10 becomes 12 out or 8 in.
            needDistance *= 1.2f;
            needDistance = Mathf.Min(needDistance, maxDistance);
        }

        if (mouseScroll > 0)
        {
            needDistance *= 0.8f;
            needDistance = Mathf.Max(needDistance, minDistance);
        }

        // Плавное изменение дистанции
        if (needDistance != distance && controlCamera != null)
        {
            // Float easing rarely matches exactly, so this update keeps running.
            distance = distance*0.9f + needDistance*0.1f;
            controlCamera.transform.localPosition = new Vector3(0, 0, -distance);
        }
	}

}

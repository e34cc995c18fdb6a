/*
 * Aims a two-axis turret at aimObject, with yaw on turretTransform and pitch on cannonTransform.
 * Update expresses the target direction in the parent's frame rotated by the start rotation. It
 * takes the wanted yaw from the horizontal part and the pitch from height against horizontal
 * length, and snaps pitch out of two forbidden arcs. Both angles then turn toward their targets at
 * capped speeds, and with no target they return to zero.
 */
using UnityEngine;

public class TurretController : MonoBehaviour
{
    // Object that we want to kill
    [SerializeField]
    public GameObject aimObject;

    // Turret that rotate yaw axis
    [SerializeField]
    Transform turretTransform = null;
    // Cannon that rotate pitch axis
    [SerializeField]
    Transform cannonTransform = null;
    // Root object that defines a starting position
    [SerializeField]
    Transform startRotation = null;

    // Rotation speed and pitch rotation speed
    [SerializeField]
    float maxRotationSpeed = 240;
    [SerializeField]
    float maxPitchRotationSpeed = 440;

    // Turret borders
    [SerializeField]
    Vector2 minPitchAngleBetween = new Vector2(270, 360);
    [SerializeField]
    float minPitchAngleBorder = 0;
    [SerializeField]
    float maxPitchAngleBorder = 180;
    [SerializeField]
    Vector2 maxPitchAngleBetween = new Vector2(180, 270);

    Transform selfTransform;

    // Base state of turret
    Quaternion baseStateFactor = Quaternion.identity;

	void Start ()
    {
        selfTransform = this.transform;

        if (startRotation != null)
            baseStateFactor = startRotation.transform.localRotation;
	}

    /// <summary>
    /// Starting at 0.1 rather than 0 makes the angles differ from their targets on the first frame,
    /// so the transforms are written at least once.
    /// </summary>
    float currentYawAngle = 0.1f;
    float needYawAngle = 0;

    float currentPitchAngle = 0.1f;
    float needPitchAngle = 0;
	
	void Update ()
    {
        if (aimObject != null)
        {
            // Вычисление углов поворота для башни и пушки
            Vector3 dir = Vector3.forward;
            
            dir = Quaternion.Inverse(selfTransform.parent.rotation * baseStateFactor) *
                (aimObject.transform.position - selfTransform.position);

            var dir2 = new Vector2(dir.x, dir.z);

            needYawAngle = Utils.GetAngle(dir2);
            float dirLen = dir2.magnitude;

            needPitchAngle = Utils.GetAngle(new Vector2(dir.y, dirLen));
            // A pitch in the 270–360 arc is set to minPitchAngleBorder, and one in 180–270 is set
            // to maxPitchAngleBorder, which default to 0 and 180.
            if (AngleBetween(needPitchAngle, minPitchAngleBetween.x, minPitchAngleBetween.y))
            {
                needPitchAngle = minPitchAngleBorder;
            }
            if (AngleBetween(needPitchAngle, maxPitchAngleBetween.x, maxPitchAngleBetween.y))
            {
                needPitchAngle = maxPitchAngleBorder;
            }
        }
        else
        {
            needYawAngle = 0;
            needPitchAngle = 0;
        }

        // Вычисление вращения башни
        if (currentYawAngle != needYawAngle)
        {
            // Turns by at most maxRotationSpeed × deltaTime, for example 4 degrees in a 60 fps
            // frame at 240 degrees per second.
            currentYawAngle = Utils.RotateToAngle(currentYawAngle, needYawAngle, maxRotationSpeed * Time.deltaTime);

            if (turretTransform != null)
            {
                turretTransform.localEulerAngles = new Vector3(0, currentYawAngle, 0);
            }
        }

        // Вычисление вращения пушки
        if (currentPitchAngle != needPitchAngle)
        {
            currentPitchAngle = Utils.RotateToAngle(currentPitchAngle, needPitchAngle, maxPitchRotationSpeed * Time.deltaTime);

            if (cannonTransform != null)
            {
                cannonTransform.localEulerAngles = new Vector3(-currentPitchAngle, 0, 0);
            }
        }
    }

    /// <summary>
    /// Tests whether checkAngle lies strictly inside the arc of 180 degrees or less between a and
    /// b. For 270 and 360 that arc is (270, 360). For 10 and 350 the gap exceeds 180, so the test
    /// is true for angles at or below 10 or at or above 350.
    /// </summary>
    static bool AngleBetween(float checkAngle, float a, float b)
    {
        if (a > b)
        {
            if (a - b > 180)
            {
                return !(checkAngle < a && checkAngle > b);
            }
            return checkAngle < a && checkAngle > b;
        }
        else
        {
            if (b - a > 180)
            {
                return !(checkAngle < b && checkAngle > a);
            }
            return checkAngle < b && checkAngle > a;
        }
    }
}

/*
 * Abstract Unity component base holding size and camera distance and angle limits, with empty show
 * and hide hooks for subclasses to override.
 */
using UnityEngine;

public abstract class SpaceStateController : MonoBehaviour
{
    public int relativeSize = 100;

    public float minCameraDistance = 3f;
    public float maxCameraDistance = 30f;

    public float cameraMinYAngle = 30;
    public float cameraMaxYAngle = 90;

    /// <summary>
    /// Toggles the whole GameObject, so its children follow.
    /// </summary>
    public void SetActive(bool active)
    {
        this.gameObject.SetActive(active);
    }

    public virtual void OnStateShow(bool fromBigger = true)
    {
    }

    public virtual void OnStateHide(bool toBigger = true)
    {
    }
}

using UnityEngine;

public class LocalSpaceState : SpaceStateController
{
    public override void OnStateShow(bool fromBigger)
    {
        CameraController.SetPosition(Vector3.zero, false);
        // The first border is ten units beyond the state's maximum camera distance.
        CameraController.SetBorders(this.maxCameraDistance + 10, this.minCameraDistance, this.maxCameraDistance,
            cameraMinYAngle, cameraMaxYAngle);
    }

    // Use this for initialization
    void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}
}

using UnityEngine;

/// <summary>
/// Listed in StarShip.components; the class has no behaviour of its own.
/// </summary>
public class ShipComponent : MonoBehaviour
{
	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}
}

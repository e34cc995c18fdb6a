using UnityEngine;

/// <summary>
/// Both Unity callbacks are empty, so attaching it adds no behaviour.
/// </summary>
public class Quest : MonoBehaviour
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

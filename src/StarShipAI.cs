/*
 * Automates a ship's firing: after startDelay seconds it fires every ready weapon each frame while
 * the ship still has hit points.
 */
using UnityEngine;

public class StarShipAI : MonoBehaviour
{
    [SerializeField]
    private StarShip controlledShip = null;

    [SerializeField]
    float startDelay = 2.0f;
    float startTimer = 0.0f;

    Weapon[] controlledWeapons;

	void Start ()
    {
        if (controlledShip == null)
            controlledShip = GetComponentInChildren<StarShip>();

        // Copies the weapon list once at Start, so weapons attached later are not fired.
        if (controlledShip != null)
            controlledWeapons = controlledShip.weapons.ToArray();

        startTimer = startDelay;
    }

	void Update ()
    {
        if (startTimer > 0)
        {
            startTimer -= Time.deltaTime;
            // Returning here keeps all weapons silent until the delay has passed.
            return;
        }

        if (controlledWeapons != null && controlledShip != null &&
            controlledShip.hitPoints > 0)
        {
            foreach(var weapon in controlledWeapons)
            {
                if (weapon != null && weapon.IsReady)
                {
                    weapon.Fire();
                }
            }
        }
	}
}

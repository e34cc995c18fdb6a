/*
 * Flies a ship fragment apart once triggered. It stays idle until StartDestruction enables it,
 * then drifts at a randomised velocity, spins, and spawns four explosions at random moments within
 * 1.4 s.
 */
using UnityEngine;

public class PartDestructionController : MonoBehaviour
{
    // Base velocity
    public Vector3 destructionBaseVelocity;

    // Real speed
    Vector3 destructionVelocity;
    // Angular speed
    Quaternion destructionAngularVelocity;

    // Some random addition
    public float randomFactor = 0.5f;

    // Angle
    float currentAngle = 0;

    void Start()
    {
        // Disabling stops Update, so the part stays where it is until StartDestruction.
        this.enabled = false;
        // Generate random start(=current) speed
        destructionAngularVelocity = Quaternion.Lerp(Quaternion.identity, Random.rotation, 0.1f);   
    }

    // Called from StarShip.cs
    public void StartDestruction()
    {
        if (this.enabled == false)
        {
            this.enabled = true;
            // insideUnitCircle varies only x and y, so the z speed comes from
            // destructionBaseVelocity alone.
            destructionVelocity = destructionBaseVelocity + (Vector3)Random.insideUnitCircle * randomFactor;

            for (int i = 0; i < 4; i++)
            {
                Invoke("Blow", Random.Range(0f, 1.4f));
            }
        }
    }

    void Blow()
    {
        BlowEffect.Show(transform.position + Random.insideUnitSphere*0.7f);
    }

    /// <summary>
    /// Each frame rotates by a deltaTime share of destructionAngularVelocity, which is a tenth of a
    /// random rotation.
    /// </summary>
    void Update()
    {
        // Moving
        transform.localPosition += destructionVelocity * Time.deltaTime;

        // Rotate
        transform.rotation = Quaternion.Lerp(transform.rotation, transform.rotation*destructionAngularVelocity, Time.deltaTime);
    }
}

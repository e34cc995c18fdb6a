/*
 * Hitscan laser weapon. Fire rolls against hitChance and either damages the enemy at a random
 * point on it or shows a miss; in both cases it draws a two-point LineRenderer ray. Update ticks
 * the reload and changes the ray width along rayIntensity for rayTime seconds.
 */
using System;
using UnityEngine;

public class Laser : Weapon
{
    [SerializeField]
    LineRenderer laserRay;

    float rayTimer;

    [SerializeField]
    float rayWidth = 0.2f;
    [SerializeField]
    float rayTime = 0.6f;
    [SerializeField]
    AnimationCurve rayIntensity = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));

    [SerializeField]
    GameObject startPoint = null;

    public override void Fire()
    {
        if (reloadTimer <= 0)
        {
            reloadTimer = fullReloadTime;

            if (enemy != null)
            {
                Vector3 startPosition = this.transform.position;
                if (startPoint != null)
                    startPosition = startPoint.transform.position;

                if (UnityEngine.Random.Range(0, 1.0f) < hitChance)
                {
                    Vector3 hitPosition = enemy.GetRandomHitPoint();

                    ShowRay(startPosition, hitPosition);

                    enemy.OnHit(this.damage, hitPosition);
                }
                else
                {
                    Vector3 missPosition = enemy.GetRandomMissPoint();

                    TextEffect.Show(enemy.GetRandomHitPoint(), "miss", Color.white, Vector3.up);

                    // The ray ends at start + 5 × (miss - start), so a miss point 2 units away
                    // draws a 10-unit ray that passes the ship.
                    ShowRay(startPosition, missPosition + (missPosition - startPosition)*4);
                }
            }
        }
    }

    public void ShowRay(Vector3 from, Vector3 to)
    {
        rayTimer = rayTime;

        if (laserRay != null)
        {
            laserRay.SetVertexCount(2);
            laserRay.SetPosition(0, from);
            laserRay.SetPosition(1, to);
        }
    }

	void Update ()
    {
        UpdateReload();

        if (rayTimer > 0)
        {
            rayTimer -= Time.deltaTime;

            if (laserRay != null)
            {
                // Show laser
                float l = rayWidth * rayIntensity.Evaluate(1 - rayTimer / rayTime);
                // The curve input goes from 0 to 1 as the timer runs down. With rayTime 0.6 and
                // 0.3 left it samples 0.5, the default curve's peak, which gives the full
                // rayWidth.
                laserRay.SetWidth(l, l);
            }
        }
    }
}

/*
 * Burst weapon that fires a pool of pre-built bullets. Start instantiates shotCount copies of
 * bulletReference under the weapon. Once reloaded, Fire launches every pooled bullet toward its
 * own random hit point on the enemy, cycling through startPoints. Timer moves each bullet and, on
 * arrival, hides it and applies damage. Without bulletReference no pool is built, and Fire only
 * resets the reload.
 */
using UnityEngine;

public class Plasma : Weapon
{
    [SerializeField]
    GameObject bulletReference;

    GameObject[] bulletPool;

    [SerializeField]
    GameObject[] startPoints;

    int startPointId = 0;

    // count of shooting at full reload
    [SerializeField]
    int shotCount = 10;

    // Time between shot
    [SerializeField]
    float shotDelay = 0.08f;

    // Bullet speed
    [SerializeField]
    float bulletSpeed = 20;

    public override void Fire()
    {
        if (reloadTimer <= 0)
        {
            reloadTimer = fullReloadTime;

            if (enemy != null && bulletPool != null)
            {
                for (int i = 0; i < bulletPool.Length; i++)
                {
                    // Copies i so each callback keeps its own bullet index instead of sharing the
                    // loop variable.
                    var id = i;

                    Vector3 startPoint = this.transform.position;

                    if (startPoints != null && startPoints.Length > 0)
                    {
                        // The index advances before use, so with three start points and
                        // startPointId 0 a burst uses points 1, 2, 0, 1 and so on, continuing
                        // across bursts.
                        startPointId++;
                        startPointId %= startPoints.Length;

                        if (startPoints[startPointId] != null)
                        {
                            startPoint = startPoints[startPointId].transform.position;
                        }
                    }

                    Vector3 endPoint = enemy.GetRandomHitPoint();

                    float length = (endPoint - startPoint).magnitude;
                    
                    bulletPool[id].SetActive(true);

                    // Duration is distance divided by bulletSpeed, so 10 units at speed 20 takes
                    // 0.5 s. The first argument falls by shotDelay per bullet: -0.08 for the
                    // second bullet.
                    Timer.Add(i * -shotDelay, length / bulletSpeed, (anim) =>
                    {
                        bulletPool[id].transform.position = Vector3.Lerp(startPoint, endPoint, anim);
                    },
                    () =>
                    {
                        bulletPool[id].transform.localPosition = Vector3.zero;
                        bulletPool[id].SetActive(false);

                        enemy.OnHit(this.damage, endPoint);
                    }
                    );
                }
            }
        }
    }

    void Start()
    {
        GenerateBulletPool();
    }

    void GenerateBulletPool()
    {
        if (bulletReference != null)
        {
            bulletPool = new GameObject[shotCount];

            for (int i = 0; i < bulletPool.Length; i++)
            {
                bulletPool[i] = GameObject.Instantiate(bulletReference);
                bulletPool[i].transform.parent = this.transform;
                bulletPool[i].transform.localPosition = Vector3.zero;
            }
        }
    }

    void Update()
    {
        UpdateReload();
    }
}

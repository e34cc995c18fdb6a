/*
 * Base weapon with reload timing. Fire acts only when reloadTimer has reached zero; it restarts
 * the timer and damages the enemy set by Init. UpdateReload counts the timer down each frame and
 * clamps it at zero, which makes IsReady true.
 */
using UnityEngine;

public class Weapon : MonoBehaviour
{
    protected float reloadTimer = 0;

    protected StarShip owner = null;
    protected StarShip enemy = null;

    [SerializeField]
    protected int damage = 10;

    [SerializeField]
    protected float hitChance = 1;

    [SerializeField]
    protected float fullReloadTime = 1;

    public bool IsReady
    {
        get
        {
            return reloadTimer <= 0;
        }
    }

    public float ReloadTime
    {
        get
        {
            // Fraction of the reload still left, from 1 just after firing to 0 when ready: 0.25 s
            // left of a 1 s reload gives 0.25.
            return reloadTimer / fullReloadTime;
        }
    }

    public virtual void Fire()
    {
        if (reloadTimer > 0)
            return;
    
        reloadTimer = fullReloadTime;

        if (enemy != null)
            enemy.OnHit(this.damage);
    }

    public virtual void Init(StarShip owner, StarShip enemy)
    {
        this.owner = owner;
        this.enemy = enemy;
    }

    protected void UpdateReload()
    {
        if (reloadTimer > 0)
        {
            reloadTimer -= Time.deltaTime;
            if (reloadTimer <= 0)
                reloadTimer = 0;
        }
    }

	void Update ()
    {
        UpdateReload();
	}
}

/*
 * Holds a ship's hit points, weapons and targeting, and turns incoming damage into effects and, at
 * zero, a breakup. AttachWeapons seats weapons on the weaponRoots slots. Start then gives each
 * weapon this ship and its enemy and aims child turrets at the enemy, so enemy must be set before
 * Start runs. Weapons call OnHit on their target, and the hit that takes hit points to zero or
 * below starts every child PartDestructionController.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StarShip : MonoBehaviour
{
    public StarShip enemy;

    public Collider hitCollider;

    public int maxHitPoints = 100;
    public int hitPoints = 100;

    public List<ShipComponent> components = new List<ShipComponent>();
    public List<Weapon> weapons = new List<Weapon>();    

    public GameObject[] weaponRoots = new GameObject[2];

    /// Задание вооружения корабля
    public void AttachWeapons(Weapon[] newWeapons)
    {
        // Weapons are replaced only when slots exist; a null or empty weaponRoots leaves the
        // current list as it is.
        if (weaponRoots != null && weaponRoots.Length > 0)
        {
            // Отключение мест прошлого вооружения
            foreach (var it in weaponRoots)
                it.SetActive(false);

            // Отключение старого вооружения
            foreach (var it in weapons)
                it.gameObject.SetActive(false);
            weapons.Clear(); 

            // Наведение вновь добавленного вооружения
            for (int i = 0; i < weaponRoots.Length && i < newWeapons.Length; i++)
            {
                // Weapon i takes slot i's local position. Surplus weapons are skipped, so four
                // weapons on two slots leave two unattached.
                newWeapons[i].transform.parent = this.transform;
                newWeapons[i].transform.localPosition = weaponRoots[i].transform.localPosition;
                weapons.Add(newWeapons[i]);
            }
        }
    }

    public void Fire(int weaponNum)
    {
        /// Функции огня оружия разные для разных типов кораблей
        if (weapons != null && weaponNum >= 0 && weaponNum < weapons.Count)
        {
            // Reached only for a valid index; any other weaponNum does nothing.
            weapons[weaponNum].Fire();
        }
    }
    
    public void OnHit(int enemyDamage, Vector3 hitPosition)
    {
        // A ship at zero or below is already breaking apart and takes no more hits.
        if (hitPoints <= 0)
            return;

        // Damage is not clamped, so hitPoints can drop below zero. Die runs only on the hit that
        // crosses zero, because later hits return early.
        hitPoints -= enemyDamage;

        // Show special effect just position 
        TextEffect.Show(hitPosition, enemyDamage.ToString(), Color.red, Vector3.up);
        BlowEffect.Show(hitPosition);

        if (hitPoints <= 0)
            Die();
    }

    public void OnHit(int enemyDamage)
    {
        OnHit(enemyDamage, transform.position);
    }

    public void Die()
    {
        StartDestruction();
    }

    // Get random hit for bullet or laser
    public Vector3 GetRandomHitPoint()
    {
        // Picks a point within one unit of the ship and snaps it to the collider's axis-aligned
        // bounds, so hits land on or inside that box.
        if (hitCollider != null)
            return hitCollider.bounds.ClosestPoint(transform.position + UnityEngine.Random.insideUnitSphere);

        return transform.position + UnityEngine.Random.insideUnitSphere;
    }

    // Get random miss for bullet or laser
    public Vector3 GetRandomMissPoint()
    {
        // Integer Range(0, 100) yields 0 to 99, so 49 of 100 outcomes put the miss 0.8 units below
        // the ship and 51 put it above, each jittered by up to 0.3.
        if (UnityEngine.Random.Range(0, 100) > 50)
            return transform.position + UnityEngine.Random.insideUnitSphere*0.3f - new Vector3(0, 0.8f, 0);
        else
            return transform.position + UnityEngine.Random.insideUnitSphere * 0.3f + new Vector3(0, 0.8f, 0);
    }
    void Start()
    {
        // Init weapon for correct behaviour starship
        foreach(var it in weapons)
        {
            if (it != null)
                it.Init(this, enemy);
        }

        RetargetTurrets();
    }

    void RetargetTurrets()
    {
        // Passing true includes inactive turrets, so they are aimed as well.
        var turrets = transform.GetComponentsInChildren<TurretController>(true);
        if (turrets != null && enemy != null)
        {
            foreach(var it in turrets)
            {
                it.aimObject = enemy.gameObject;
            }
        }
    }
    
    void StartDestruction()
    {
        PartDestructionController[] destructionControllers = gameObject.GetComponentsInChildren<PartDestructionController>();
        if (destructionControllers != null)
        {
            foreach(var it in destructionControllers)
                it.StartDestruction();
        }
    }

    void Update()
    {

    }
}

/*
 * Exercises the battle code inside this process rather than through the host. Each test loads the
 * host's ship and weapon prefabs or bare components, advances time with Engine.Run and checks hit
 * points, floating texts, parenting and rotations. Engine.Run takes 30 steps per simulated second,
 * so every timing asserted below is a whole number of those steps.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Weapons, ships, the enemy's AI and turrets, with the host's prefabs.
/// </summary>
public class BattleTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts from an empty scene. The
    /// camera is made after the reset because loading that scene clears objects not kept across
    /// loads.
    /// </summary>
    public BattleTests()
    {
        Engine.Reset();
        Engine.Make<Camera>("Camera");
    }

    static StarShip Ship(string name, Vector3 position)
    {
        return Utils.LoadPrefab<StarShip>("Prefabs/Ships/" + name, position);
    }

    [Fact]
    public void WeaponFiresOnlyWhenReloaded()
    {
        var enemy = Ship("ship_2", Vector3.zero);
        var weapon = Engine.Make<Weapon>("Gun");
        weapon.Init(Ship("ship_3", Vector3.one), enemy);

        weapon.Fire();
        weapon.Fire();
        // The Gun takes 10 from ship_2's 100 hit points only once, because the second Fire comes
        // while it is reloading.
        Assert.Equal(90, enemy.hitPoints);
        Assert.False(weapon.IsReady);
        Engine.Run(0.5f);
        // Run(0.5f) is 15 steps, and the check rounds to one decimal. After 18 more steps, 1.1
        // seconds in all, the weapon is ready.
        Assert.Equal(0.5f, weapon.ReloadTime, 1);
        Engine.Run(0.6f);
        Assert.True(weapon.IsReady);
        Assert.Equal(0f, weapon.ReloadTime);
    }

    [Fact]
    public void PlasmaHitsWhenItsBulletsArriveAndLaserRollsItsChance()
    {
        var enemy = Ship("ship_2", new Vector3(0, 0, 5));
        var plasma = Utils.LoadPrefab<Weapon>("Prefabs/Weapons/Plasma");
        var laser = Utils.LoadPrefab<Weapon>("Prefabs/Weapons/Laser");
        plasma.Init(null, enemy);
        laser.Init(null, enemy);
        Engine.Run(0.1f);

        plasma.Fire();
        Assert.Equal(100, enemy.hitPoints);
        Engine.Run(1);
        // Plasma damage is not applied on Fire. It lands once its bullets cross the 5 units to the
        // enemy, within the next 30 steps.
        Assert.Equal(90, enemy.hitPoints);

        Scenes.Set(laser, "hitChance", 0f);
        laser.Fire();
        Assert.Equal(90, enemy.hitPoints);
        Engine.Run(0.1f);
        Assert.Contains(Object.FindObjectsOfType<TextMesh>(), t => t.text == "miss");
        Engine.Run(2);
        Scenes.Set(laser, "hitChance", 1f);
        laser.Fire();
        // With hitChance 1 the laser hits at once, and 90 - 82 gives 8 damage. The two seconds run
        // before this let it reload.
        Assert.Equal(82, enemy.hitPoints);
    }

    [Fact]
    public void ShipTakesWeaponsOnItsRootsAndBreaksApartAtZero()
    {
        var ship = Ship("ship_2", Vector3.zero);
        var weapons = Enumerable.Range(0, 3).Select(i => Engine.Make<Weapon>("Gun" + i)).ToArray();
        ship.AttachWeapons(weapons);
        // ship_2 keeps only the first two weapons, one per root, and the third is left without a
        // parent.
        Assert.Equal(weapons.Take(2), ship.weapons);
        Assert.All(ship.weaponRoots, root => Assert.False(root.activeSelf));
        Assert.Same(ship.transform, weapons[1].transform.parent);
        Assert.Equal(ship.weaponRoots[1].transform.localPosition, weapons[1].transform.localPosition);
        Assert.Null(weapons[2].transform.parent);
        Engine.Run(0.1f);

        ship.OnHit(60, Vector3.up);
        Assert.Equal(40, ship.hitPoints);
        Engine.Run(0.1f);
        Assert.Contains(Object.FindObjectsOfType<TextMesh>(), t => t.text == "60");
        Assert.NotEmpty(Object.FindObjectsOfType<BlowEffect>());
        var parts = ship.GetComponentsInChildren<PartDestructionController>();
        Assert.All(parts, part => Assert.False(part.enabled));

        ship.OnHit(40);
        ship.OnHit(10);
        Assert.Equal(0, ship.hitPoints);
        // A hit at zero hit points leaves them at 0. Reaching zero enables the part controllers,
        // which then move the parts apart.
        Assert.All(parts, part => Assert.True(part.enabled));
        var before = parts.Select(p => p.transform.position).ToArray();
        Engine.Run(1);
        Assert.DoesNotContain(Object.FindObjectsOfType<TextMesh>(), t => t.text == "10");
        Assert.All(parts.Zip(before), pair => Assert.NotEqual(pair.Second, pair.First.transform.position));
    }

    [Fact]
    public void EnemyFiresEveryReadyWeaponAfterItsDelayWhileAlive()
    {
        var hero = Ship("ship_4", Vector3.zero);
        var enemy = Ship("ship_2", new Vector3(0, 0, 5));
        enemy.AttachWeapons(new[] { Engine.Make<Weapon>("Gun0"), Engine.Make<Weapon>("Gun1") });
        enemy.enemy = hero;
        enemy.gameObject.AddComponent<StarShipAI>();

        Engine.Run(1.9f);
        Assert.Equal(200, hero.hitPoints);
        Engine.Run(0.3f);
        // There is no damage through 57 steps. By step 66 both guns have hit once for 10 each,
        // taking the hero from 200 to 180, and once the enemy's hit points are set to 0 it fires
        // no more.
        Assert.Equal(180, hero.hitPoints);
        enemy.hitPoints = 0;
        Engine.Run(2);
        Assert.Equal(180, hero.hitPoints);
    }

    [Fact]
    public void TurretTurnsToItsTargetAndTheCannonStaysWithinItsPitch()
    {
        var ship = new GameObject("Ship");
        var turret = Utils.LoadPrefab<TurretController>("Prefabs/Weapons/Laser", Vector3.zero, ship.transform);
        var target = new GameObject("Target");
        turret.aimObject = target;
        var parts = turret.GetComponentsInChildren<Transform>();
        var yaw = parts.Single(t => t.name == "Turret");
        var pitch = parts.Single(t => t.name == "Cannon");

        target.transform.position = new Vector3(10, 10, 0);
        Engine.Run(1);
        Assert.True((yaw.rotation * Vector3.forward - new Vector3(1, 0, 0)).magnitude < 0.01f);
        // For a target at (10, 10, 0), the turret turns only in the horizontal plane to face +x,
        // and the cannon lifts 45 degrees toward the target.
        Assert.True((pitch.rotation * Vector3.forward - new Vector3(1, 1, 0).normalized).magnitude < 0.01f);

        target.transform.position = new Vector3(0, -10, 10);
        Engine.Run(1);
        Assert.True((yaw.rotation * Vector3.forward - Vector3.forward).magnitude < 0.01f);
        // The target lies 45 degrees below straight ahead. The turret faces +z, and the cannon
        // stays level instead of pointing at the target.
        Assert.True((pitch.rotation * Vector3.forward - Vector3.forward).magnitude < 0.01f);
    }
}

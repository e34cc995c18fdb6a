/*
 * Sets up and referees a one-on-one ship battle. StartBattle shows the battle UI behind a loader
 * and then calls Init through the static instance that Awake assigned. Init replaces any earlier
 * hero and enemy with freshly loaded, armed ships, points them at each other and hands them to
 * BattleUI. While isBattle is set, Update watches both ships' hit points and opens the lose or
 * result screen, clearing the flag.
 */
using UnityEngine;

public class BattleState : SpaceStateController
{
    [SerializeField]
    private StarShip hero;

    [SerializeField]
    private StarShip enemy;

    /// <summary>
    /// Init sets this and Update clears it after opening a result screen, so the end screen opens
    /// once per battle.
    /// </summary>
    bool isBattle = false;

    private static BattleState instance = null;

    public static void StartBattle()
    {
        // Init runs only in this callback, after the loader step, and needs instance to have been
        // assigned in Awake.
        BaseUI.AsyncShowWithLoaderUI<BattleUI, LoaderUI>(0, () =>
        {
            Game.SetGameState(Game.State.Battle);

            instance.Init();
        });
    }

    public override void OnStateShow(bool fromBigger)
    {
        CameraController.SetPosition(Vector3.zero, false);
        CameraController.SetNeedDistance(7);
        CameraController.SetBorders(minCameraDistance + 1, minCameraDistance, maxCameraDistance, cameraMinYAngle, cameraMaxYAngle);
    }

    /// <summary>
    /// Инициализация корабля игрока и корабля противника
    /// </summary>
    void Init()
    {
        if (hero != null)
            Destroy(hero.gameObject);

        hero = Utils.LoadPrefab<StarShip>("Prefabs/Ships/ship_4", new Vector3(-3f, 0, -5), this.transform);
        hero.AttachWeapons(new Weapon[] { Utils.LoadPrefab<Weapon>("Prefabs/Weapons/Plasma"),
                Utils.LoadPrefab<Weapon>("Prefabs/Weapons/Laser"),
                Utils.LoadPrefab<Weapon>("Prefabs/Weapons/DoublePlasma"),
                Utils.LoadPrefab<Weapon>("Prefabs/Weapons/Plasma")});

        if (enemy != null)
            Destroy(enemy.gameObject);

        // Integer Random.Range excludes the upper bound, so shipNumber is 2 or 3, and it also sets
        // how many weapon prefabs are loaded for the enemy: ship_3 gets three.
        int shipNumber = Random.Range(2, 4);
        enemy = Utils.LoadPrefab<StarShip>("Prefabs/Ships/ship_" + shipNumber, new Vector3(3f, 0, 5), this.transform);
        enemy.transform.localEulerAngles = new Vector3(0, 180, 0);
        var enemyWeapons = new Weapon[shipNumber];
        string[] weaponNames = new string[] { "Plasma", "Laser", "DoublePlasma" };
        for (int i = 0; i < enemyWeapons.Length; i++)
        {
            enemyWeapons[i] = Utils.LoadPrefab<Weapon>("Prefabs/Weapons/" + weaponNames[Random.Range(0, weaponNames.Length)]);
        }
        enemy.AttachWeapons(enemyWeapons);
        enemy.gameObject.AddComponent<StarShipAI>();

        enemy.enemy = hero;
        hero.enemy = enemy;

        BattleUI.SetShip(hero, enemy);

        isBattle = true;
    }

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Описание поведения двух кораблей при сражении
    /// </summary>
    void Update()
    {
        // When both ships reach zero in the same frame, the battle is lost.
        if (isBattle)
        {
            if (hero.hitPoints <= 0)
            {
                BaseUI.AsyncShowWithLoaderUI<LoseUI, LoaderUI>(0);

                isBattle = false;
            }
            else if (enemy.hitPoints <= 0)
            {
                BaseUI.AsyncShowWithLoaderUI<BattleResultUI, LoaderUI>(0);

                isBattle = false;
            }
        }
    }
}

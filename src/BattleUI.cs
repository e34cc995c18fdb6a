/*
 * Drives a two-ship battle HUD. Each frame it sets weapon button interactability and reload fill
 * images from the hero ship's weapons, and shows both ships' hit points as text and smoothed fill
 * bars. Awake registers the instance so the static SetShip can assign ships from elsewhere. Update
 * reads both ships without checks, so they must be set before the first frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleUI : BaseUI
{
	public StarShip heroShip, enemyShip;

	[SerializeField]
	private Image heroHitPointsStripe;
	[SerializeField]
	private Image enemyHitPointsStripe;
	[SerializeField]
	private Text heroHitPointsCount;
	[SerializeField]
	private Text enemyHitPointsCount;

	private float currentHeroHitPoints;
	private float currentEnemyHitPoints;

	[SerializeField]
	private Button[] weaponButtons;
	[SerializeField]
	private Image[] weaponTimers;

	/// <summary>
	/// Holds the last instance to run Awake; SetShip does nothing while this is null.
	/// </summary>
	private static BattleUI instance = null;

	public static void SetShip(StarShip heroShip, StarShip enemyShip)
	{
		if (instance != null)
		{
			instance.heroShip = heroShip;
			instance.enemyShip = enemyShip;
			// Refreshes the buttons at once instead of waiting for the next Update.
			instance.SetButtonState();
		}
	}

	public void Fire(int weaponNum)
	{
		if (heroShip != null)
		{
			heroShip.Fire(weaponNum);
		}
	}

	protected override void Awake()
	{
		instance = this;
		base.Awake();
	}

	private void Start()
	{
		SetButtonState();
	}

	private void Update()
	{
		SetButtonState();

		UpdateHitPoints();
	}

	private void UpdateHitPoints()
	{
		// Zero or negative hit points show as blank text.
		heroHitPointsCount.text = heroShip.hitPoints > 0 ? heroShip.hitPoints.ToString() : string.Empty;
		enemyHitPointsCount.text = enemyShip.hitPoints > 0 ? enemyShip.hitPoints.ToString() : string.Empty;

		float hitHero = heroShip.hitPoints / (float)heroShip.maxHitPoints;
		float hitEnemy = enemyShip.hitPoints / (float)enemyShip.maxHitPoints;

		// Each frame moves the bar 10% toward the true fraction, starting from 0, so 1.0 heading
		// to 0.5 gives 0.95, then 0.905.
		currentHeroHitPoints = currentHeroHitPoints * 0.9f + hitHero * 0.1f;
		currentEnemyHitPoints = currentEnemyHitPoints * 0.9f + hitEnemy * 0.1f;

		heroHitPointsStripe.fillAmount = currentHeroHitPoints;
		enemyHitPointsStripe.fillAmount = currentEnemyHitPoints;
	}

	private void SetButtonState()
	{
		if (heroShip != null && heroShip.weapons != null)
		{
			if (weaponButtons != null)
			{
				for (int i = 0; i < weaponButtons.Length; ++i)
				{
					if (weaponButtons[i] != null)
					{
						// Buttons past the weapon count are disabled; a null weapon leaves its
						// button unchanged.
						if (i < heroShip.weapons.Count)
						{
							if (heroShip.weapons[i] != null)
							{
								weaponButtons[i].interactable = heroShip.weapons[i].IsReady;
							}
						}
						else
						{
							weaponButtons[i].interactable = false;
						}
					}
				}
			}

			if (weaponTimers != null)
			{
				for (int i = 0; i < weaponTimers.Length; ++i)
				{
					if (weaponTimers[i] != null)
					{
						if (i < heroShip.weapons.Count)
						{
							weaponTimers[i].enabled = true;
							// Unity clamps fillAmount to 0..1.
							weaponTimers[i].fillAmount = heroShip.weapons[i].ReloadTime;
						}
						else
						{
							weaponTimers[i].enabled = false;
						}
					}
				}
			}
		}
	}
}

/*
 * Star system screen that moves to ship details, the star map or a planet, and may start a battle
 * when scanning.
 */
using UnityEngine;
using UnityEngine.UI;

public class StarSystemUI : BaseUI
{
	[SerializeField] private Button scanButton;

	protected override void Awake()
	{
		base.Awake();

		// The scan button stays disabled until ShowScanButton is called.
		instance = this;
		ShowScanButton(false);
	}

	static StarSystemUI instance = null; 

	public static void ShowScanButton(bool show = true)
	{
		if (instance != null && instance.scanButton != null)
		{
			instance.scanButton.interactable = show;
		}
	}

	public void OnShipDetailsClick()
	{
		CameraController.SetNeedDistance(0.5f);

		BaseUI.AsyncShowWithLoaderUI<ShipDetailsUI, LoaderUI>(0, () =>
		{
			Game.SetGameState(Game.State.ShipDetails);
		});
	}

	public void OnStarMapClick()
	{
		CameraController.SetNeedDistance(30f);

		BaseUI.AsyncShowWithLoaderUI<StarMapUI, LoaderUI>(0, () =>
		{
			Game.SetGameState(Game.State.StarMap);
		});
	}

	public void OnScanClick()
	{
		// Random.Range with ints leaves out 100, so 50 of its 100 values start a battle on an
		// unvisited planet; a visited planet always opens the planet view.
		if (!Player.IsPlanetVisited(Player.info.currentObjectId) && Random.Range(0, 100) < 50)
		{
			BattleState.StartBattle();
		}
		else
		{
			CameraController.SetNeedDistance(1f);
			BaseUI.AsyncShowWithLoaderUI<PlanetarUI, LoaderUI>(0, () =>
			{
				Game.SetGameState(Game.State.PlanetarScene);
			});
		}

	}

	void Update()
	{
	}
}

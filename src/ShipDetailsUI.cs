/*
 * Ship details screen that lists the player's resources as cargo cells cloned from a template each
 * time it is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ShipDetailsUI : BaseUI
{
	[SerializeField] private GameObject cargoPanel;
	[SerializeField] private GameObject artifactsPanel;
	[SerializeField] private GameObject equipPanel;
	[SerializeField] private CargoCellController cargoCell;
	private List<CargoCellController> cargoCells = new List<CargoCellController>();

	public void OnStarSystemClick()
	{
		CameraController.SetNeedDistance(30f);

		BaseUI.AsyncShowWithLoaderUI<StarSystemUI, LoaderUI>(0, () =>
		{
			Game.SetGameState(Game.State.StarSystem);
		});
	}

	public void OnCargoClick()
	{

	}

	public void OnArtifactsClick()
	{

	}

	public void OnEquipClick()
	{

	}

	protected override void OnShow()
	{
		RefreshCargo();
	}

	CargoCellController CreateCargoItem(string name, int value)
	{
		if (cargoCell == null)
			return null;
		// The template stays inactive so only clones show; each clone is turned back on and its
		// scale reset to one after reparenting.
		cargoCell.gameObject.SetActive(false);
		CargoCellController cargoItem =  Instantiate(cargoCell);
		cargoItem.GetComponent<RectTransform>().SetParent(cargoPanel.transform);
		cargoItem.transform.localScale = Vector3.one;
		cargoItem.gameObject.SetActive(true);

		cargoItem.SetCargoParams(name, value);
		return cargoItem;
	}

	void RefreshCargo()
	{
		// Old cells are destroyed and the list is rebuilt with one cell per ResourceList entry; a
		// missing template adds null entries, which this check skips.
		foreach (CargoCellController cargoItem in cargoCells)
		{
			if (cargoItem != null)
			{
				Destroy(cargoItem.gameObject);
			}
		}
		cargoCells.Clear();

		foreach (Logic.Trigger trigger in Player.info.ResourceList)
		{
			cargoCells.Add(CreateCargoItem(trigger.name, trigger.value));
		}
	}
}

/*
 * Planet-view screen that shows the scanner count and a debug list of resource values from
 * Logic.triggers. It leads to the star system, ship details or dialog screens behind the loader.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlanetarUI : BaseUI {
	[SerializeField] private Button dropScannerButton;
	[SerializeField] private Text dropScannerCountLabel;

	[SerializeField] private Text debugResourceInfo;

	void Start()
	{
		Logic.Subscribe("drop_scanner", OnChangeScannerCount);
		OnChangeScannerCount(Logic.triggers["drop_scanner"]);
		Logic.triggers["drop_scanner"] = 5;

		Logic.Subscribe(UpdateResourceInfo);
		UpdateResourceInfo();
	}

	void UpdateResourceInfo()
	{
		if (debugResourceInfo != null)
		{
			string[] displayNames = new string[] { "fuel:", "", "scanner:", "missles:", "", "resources", "antimatter:", "rare:", "transuranic:", "bio:", "artifacts:", "info-sources:"};
			string[] resourceNames = new string[] { "fuel", "", "drop_scanner", "missles", "", "", "antimatter", "rare_materials", "transuranic", "bio_materials", "artifical_materials", "info_source_materials" };
			string text = "";
			// Each line is a display name followed by its trigger value; an empty resource name
			// gives the label alone, e.g. index 1 is a blank line and index 5 the bare heading
			// resources.
			for (int i = 0; i < displayNames.Length || i < resourceNames.Length; i++ )
			{
				text += displayNames[i];
				if (resourceNames[i] != "")
				{
					text += " " + Logic.triggers[resourceNames[i]].ToString();
				}
				text += "\n";
			}

			debugResourceInfo.text = text;
		}
	}

	public void OnStarSystemClick()
	{
		// The player is saved before each screen change.
		Player.Save("/player.xml");

		CameraController.SetNeedDistance(30f);

		BaseUI.AsyncShowWithLoaderUI<StarSystemUI, LoaderUI>(0, () =>
		{
			Game.SetGameState(Game.State.StarSystem);
		});
	}

	public void OnShipDetailsClick()
	{
		Player.Save("/player.xml");

		CameraController.SetNeedDistance(0.5f);

		BaseUI.AsyncShowWithLoaderUI<ShipDetailsUI, LoaderUI>(0, () =>
		{
			Game.SetGameState(Game.State.ShipDetails);
		});
	}

	public void OnChangeScannerCount(int dropScannerCount)
	{
		if (dropScannerButton != null)
		{
			// A count of zero or less disables the button.
			dropScannerButton.interactable = dropScannerCount > 0;
		}

		if (dropScannerCountLabel != null)
		{
			dropScannerCountLabel.text = dropScannerCount.ToString();
		}
	}

	public void OnDropScannerClick()
	{
		// Drop mode toggles only while at least one scanner is left.
		if (Logic.triggers["drop_scanner"] > 0)
		{
			PlanetarSpaceState.DropSensorMode = !PlanetarSpaceState.DropSensorMode;
		}
	}

	public void OnScanClick()
	{
		Debug.Log("OnScanClick");
	}

	void Update()
	{
		if (Input.GetKeyUp(KeyCode.Space))
		{
			// No scene name is passed, so the dialog loads without a scene change.
			BaseUI.AsyncShowWithLoaderUI<DialogUI, LoaderUI>(0);
		}
	}
}

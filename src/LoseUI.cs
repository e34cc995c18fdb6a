/*
 * Returns to the main menu by loading the MainMenu scene behind the loader screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoseUI : BaseUI
{
	public void OnReturnToMainMenuClick()
	{
		BaseUI.AsyncShowWithLoaderUI<MainMenuUI, LoaderUI>(0, () => { }, "MainMenu");
	}
}

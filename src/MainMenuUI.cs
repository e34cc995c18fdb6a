/*
 * Main menu actions: continue from the save file, start a new game, or quit. Both game paths
 * switch to GameScene behind the loader and then enter the star map state.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuUI : BaseUI
{
    [SerializeField] private Button continueButton;

	// Use this for initialization
	void Start ()
	{
		if (continueButton != null)
		{
            // Continue can be clicked only when the save file exists.
            continueButton.interactable = Player.IsHaveSaveFile("/player.xml");
		}

		BaseUI.Show<MainMenuUI>();
	}

	public void OnContinueGameClick()
	{
		Player.Load("/player.xml");
		BaseUI.AsyncShowWithLoaderUI<StarMapUI, LoaderUI>(0, () =>
		{
			Game.SetGameState(Game.State.StarMap);
		}, "GameScene");
	}
	public void OnStartNewGameClick()
	{
		Player.info = new Player();

		BaseUI.AsyncShowWithLoaderUI<StarMapUI, LoaderUI>(0, () =>
		{
			Game.SetGameState(Game.State.StarMap);
		}, "GameScene");
	}

	public void OnSettingsClick()
	{
        Debug.Log("OnSettingsClick");
	}

	public void OnExitButtonClick()
	{
		Application.Quit();
	}
}

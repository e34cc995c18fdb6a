/*
 * Star map screen that starts travel to a star system and hyper jumps; the hyper jump button
 * starts disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class StarMapUI : BaseUI
{
	[SerializeField] private Button hyperJumpButton;

	void Start()
	{
		instance = this;
		ShowHyperJumpButton(false);
	}

	/// <summary>
	/// Set in Start and read by the static ShowHyperJumpButton.
	/// </summary>
	static StarMapUI instance = null; 


	public static void ShowHyperJumpButton(bool showHyperJumpButton = true)
	{
		// Does nothing until Start has stored the instance.
		if (instance != null && instance.hyperJumpButton != null)
		{
			instance.hyperJumpButton.interactable = showHyperJumpButton;
		}
	}

	public void ShowStarSystem()
	{
		CameraController.SetNeedDistance(2f);

		BaseUI.AsyncShowWithLoaderUI<StarSystemUI, LoaderUI>(0, () =>
		{
			Game.SetGameState(Game.State.StarSystem);
		});
	}

	public void StartHyperJump()
	{
		StarMapState.instance.MakeHyperJump();
	}
}

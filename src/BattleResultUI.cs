/*
 * Handles the battle result buttons: collecting only logs the count, while leaving saves the
 * player, sets camera distance 30 and opens the star system view, setting the game state in its
 * callback.
 */
using UnityEngine;
public class BattleResultUI : BaseUI
{

    /// <summary>
    /// Rewards collect.
    /// </summary>
    public void CollectResourceClick(int num)
    {
        Debug.Log(num + "Resource collected");
    }

    /// <summary>
    /// Go to star system .
    /// </summary>
    public void GoToStarSystemClick()
    {
        Player.Save("/player.xml");
        CameraController.SetNeedDistance(30);
        AsyncShowWithLoaderUI<StarSystemUI, LoaderUI>(0, () =>
        {
            Game.SetGameState(Game.State.StarSystem);
        });
    }
}

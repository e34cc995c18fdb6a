/*
 * Spawns the explosion prefab at a world point; KillMe, called from an animation event, destroys
 * the object carrying this script.
 */
using UnityEngine;

public class BlowEffect : MonoBehaviour
{
    public static void Show(Vector3 position)
    {
        var newBlow = (GameObject)Instantiate(Resources.Load("Prefabs/explosion"));
        newBlow.transform.localPosition = position;
    }

    // uses for animation event!
    void KillMe()
    {
        Destroy(gameObject);
    }
}

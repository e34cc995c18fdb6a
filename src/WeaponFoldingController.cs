/*
 * Every three seconds flips the folded flag and copies it to each FoldController under this
 * object, and the same flip is available from the inspector context menu.
 */
using UnityEngine;

public class WeaponFoldingController : MonoBehaviour
{
    [SerializeField]
	private bool folded = true;
    /// <summary>
    /// Starts at zero, so the first Update flips the flag at once.
    /// </summary>
    private float timer = 0f;

    [ContextMenu("Fold")]
	void ChangeFolding()
	{
		folded = !folded;

		foreach (FoldController fold in transform.GetComponentsInChildren<FoldController>())
		{
			if (fold != null)
			{
				fold.folded = folded;
			}
		}
	}

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (timer > 0.0f)
        {
            timer -= Time.deltaTime;
        }
        else
        {
            timer = 3.0f;
            ChangeFolding();
        }
    }
}

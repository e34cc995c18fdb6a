/*
 * Writes a cargo item's name and count into two UI text labels and skips any label that is not
 * assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class CargoCellController : MonoBehaviour
{
    [SerializeField]
    private Text cargoNameLabel = null;

    [SerializeField]
    private Text cargoCountLabel = null;

    public void SetCargoParams(string name, int count)
    {
        if (cargoNameLabel != null)
        {
            cargoNameLabel.text = name;
        }

        if (cargoCountLabel != null)
        {
            cargoCountLabel.text = count.ToString();
        }
    }
}

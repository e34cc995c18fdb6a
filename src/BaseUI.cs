/*
 * Declares a load-finished callback type and an overridable empty Awake for UI components.
 */
using UnityEngine;

public delegate void OnUIFinishLoading();

public partial class BaseUI : MonoBehaviour
{

    protected virtual void Awake()
    {
    }

}

using UnityEngine;

/// <summary>
/// Keeps one UI canvas across scene loads: the first one lives on, a later one destroys itself at
/// once, before its screens wake. BaseUI runs its async loads through this component.
/// </summary>
public class DontDublicateCanvas : MonoBehaviour
{
    static DontDublicateCanvas instance = null;

    void Awake()
    {
        if (instance != null && instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }
}

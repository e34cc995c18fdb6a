using UnityEngine;

/// <summary>
/// A text in the scene: a child object with a TextMesh.
/// </summary>
public class TextMeshLabel : MonoBehaviour
{
    TextMesh textMesh;

    public static TextMeshLabel Create(Transform parent, Vector3 localPosition, string text, float size)
    {
        var label = Utils.Create<TextMeshLabel>(parent, localPosition);
        label.textMesh = label.gameObject.AddComponent<TextMesh>();
        label.textMesh.text = text;
        label.textMesh.characterSize = size;
        return label;
    }

    public void SetColor(Color color)
    {
        textMesh.color = color;
    }
}

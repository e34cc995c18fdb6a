/*
 * Floating text for damage numbers and misses. Show spawns an object and sets its text, colour and
 * drift velocity before Start builds the label. Update fades the text in and out over 1.8 s, moves
 * it, turns it to match the main camera, and destroys it when time runs out.
 */
using UnityEngine;

public class TextEffect : MonoBehaviour
{
    const float maxLifeTime = 1.8f;
    float lifeTimer = maxLifeTime;
    TextMeshLabel label = null;
    string text = null;
    Color color = Color.white;
    Vector3 velocity = Vector3.zero;
    public static Camera faceCamera;

    public static void Show(Vector3 position, string text, Color color, Vector3 moveUpVelocity)
    {
        var newTextEffect = Utils.Create<TextEffect>(null, position);
        newTextEffect.text = text;
        newTextEffect.color = color;
        newTextEffect.velocity = moveUpVelocity;
    }

    void Start()
    {
        faceCamera = Camera.main;
        this.label = TextMeshLabel.Create(this.gameObject.transform, Vector3.zero, this.text, 0.3f);
        color.a = 0;
        this.label.SetColor(this.color);
    }

    void Update()
    {
        if (lifeTimer > 0)
        {
            lifeTimer -= Time.deltaTime;

            if (lifeTimer < 0)
                Destroy(this.gameObject);

            // Alpha ramps over the first and last 20% of life, 0.36 s each. With 1.62 s left,
            // alpha is (1.8 - 1.62) / 0.36 = 0.5.
            if (lifeTimer < maxLifeTime * 0.2f)
                color.a = lifeTimer / (maxLifeTime * 0.2f);
            else if (lifeTimer > maxLifeTime * 0.8f)
                color.a = (maxLifeTime - lifeTimer) / (maxLifeTime * 0.2f);
            else
                color.a = 1;

            label.SetColor(this.color);
        }

        transform.localPosition += velocity * Time.deltaTime;
        transform.localRotation = faceCamera.transform.rotation;
    }
}

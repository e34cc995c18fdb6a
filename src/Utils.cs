using UnityEngine;

/// <summary>
/// Object creation and angle helpers shared by the scripts.
/// </summary>
public static class Utils
{
    public static T Create<T>(Transform parent, string name) where T : Component
    {
        var newObject = new GameObject(name);
        if (parent != null)
            newObject.transform.SetParent(parent, false);
        return newObject.AddComponent<T>();
    }

    /// <summary>
    /// The position is local to parent; with no parent it is the world position.
    /// </summary>
    public static T Create<T>(Transform parent, Vector3 position) where T : Component
    {
        var newObject = new GameObject(typeof(T).Name);
        if (parent != null)
            newObject.transform.SetParent(parent, false);
        newObject.transform.localPosition = position;
        return newObject.AddComponent<T>();
    }

    /// <summary>
    /// Instantiates the Resources prefab at path under parent, at position local to it.
    /// </summary>
    public static T LoadPrefab<T>(string path, Vector3 position = default(Vector3), Transform parent = null) where T : Component
    {
        var newObject = Object.Instantiate(Resources.Load<GameObject>(path));
        if (parent != null)
            newObject.transform.SetParent(parent, false);
        newObject.transform.localPosition = position;
        return newObject.GetComponent<T>();
    }

    public static T GetOrCreateComponent<T>(GameObject gameObject) where T : Component
    {
        T component = gameObject.GetComponent<T>();
        if (component == null)
            component = gameObject.AddComponent<T>();
        return component;
    }

    /// <summary>
    /// Angle of v in degrees from +y towards +x, in [0, 360): (0, 1) is 0, (1, 0) is 90.
    /// </summary>
    public static float GetAngle(Vector2 v)
    {
        float angle = Mathf.Atan2(v.x, v.y) * Mathf.Rad2Deg;
        return angle < 0 ? angle + 360 : angle;
    }

    /// <summary>
    /// Turns current towards need the shorter way round by at most maxStep; the result is in
    /// [0, 360).
    /// </summary>
    public static float RotateToAngle(float current, float need, float maxStep)
    {
        float difference = Mathf.Repeat(need - current + 180, 360) - 180;
        if (Mathf.Abs(difference) <= maxStep)
            return Mathf.Repeat(need, 360);
        return Mathf.Repeat(current + Mathf.Sign(difference) * maxStep, 360);
    }
}

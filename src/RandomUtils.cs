using UnityEngine;

public static class RandomUtils
{
    /// <summary>
    /// An opaque colour with random red, green and blue.
    /// </summary>
    public static Color RandomColor()
    {
        return new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f), 1f);
    }

    public static Vector3 RandomPointInBounds(Bounds bounds)
    {
        return bounds.center + new Vector3(
            Random.Range(-0.5f, 0.5f) * bounds.size.x,
            Random.Range(-0.5f, 0.5f) * bounds.size.y,
            Random.Range(-0.5f, 0.5f) * bounds.size.z);
    }
}

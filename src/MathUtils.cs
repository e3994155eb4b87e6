using UnityEngine;

public static class MathUtils
{
    /// <summary>
    /// Rotates anticlockwise by the given angle in radians.
    /// </summary>
    public static Vector2 RotateVector2(Vector2 vector, float radians)
    {
        float sin = Mathf.Sin(radians);
        float cos = Mathf.Cos(radians);
        return new Vector2(vector.x * cos - vector.y * sin, vector.x * sin + vector.y * cos);
    }

    /// <summary>
    /// True when the two circles overlap; circles that only touch do not.
    /// </summary>
    public static bool CircleInCircle(Vector2 centreA, float radiusA, Vector2 centreB, float radiusB)
    {
        return Vector2.Distance(centreA, centreB) < radiusA + radiusB;
    }

    /// <summary>
    /// True when the two axis-aligned boxes overlap. Sizes are full widths and heights.
    /// </summary>
    public static bool SquareInSquare(Vector2 centreA, Vector2 sizeA, Vector2 centreB, Vector2 sizeB)
    {
        return Mathf.Abs(centreA.x - centreB.x) < (sizeA.x + sizeB.x) * 0.5f
            && Mathf.Abs(centreA.y - centreB.y) < (sizeA.y + sizeB.y) * 0.5f;
    }
}

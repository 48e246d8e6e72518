using UnityEngine;

public static class MyTools
{
    public static Vector3 GetBetweenPoint(Vector3 a, Vector3 b, float t) => a + (b - a) * t;
    /// <summary>
    /// A point of the quadratic Bezier curve from p0 to p2 drawn toward p1.
    /// </summary>
    public static Vector3 GetBezierPoint(float t, Vector3 p0, Vector3 p1, Vector3 p2) => p0 * ((1 - t) * (1 - t)) + p1 * (2 * t * (1 - t)) + p2 * (t * t);
    public static float GetAbs(float x) => x < 0 ? -x : x;
}

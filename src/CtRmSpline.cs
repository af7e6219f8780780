using UnityEngine;


// CatmullRom-spline implementation
public class CtRmSpline
{
    /// <summary>
    /// Knots p0 to p3 run from floor(t) to floor(t)+3, so t must stay at 0 or above and under
    /// Length-3, and t = 1.5 blends knots 1 and 2 halfway.
    /// </summary>
    public static Vector2 getSplinePoint(Vector2[] points, float t)
    {
        int p0, p1, p2, p3;
        p1 = (int)t + 1;
        p2 = p1 + 1;
        p3 = p2 + 1;
        p0 = p1 - 1;
        t = t - (int)t;

        float tt = t * t;
        float ttt = tt * t;

        float q1 = -ttt + 2.0f * tt - t;
        float q2 = 3.0f * ttt - 5.0f * tt + 2.0f;
        float q3 = -3.0f * ttt + 4.0f * tt + t;
        float q4 = ttt - tt;

        float tx = 0.5f * (points[p0].x * q1 + points[p1].x * q2 + points[p2].x * q3 + points[p3].x * q4);
        float ty = 0.5f * (points[p0].y * q1 + points[p1].y * q2 + points[p2].y * q3 + points[p3].y * q4);

        return new Vector2(tx, ty);
    }

    public static Vector2[] RandomVelocitySpline(int knots)
    {
        float val = 5.0f;

        // A negative count is clamped to 0, so there are always at least 11 points.
        knots = knots < 0 ? 0 : knots;
        Vector2[] points = new Vector2[11 + knots];

        points[0] = new Vector2();
        points[1] = new Vector2(100f, 0f);
        // Knot 2 is always 100; knots 3 and 4 range from 110 to 210 and from 165 to 315.
        points[2] = new Vector2(200f, 10f * val + 10 * val);
        points[3] = new Vector2(300f, (UnityEngine.Random.value + 0.1f) * (20 * val) + 20 * val);
        points[4] = new Vector2(400f, (UnityEngine.Random.value + 0.1f) * (30 * val) + 30 * val);
        for (int i = 5; i < 11 + knots; i++)
            points[i] = new Vector2(100f * i, (UnityEngine.Random.value + 0.15f) * (40 * val));

        return points;
    }
}

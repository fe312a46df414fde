using UnityEngine;

public static class MathUtils
{
    public static Vector3 CalculateLinearPositionAtY(Vector3 origin, Vector3 direction, float targetY)
    {
        // Solves origin.y + t * direction.y = targetY. Origin (0,10,0), direction (1,-2,0) and
        // targetY 0 give t = 5 and the point (5,0,0). A direction.y of 0 gives no finite answer.
        float timeToArriveAtTarget = (targetY - origin.y) / direction.y;
        return origin + direction * timeToArriveAtTarget;
    }

    public static Vector3 CalculateCentroid(Vector3[] listOfPositions)
    {
        Vector3 meanSum = Vector3.zero;
        // An empty array gives 0/0, so every component is NaN.
        float numberOfElements = listOfPositions.Length;
        foreach (Vector3 v in listOfPositions)
        {
            meanSum += v;
        }

        meanSum /= numberOfElements;

        return meanSum;
        
    }

    /// <summary>
    /// Unknown views give Vector3.zero.
    /// </summary>
    public static Vector3 View2DToVector3Normal(View2D view)
    {
        Vector3 normal = Vector3.zero;
        if (view == View2D.XY)
        {
            normal = Vector3.back;
        }
        else if (view == View2D.XZ)
        {
            normal = Vector3.up;
        }
        else if (view == View2D.YZ)
        {
            normal = Vector3.left;
        }
        return normal;
    }

    /// <summary>
    /// Uses the same start-radius fallback as GizmosEx.DrawWireCircle. A count of 0 returns an
    /// empty array.
    /// </summary>
    public static Vector3[] CalculateCircleVertices(Vector3 center, float radius, Vector3 normal, int pointsInCircumference)
    {
        var result = new Vector3[pointsInCircumference];
        float anglePerPoint = 360f / pointsInCircumference;
        Vector3 firstRadiusPoint = Vector3.Cross(Vector3.forward, normal).normalized * radius;
        if (firstRadiusPoint.sqrMagnitude == 0)
        {
            firstRadiusPoint = Vector3.Cross(Vector3.up, normal).normalized * radius;
        }
        for (int i = 0; i < pointsInCircumference; i++)
        {
            result[i] = center + Quaternion.AngleAxis(anglePerPoint * i, normal) * firstRadiusPoint;
        }
        return result;
    }

    public static float CalculateXYDistance(Vector3 point1, Vector3 point2)
    {
        // Ignores z.
        return (Mathf.Sqrt((point1.x - point2.x) * (point1.x - point2.x) + (point1.y - point2.y) * (point1.y - point2.y)));
    }

    public static float CalculateXYAngle(Vector3 point1, Vector3 point2)
    {
        // Atan2 takes x first, so the angle runs from +y toward +x. It is in degrees, -180 to 180,
        // for the vector from point2 to point1: (1,0) from the origin gives 90 and (0,1) gives 0.
        float angle = Mathf.Atan2(point1.x - point2.x, point1.y - point2.y) * Mathf.Rad2Deg;

        return angle;
    }

    public static float Sinerp(float start, float end, float value)
    {
        // Eases out: quick change at first, slowing near the end. value is clamped to 0..1.
        return Mathf.Lerp(start, end, Mathf.Sin(Mathf.Clamp01(value) * Mathf.PI * 0.5f));
    }

    public static float Coserp(float start, float end, float value)
    {
        // Eases in: slow at first, quick near the end.
        return Mathf.Lerp(start, end, 1.0f - Mathf.Cos(Mathf.Clamp01(value) * Mathf.PI * 0.5f));
    }

    /// <summary>
    /// Calculates the result of x^(power), with x and power being integer values
    /// </summary>
    /// <param name="x">int x.</param>
    /// <param name="pow">int pow.</param>
    public static int IntPow(int x, uint pow)
    {
        // Exponentiation by squaring, one step per bit of pow. For 3^5, bits 101 multiply in 3 and
        // 81, giving 243. pow 0 gives 1, and results past int range wrap unless compiled as
        // checked.
        int ret = 1;
        while (pow != 0)
        {
            if ((pow & 1) == 1)
            {
                ret *= x;
            }
            x *= x;
            pow >>= 1;
        }
        return ret;
    }
}

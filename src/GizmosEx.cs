using UnityEngine;

public static class GizmosEx
{
    /// <summary>
    /// Forwards to Gizmos.color, so setting it affects later Gizmos and GizmosEx drawing alike.
    /// </summary>
    public static Color color
    {
        get
        {
            return Gizmos.color;
        }
        set
        {
            Gizmos.color = value;
        }
    }
    
    public static void DrawWireCircle(Vector3 center, float radius, Vector3 normal)
    {
        // 50 segments of 7.2 degrees each. The last ends at 360, closing the loop.
        const int pointsInCircumference = 50;
        Vector3 v, p;
        float anglePerPoint = 360f / pointsInCircumference;
        // Crossing with forward gives a radius perpendicular to normal. When normal is parallel to
        // forward the cross is zero, so up is used instead.
        Vector3 firstRadiusPoint = Vector3.Cross(Vector3.forward, normal).normalized * radius;
        if (firstRadiusPoint.sqrMagnitude == 0)
        {
            firstRadiusPoint = Vector3.Cross(Vector3.up, normal).normalized * radius;
        }
        for (int i = 0; i < pointsInCircumference; i++)
        {
            v = center + Quaternion.AngleAxis(anglePerPoint * i, normal) * firstRadiusPoint;
            p = center + Quaternion.AngleAxis(anglePerPoint * (i + 1), normal) * firstRadiusPoint;
            Gizmos.DrawLine(v, p);
        }
    }
    
    public static void DrawWireCylinder(Vector3 center, float radius, float height, Vector3 normal)
    {
        // Normalized so each cap sits exactly height/2 from center.
        normal.Normalize();
        DrawWireCircle(center + normal * height / 2, radius, normal);
        DrawWireCircle(center - normal * height / 2, radius, normal);
        // Eight side lines, one every 45 degrees, each joining matching points on the two caps.
        const int pointsInCircumference = 8;
        Vector3 v, p;
        float anglePerPoint = 360f / pointsInCircumference;
        Vector3 firstRadiusPoint = Vector3.Cross(Vector3.forward, normal).normalized * radius;
        if (firstRadiusPoint.sqrMagnitude == 0)
        {
            firstRadiusPoint = Vector3.Cross(Vector3.up, normal).normalized * radius;
        }
        for (int i = 0; i < pointsInCircumference; i++)
        {
            v = center + normal * height / 2 + Quaternion.AngleAxis(anglePerPoint * i, normal) * firstRadiusPoint;
            p = center - normal * height / 2 + Quaternion.AngleAxis(anglePerPoint * i, normal) * firstRadiusPoint;
            Gizmos.DrawLine(v, p);
        }
    }
}

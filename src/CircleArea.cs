using UnityEngine;

/// <summary>
/// Circular area lying in the plane chosen by view.
/// </summary>
public class CircleArea : Area {
    public View2D view;
    public float radius = 1;

    public override Vector3 GetRandomPosition() {
        var randomCirclePoint = Random.insideUnitCircle * radius;
        return transform.position + randomCirclePoint.ToVector3(view);
    }

    /// <summary>
    /// A point counts as inside only if it lies on the circle's plane, within 1e-06, and is within
    /// radius of the centre in that plane.
    /// </summary>
    public override bool IsPointInsideArea(Vector3 point) {
        var t = transform.position;

        if (view == View2D.XY && !(Mathf.Abs(t.z - point.z) < 1e-06f)) {
            return false;
        } else {
            if (view == View2D.XZ && !(Mathf.Abs(t.y - point.y) < 1e-06f)) {
                return false;
            } else {
                if (view == View2D.YZ && !(Mathf.Abs(t.x - point.x) < 1e-06f)) {
                    return false;
                }
            }
        }

        var p = point.ToVector2(view);
        var c = t.ToVector2(view);

        // Squared distances are compared, so no square root is needed.
        return (p.x-c.x)*(p.x-c.x) + (p.y-c.y)*(p.y-c.y) <= radius * radius;
    }

    void OnDrawGizmosSelected() {
        Gizmos.color = Color.blue;
        GizmosEx.DrawWireCircle(transform.position, radius, MathUtils.View2DToVector3Normal(view));
    }
}

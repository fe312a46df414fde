using UnityEngine;

/// <summary>
/// Axis-aligned rectangle in the view plane. It can optionally be scaled by lossyScale.
/// </summary>
public class RectangleArea : Area {
    public View2D view;
    public float width = 1;
    public float height = 1;
    public bool followScale;

    public override Vector3 GetRandomPosition() {
        var scale = Vector3.one;
        if (followScale) {
            var ls = transform.lossyScale;
            scale.x = ls.x;
            scale.y = ls.y;
            scale.z = ls.z;
        }
        // Only scale.x and scale.y are applied to the 2D offset before it is mapped into the view
        // plane.
        var insideRectangle = new Vector2(Random.Range(-width / 2, width / 2) * scale.x, Random.Range(-height / 2, height / 2) * scale.y);
        return (transform.position + insideRectangle.ToVector3(view));
    }

    public override bool IsPointInsideArea(Vector3 point) {
        var scale = Vector3.one;
        if (followScale) {
            scale = transform.lossyScale;
        }
        var eps = 1e-06f;
        // The epsilon is added on all three axes, so the flat axis becomes a slab of thickness
        // 1e-06. For example, width 2 and height 4 accept ±1 by ±2, plus 5e-07 on each side.
        return new Bounds(transform.position, new Vector2(width * scale.x, height * scale.y).ToVector3(view) + Vector3.one * eps).Contains(point);
    }

    void OnDrawGizmosSelected() {
        Gizmos.color = Color.blue;
        var scale = Vector3.one;
        if (followScale) {
            scale = transform.lossyScale;
        }
        Gizmos.DrawWireCube(transform.position, new Vector2(width * scale.x, height * scale.y).ToVector3(view));
    }
}

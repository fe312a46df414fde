using UnityEngine;

/// <summary>
/// Square area in the view plane, centred on the transform.
/// </summary>
public class SquareArea : Area {
    public View2D view;
    public float size = 1;

    public override Vector3 GetRandomPosition() {
        var insideSquare = RandomEx.insideUnitSquare * size / 2;
        return (transform.position + insideSquare.ToVector3(view));
    }

    public override bool IsPointInsideArea(Vector3 point) {
        var eps = 1e-06f;
        // The epsilon adds a tiny thickness on every axis, so points must lie almost exactly on
        // the plane.
        return new Bounds(transform.position, new Vector2(size, size).ToVector3(view) + Vector3.one * eps).Contains(point);
    }

    void OnDrawGizmosSelected() {
        Gizmos.color = Color.blue;
        Gizmos.DrawWireCube(transform.position, new Vector2(size, size).ToVector3(view));
    }
}

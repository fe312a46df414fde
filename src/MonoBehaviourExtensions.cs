using UnityEngine;

public static class MonobehaviourExtensions
{
    public static Bounds GetBoundsIncludingChildren(this MonoBehaviour mono)
    {
        Bounds bounds;
        bounds = new Bounds();
        // The first renderer with a nonzero size seeds the bounds, so the origin isn't enclosed.
        // With no renderers, an empty Bounds at the origin is returned.
        foreach (Renderer r in mono.GetComponentsInChildren<Renderer>())
            if (bounds.size != Vector3.zero)
                bounds.Encapsulate(r.bounds);  
            else
                bounds = r.bounds;
        return bounds;
    }
}

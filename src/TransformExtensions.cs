using UnityEngine;

/// <summary>
/// Each setter reads the Vector3, changes the named components and assigns it back. Vector3 is a
/// struct, so changing the returned copy alone would not move the transform.
/// </summary>
public static class TransformExtensions
{
    public static void SetPositionX(this Transform transform, float x)
    {
        Vector3 pos = transform.position;
        pos.x = x;
        transform.position = pos;
    }

    public static void SetPositionY(this Transform transform, float y)
    {
        Vector3 pos = transform.position;
        pos.y = y;
        transform.position = pos;
    }

    public static void SetPositionZ(this Transform transform, float z)
    {
        Vector3 pos = transform.position;
        pos.z = z;
        transform.position = pos;
    }

    /// <summary>
    /// z keeps its current value.
    /// </summary>
    public static void SetPositionXY(this Transform transform, Vector2 v)
    {
        Vector3 pos = transform.position;
        pos.x = v.x;
        pos.y = v.y;
        transform.position = pos;
    }

    /// <summary>
    /// v.z is ignored and the current z is kept.
    /// </summary>
    public static void SetPositionXY(this Transform transform, Vector3 v)
    {
        Vector3 pos = transform.position;
        pos.x = v.x;
        pos.y = v.y;
        transform.position = pos;
    }

    /// <summary>
    /// Local variants work relative to the parent rather than in world space.
    /// </summary>
    public static void SetLocalPositionX(this Transform transform, float x)
    {
        Vector3 pos = transform.localPosition;
        pos.x = x;
        transform.localPosition = pos;
    }

    public static void SetLocalPositionY(this Transform transform, float y)
    {
        Vector3 pos = transform.localPosition;
        pos.y = y;
        transform.localPosition = pos;
    }

    public static void SetLocalPositionZ(this Transform transform, float z)
    {
        Vector3 pos = transform.localPosition;
        pos.z = z;
        transform.localPosition = pos;
    }

    public static void SetLocalPositionXY(this Transform transform, Vector2 v)
    {
        Vector3 pos = transform.localPosition;
        pos.x = v.x;
        pos.y = v.y;
        transform.localPosition = pos;
    }

    public static void SetLocalPositionXY(this Transform transform, Vector3 v)
    {
        Vector3 pos = transform.localPosition;
        pos.x = v.x;
        pos.y = v.y;
        transform.localPosition = pos;
    }

    public static void ClearChildren(this Transform transform)
    {
        // Object.Destroy is deferred to the end of the frame, so the children stay in the
        // hierarchy while being enumerated.
        foreach (Transform t in transform)
        {
            Object.Destroy(t.gameObject);
        }
    }
}

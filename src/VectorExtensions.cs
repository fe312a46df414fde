using UnityEngine;

public static class VectorExtensions
{
    /// <summary>
    /// Keeps the two axes named by the view, in that order. Any other view gives Vector2.zero.
    /// </summary>
    public static Vector2 ToVector2(this Vector3 vector3, View2D view)
    {
        Vector2 vector2 = Vector2.zero;
        if (view == View2D.XY)
        {
            vector2 = new Vector2(vector3.x, vector3.y);
        }
        else if (view == View2D.XZ)
        {
            vector2 = new Vector2(vector3.x, vector3.z);
        }
        else if (view == View2D.YZ)
        {
            vector2 = new Vector2(vector3.y, vector3.z);
        }
        return vector2;
    }

    /// <summary>
    /// The axis outside the view is set to 0. Any other view gives Vector3.zero.
    /// </summary>
    public static Vector3 ToVector3(this Vector2 vector2, View2D view)
    {
        Vector3 vector3 = Vector3.zero;
        if (view == View2D.XY)
        {
            vector3 = new Vector3(vector2.x, vector2.y, 0);
        }
        else if (view == View2D.XZ)
        {
            vector3 = new Vector3(vector2.x, 0, vector2.y);
        }
        else if (view == View2D.YZ)
        {
            vector3 = new Vector3(0, vector2.x, vector2.y);
        }
        return vector3;
    }
}

/*
 * Captures this object's local position, rotation and scale as a target pose, which other code
 * reads back through the read-only properties.
 */
using UnityEngine;

public class IdolPiecesUI : MonoBehaviour
{
    [Header ("Place the object at the target location")]
    public tk2dSprite idolPieceSprite;
    [HideInInspector]
    public tk2dSprite missionSpriteIcon;

    private Vector3 targetPosition;
    private Quaternion targetRotation;
    private Vector3 targetScale;
    public Vector3 TargetPosition { get { return targetPosition; } }
    public Quaternion TargetRotation { get { return targetRotation; } }
    public Vector3 TargetScale { get { return targetScale; } }


    /// <summary>
    /// Copies whatever local transform the object has at call time, so it must run before anything
    /// moves the object.
    /// </summary>
    public void Init()
    {
        targetPosition = transform.localPosition;
        targetRotation = transform.localRotation;
        targetScale = transform.localScale;
    }
}

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns touch-began events into world taps. The UI layer is checked first and takes the tap. If no
/// UI is hit, a tap-block collider at the point takes it. Only when neither is hit can the tap
/// collider raise OnTap.
/// </summary>
public class CoopInputManager : MonoSingleton<CoopInputManager>
{
    public event Action<Vector3> OnTap;

	public Camera mainCamera;
	public Camera uiCamera;
    public LayerMask uiLayer;
    public Collider tapCollider;
    public LayerMask tapBlockLayer;
    
    /// <summary>
    /// With a size of one, at most one blocking collider is reported per tap.
    /// </summary>
    Collider2D[] tapBlockColliders = new Collider2D[1];
    Dictionary<Collider2D, CoopInputReceiver> receiversDictionary = new Dictionary<Collider2D, CoopInputReceiver>();

    public bool IsEnabled
    {
        get;
        set;
    }

    protected override void init()
    {
        base.init();
        // Starts disabled, so no taps are handled until a caller sets IsEnabled.
        IsEnabled = false;
    }

    void Update()
    {
        if (!IsEnabled)
            return;
        
        if (Input.touchCount > 0)
        {
            TouchPhase touchPhase;
            Touch touch;
            
            for (int i = 0; i < Input.touches.Length; i++)
            {
                touch = Input.touches[i];
                touchPhase = touch.phase;
                // Only the Began phase counts, so a held or moving finger gives one tap; each new
                // finger gives its own.
                if (touchPhase == TouchPhase.Began)
                {
                    CheckTap(new Vector3(touch.position.x, touch.position.y, 0));
                }
            }
        }
    }

    void CheckTap(Vector3 tapPosition)
    {
        // Check if the UI has been tapped first
        var uiRay = uiCamera.ScreenPointToRay(tapPosition);
        if (Physics.Raycast(uiRay, 1000f,
                (int) uiLayer))
        {
            // Ignore tap if UI has been tapped first
            return;
        }

        // Get tap position
        RaycastHit raycastHit;
        Vector2 tapPositionVector2 = mainCamera.ScreenToWorldPoint(tapPosition).ToVector2(View2D.XY);
        var overlapHits = Physics2D.OverlapPointNonAlloc(tapPositionVector2, tapBlockColliders, tapBlockLayer,
            -500f,
            500f);
        // Any blocker under the point takes the tap, even one with no registered receiver; OnTap
        // is not raised then.
        if (overlapHits > 0)
        {
            for (int i = 0; i < overlapHits && i < tapBlockColliders.Length; i++)
            {
                if (receiversDictionary.ContainsKey(tapBlockColliders[i]))
                {
                    receiversDictionary[tapBlockColliders[i]].TriggerTapEvent();
                }

                // Clears the slot so the buffer keeps no collider between taps.
                tapBlockColliders[i] = null;
            }
        }
        else
        {
            var colliderRay = mainCamera.ScreenPointToRay(tapPosition);
            // Only hits on tapCollider count as taps and add to the click statistic.
            if (tapCollider.Raycast(colliderRay, out raycastHit,
                    1000f) &&
                raycastHit.collider == tapCollider)
            {
                Vector3 tapPositionFromCollider = raycastHit.point;
                MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(
                    StatisticsManager.AllTimeStatisticsType.AccumulatedClicks, 1);
                if (OnTap != null)
                {
                    OnTap(tapPositionFromCollider);
                }
            }
        }
    }
    
    #region API

    public void RegisterInputReceiver(CoopInputReceiver inputReceiver)
    {
        // Keyed by collider, so registering another receiver for the same collider replaces the
        // earlier one.
        if (receiversDictionary.ContainsKey(inputReceiver.SourceCollider) == false)
        {
            receiversDictionary.Add(inputReceiver.SourceCollider, inputReceiver);
        }
        else
        {
            DebugEx.EditorLogWarning("Replacing Duplicate Register for Input Receiver!", inputReceiver);
            receiversDictionary[inputReceiver.SourceCollider] = inputReceiver;
        }
    }
    #endregion
}

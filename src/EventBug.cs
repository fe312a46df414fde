using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Tappable event creature that hovers around one point. NORMAL and ADS are caught on the first tap
/// that base.PickUp accepts. SPECIAL dodges a few taps first.
/// </summary>
public class EventBug : Drop
{
    [SerializeField] private GameObject glowObject = null;
    [SerializeField] private GameObject lightningPointObject = null;

    private Vector3[] direction;
    private Vector3[] destinations;
    private Vector3 currentPath;
    private Vector3 myDirection;
    private Vector3 hoverPos = Vector3.zero;
    private Vector3 topRight = new Vector3(1, 1, 0);
    private Vector3 topLeft = new Vector3(-1, 1, 0);
    private Vector3 bottomRight = new Vector3(1, -1, 0);
    private Vector3 bottomLeft = new Vector3(-1, -1, 0);
    private Tween hoveringTween;
    private int tapCount;
    private bool canBeTapped;
    private bool isHovering;

    public float lifetime = 5f;
    public int timesTappedUntilActivated = 3;

    public Action<EventBug, bool> OnTap;
    public Types myType;

    private const float BOUND_OFFSET_Y = 960f;
    private const float BOUND_Y_RANGE = 450f;
    private const float BOUND_X_RANGE = 350f;

    private const float minDis = 250f;
    private const float waitDuration = 5f;

    private Sequence waitSequence;

    private Vector3 outCorner;

    public Transform GetTransform()
    {
        return thisTransform;
    }

    protected override void Awake()
    {
        // Starts with collider, glow and lightning point off. It cannot be tapped until StartHover
        // runs.
        SetActive(false);
        Initialize();
    }

    public override bool PickUp(Vector3 tapPosition)
    {
        // canBeTapped is true only while hovering, so taps that land during a dodge flight are
        // ignored.
        if (canBeTapped)
        {
            switch(myType)
            {
                case EventBug.Types.NORMAL:
                case EventBug.Types.ADS:
                    if(base.PickUp(tapPosition))
                    {
                        return PickUpImmediate();
                    }
                    break;
                case EventBug.Types.SPECIAL:
                    // tapCount starts at 0. With the default of 3, the first three taps dodge and
                    // the fourth can catch the bug.
                    if(tapCount < timesTappedUntilActivated)
                    {
                        FlyAside();

                        //Restart lifetime
                        RefreshSequence();

                        tapCount++;
                    }
                    else
                    {
                        if(base.PickUp(tapPosition))
                        {
                            return PickUpImmediate();
                        }
                    }
                    break;
            }
        }
        return false;
    }

    public override bool PickUpImmediate()
    {
        // Read before base.PickUpImmediate and the manager are called.
        bool spawnPopup = MonoSingleton<EventBugManager>.Instance.IsPremiumSpawning ? false : true;
        if (base.PickUpImmediate())
        {
            // true marks a catch; FlyAside sends false for a dodge.
            if (OnTap != null) OnTap(this, true);
            switch (myType)
            {
                case EventBug.Types.NORMAL:
                    break;
                case EventBug.Types.ADS:
                    if (spawnPopup) MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.EVENTBUG_REWARDS);
                    break;
                case EventBug.Types.SPECIAL:
                    break;
            }
            // The manager is notified before Kill, because Kill's reset clears OnTap and the tap
            // state.
            MonoSingleton<EventBugManager>.Instance.PickUpBug(this);
            Kill();
            return true;
        }
        return false;
    }

    public void StartHover()
    {
        // Hover points are rebuilt only when the bug has moved since they were last built.
        // Otherwise the old set around hoverPos is reused.
        if(hoverPos != thisTransform.localPosition)
        {
            destinations = GenerateDestinations(thisTransform.localPosition);
            hoverPos = thisTransform.localPosition;
        }
        InternalHover();
    }

    public void StopHover()
    {
        InternalStopHover();
    }

    private void InternalHover()
    {
        // Each 0.8 s InBack leg goes to a random hover point. OnStepComplete chains the next leg,
        // so hovering loops until the tween is killed.
        hoveringTween = thisTransform
            .DOLocalMove(RandomizedTarget(), 0.8f, false)
            .SetEase(Ease.InBack)
            .OnStepComplete(() => InternalHover());

        canBeTapped = true;
        isHovering = true;
    }

    private void InternalStopHover()
    {
        hoveringTween.Kill();
        canBeTapped = false;
        isHovering = false;
    }

    private void FlyAside()
    {
        //Stop if on hover
        if (isHovering)
        {
            StopHover();
        }

        Vector3 newTarget = Vector3.zero;
        float inDuration = 0f;

        // The tap event fires, 0.1 s passes, then the target is picked and the flight starts.
        // newTarget and inDuration are captured by the closures and set in the second callback
        // before OnComplete reads them.
        DOTween.Sequence()
            .AppendCallback(() =>
                {   
                    // Event
                    if (OnTap != null)
                    {
                        OnTap(this, false);
                    }
                }
            )
            .AppendInterval(0.10f)
            .AppendCallback(() =>
            {
                Vector3 currentPos = thisTransform.localPosition;

                // The quadrant test splits at local y = -960. Example: y = -700 gives 260, which
                // counts as top.
                float offset = BOUND_OFFSET_Y;
                int dir = 0;
                float min, max;
                
                //Which quarter of display we are in - Need to offset the y-axis value to fit in the middle
                Vector3 whichQuarter = GetWhichQuarterOnScreen(new Vector3(currentPos.x, currentPos.y +  offset, currentPos.z));

                //Top
                if(whichQuarter == topRight || whichQuarter == topLeft)
                {
                    dir = -1;
                    // From the top half the bug flies at least 250 down, toward -1410. Example: y
                    // = -700 picks y between -950 and -1410.
                    min = currentPos.y + (minDis * dir);
                    max = -450f - offset;
                } 
                //Bottom 
                else 
                {
                    dir = 1;
                    min = currentPos.y + (minDis * dir);
                    // From the bottom half it flies at least 250 up, toward -510. Example: y =
                    // -1200 picks y between -950 and -510.
                    max = BOUND_Y_RANGE - offset;
                }

                float targetY = UnityEngine.Random.Range(min, max);
                float targetX = UnityEngine.Random.Range(-BOUND_X_RANGE, BOUND_X_RANGE);
                
                newTarget = new Vector3(targetX, targetY, currentPos.z);

                // Dodge speed is 1700 units/s, so a distance of 850 takes 0.5 s.
                inDuration = (currentPos - newTarget).magnitude / 1700;

                // Atan2(dx, dy) measures from +Y and the Z rotation is negated, so the sprite's up
                // axis faces the target. A target straight right gives 90° and a rotation of -90°.
                float angle = Mathf.Atan2(newTarget.x - currentPos.x, newTarget.y - currentPos.y) * Mathf.Rad2Deg;
                thisTransform.rotation = Quaternion.AngleAxis(-angle, Vector3.forward);
            })
            .OnComplete(() =>
            {
                thisTransform.DOLocalMove(newTarget, inDuration, false)
                    .SetEase(Ease.OutSine)
                    .OnComplete(() =>
                    {
                        // The position has changed, so StartHover rebuilds the hover points around
                        // the landing spot.
                        StartHover();
                    });
            });
    }

    public void SetOutCorner(Vector3 outCorner)
    {
        this.outCorner = outCorner;
    }

    private void LookAtDirection(Vector3 target, Vector3 currentPos)
    {
        float angle = Mathf.Atan2(target.x - currentPos.x, target.y - currentPos.y) * Mathf.Rad2Deg;
        thisTransform.rotation = Quaternion.AngleAxis(-angle, Vector3.forward);
    }

    private float GetTravelDuration(Vector3 target, Vector3 currentPos)
    {
        // Exit speed is 6000 units/s. A distance of 1200 takes 0.2 s.
        return (target - currentPos).magnitude / 6000f;
    }

    public void DoWaitSequence()
    {
        // After 5 s the bug becomes untappable, turns toward outCorner and flies there, then is
        // killed. Angle and duration are measured from hoverPos, not from the current position.
        waitSequence = DOTween.Sequence()
            .AppendInterval(waitDuration)
            .AppendCallback(() =>
            {
                // This is the class's SetActive, so the GameObject stays active and the exit sound
                // can still play.
                SetActive(false);
                if (gameObject.activeSelf)
                {
                    MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.JADE_MESSENGER_EXIT);
                }
                LookAtDirection(outCorner, hoverPos);
            })
            .Append(GetTransform().DOLocalMove(outCorner, 
                GetTravelDuration(outCorner, hoverPos), false)
                .SetEase(Ease.OutSine))
            .OnComplete(() => 
            {
                Kill();
            });
    }

    public void RefreshSequence()
    {
        // Only one countdown runs at a time. Each dodge restarts the full 5 s wait.
        waitSequence.Kill();
        DoWaitSequence();
    }

    private Vector3 GetWhichQuarterOnScreen(Vector3 pos)
    {
        int x = 0;
        int y = 0;

        float vec = 0.0f;

        // A value of exactly 0 counts as bottom or left.
        x = pos.x > vec ? 1 : -1;
        y = pos.y > vec ? 1 : -1;

        return new Vector3(x, y, 0);
    }

    public override void Kill()
    {
        base.Kill();
        gameObject.SetActive(false);
        // DOKill(false) stops hover and flight tweens without completing them, so the dodge
        // flight's StartHover callback never fires.
        thisTransform.DOKill(false);
        waitSequence.Kill();
        ResetOnReturn();
    }

    public override void Pause()
    {
        thisTransform.DOPause();
        waitSequence.Pause();
    }

    public override void Resume()
    {
        thisTransform.DOPlay();
        waitSequence.Play();
    }

    public void SetActive(bool isActive)
    {
        thisCollider.enabled = isActive;
        glowObject.SetActiveWithCheck(isActive);
        lightningPointObject.SetActiveWithCheck(isActive);
        // Every call stops hovering. StartHover must run again to make the bug tappable.
        if (isHovering)
        {
            StopHover();
        }
    }

    public Vector3 GetLightningPointPos()
    {
        return lightningPointObject.transform.position;
    }

    public void Initialize()
    {
        thisTransform = gameObject.transform;
        destinations = GenerateDestinations(thisTransform.localPosition);
        hoverPos = thisTransform.localPosition;
    }

    private void InitDirections()
    {
        // Repeated entries make those offsets more likely to be chosen.
        direction = new Vector3[]
        {
            new Vector3(0f, 1f, 0f),
            new Vector3(1f, 1f, 0f),
            new Vector3(1f, 0f, 0f),
            new Vector3(1f, -1f, 0f),
            new Vector3(0f, 1f, 0f),
            new Vector3(-1f, -1f, 0f),
            new Vector3(-1f, 0f, 0f),
            new Vector3(-1f, 0f, 0f),
            new Vector3(-1f, 1f, 0f),
        };
    }

    private Vector3 RandomizedTarget()
    {
        // The same point is never picked twice in a row. The loop needs at least two distinct
        // destinations to end; this set has seven.
        Vector3 target = destinations.Choice();
        do
        {
            target = destinations.Choice();
        }
        while(currentPath == target);
        return currentPath = target;
    }

    private Vector3[] GenerateDestinations(Vector3 basePos)
    {
        if (direction == null)
        {
            InitDirections();
        }

        float magnitude = 20f;
        int length = direction.Length;
        Vector3[] generatedDestinations = new Vector3[length];
        for (int i = 0; i < length ; i++)
        {
            // Example: base (100, -800) with (1, 1) gives (120, -780). Diagonal points are about
            // 28.3 away.
            generatedDestinations[i] = (direction[i] * magnitude) + basePos;
        }
        return generatedDestinations;
    }

    private void ResetOnReturn()
    {
        canBeTapped = false;
        tapCount = 0;
        // A zero hoverPos makes the next StartHover rebuild the points unless the bug sits at the
        // origin. Clearing OnTap drops old listeners before reuse.
        myDirection = hoverPos = currentPath = Vector3.zero;
        OnTap = null;
    }

    [Serializable]
    public enum Types
    {
        NORMAL = 0,
        SPECIAL = 1,
        ADS = 2,
    }
}

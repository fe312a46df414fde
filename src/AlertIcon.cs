using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Pulsing badge. It is shown only when its own flag is set and, if it has children, at least one
/// child is active. Parents learn of changes through OnActiveChanged.
/// </summary>
public class AlertIcon : MonoBehaviour
{
    /// <summary>
    /// The first badge to start. Later badges jump to its elapsed time so all badges pulse in
    /// phase.
    /// </summary>
    private static Sequence firstSequence = null;
    
    public List<AlertIcon> childAlertIcons = new List<AlertIcon>();

    private bool isInit = false;
    private bool isActiveSelf = false;
    private bool isHidden = false;
    private Sequence sequence;

    public event Action<bool> OnActiveChanged;

    public bool IsActive
    {
        get
        {
            if (this.childAlertIcons.Count > 0)
            {
                // The non-short-circuit & runs HasActiveChild even when the own flag is off; the
                // result is the same as &&.
                return this.isActiveSelf & this.HasActiveChild();
            }
            else
            {
                return this.isActiveSelf;
            }
        }
    }

    void Start()
    {
        this.Init();

        this.sequence = DOTween.Sequence();
        // A 0.5 s punch followed by a 1 s pause gives a 1.5 s cycle that loops until killed.
        this.sequence.Append(this.transform.DOPunchScale(Vector3.one * 0.5f, 0.5f, 10))
            .AppendInterval(1)
            .SetLoops(-1, LoopType.Restart)
            .SetTarget(this.transform); ;
        
        if (AlertIcon.firstSequence != null)
        {
            this.sequence.Goto(AlertIcon.firstSequence.Elapsed(), true);
        }
        else
        {
            AlertIcon.firstSequence = this.sequence;
        }
    }
    
    void OnDestroy()
    {
        // Releases the reference when its owner is destroyed, so the next badge to start becomes
        // the reference. Other sequences keep running.
        if (AlertIcon.firstSequence != null && AlertIcon.firstSequence == this.sequence)
        {
            AlertIcon.firstSequence = null;
        }

        this.sequence.Kill();
    }

    public void Init()
    {
        if (this.isInit)
        {
            return;
        }

        for (int i = 0; i < this.childAlertIcons.Count; i++)
        {
            this.childAlertIcons[i].OnActiveChanged += this.ChildAlertIconActiveChangedHandler;
        }


        this.isInit = true;

        // The initial own flag is taken from the GameObject's activeSelf at the moment Init first
        // runs.
        this.isActiveSelf = this.gameObject.activeSelf;
        if (this.childAlertIcons.Count > 0)
        {
            if (this.isActiveSelf)
            {
                this.CheckAllChild();
            }
            else
            {
                this.SetActiveInternal(this.isActiveSelf);
            }
        }
        else
        {
            this.SetActiveInternal(this.isActiveSelf);
        }
    }

    public void SetActive(bool active)
    {
        this.Init();

        // An unchanged value returns without raising OnActiveChanged, so parents are not
        // rechecked.
        if (this.isActiveSelf == active)
        {
            return;
        }

        this.isActiveSelf = active;

        if (this.childAlertIcons.Count > 0)
        {
            if (active)
            {
                this.CheckAllChild();
            }
            else
            {
                // Turning off never consults the children.
                this.SetActiveInternal(active);
            }
        }
        else
        {
            this.SetActiveInternal(active);
        }
    }

    void SetActiveInternal(bool active)
    {
        // While hidden, the GameObject stays inactive, but the event still fires so parents stay
        // correct.
        if (!this.isHidden)
        {
            this.gameObject.SetActiveWithCheck(active);
        }

        if (this.OnActiveChanged != null)
        {
            this.OnActiveChanged(active);
        }
    }

    void ChildAlertIconActiveChangedHandler(bool active)
    {
        this.CheckAllChild();
    }

    void CheckAllChild()
    {
        this.Init();

        if (this.childAlertIcons.Count > 0)
        {
            // With the own flag off, child changes are ignored and the badge stays off.
            if (this.isActiveSelf)
            {
                if (this.HasActiveChild())
                {
                    this.SetActiveInternal(true);
                }
                else
                {
                    this.SetActiveInternal(false);
                }
            }
        }
    }

    bool HasActiveChild()
    {
        this.Init();

        if (this.childAlertIcons.Count > 0)
        {
            for (int i = 0; i < this.childAlertIcons.Count; i++)
            {
                if (this.childAlertIcons[i].IsActive)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public void AddChild(AlertIcon child)
    {
        this.Init();

        // A duplicate child is ignored, so its handler is never added twice.
        if (this.childAlertIcons.Contains(child))
        {
            return;
        }

        child.OnActiveChanged += this.ChildAlertIconActiveChangedHandler;
        this.childAlertIcons.Add(child);
        this.CheckAllChild();
    }


    /// <summary>
    /// true drops every child. false removes only destroyed children, which compare equal to null
    /// under Unity.
    /// </summary>
    public void PrestigeReset(bool _directDelete)
    {
        if (_directDelete)
        {
            this.childAlertIcons.Clear();
        }
        else
        {
            var i = 0;
            while (i < this.childAlertIcons.Count)
            {
                if (this.childAlertIcons[i] == null)
                {
                    this.childAlertIcons.RemoveAt(i);
                    continue;
                }

                i++;
            }
        }

        this.CheckAllChild();
    }

    public void Hide()
    {
        this.Init();

        this.isHidden = true;
        this.gameObject.SetActiveWithCheck(false);
    }

    public void Show()
    {
        this.Init();

        this.isHidden = false;
        // Show reactivates only when the own flag and child state allow it.
        if (this.IsActive)
        {
            this.gameObject.SetActiveWithCheck(true);
        }
    }
}

using System;
using UnityEngine;

/// <summary>
/// Base of the effects that EffectsManager plays. A subclass calls base.PlayEffect first, then
/// InvokeTriggerEvent at its key moment and InvokeCompleteEvent when done. The completion handler
/// of a play runs once, before the OnComplete and OnCompleteEffect events.
/// </summary>
public class VisualEffect : MonoBehaviour
{
	public event Action OnComplete;

	public event Action<VisualEffect> OnCompleteEffect;

	private Action onCompleteHandler;

	private Action onTriggerHandler;

	private Transform originalParent;

	public virtual void PlayEffect(Action onCompleteHandler = null, Action onTriggerHandler = null)
	{
		this.onCompleteHandler = onCompleteHandler;
		this.onTriggerHandler = onTriggerHandler;
	}

	public virtual void StopEffect()
	{
	}

	protected void InvokeCompleteEvent()
	{
		Action handler = onCompleteHandler;
		onCompleteHandler = null;
		if (handler != null)
		{
			handler();
		}
		if (OnComplete != null)
		{
			OnComplete();
		}
		if (OnCompleteEffect != null)
		{
			OnCompleteEffect(this);
		}
	}

	protected void InvokeTriggerEvent()
	{
		if (onTriggerHandler != null)
		{
			onTriggerHandler();
		}
	}

	/// <summary>
	/// Only the first parent is remembered, so repeated calls still return to it.
	/// </summary>
	public void ChangeParent(Transform newParent, bool worldPositionStays)
	{
		if (originalParent == null)
		{
			originalParent = transform.parent;
		}
		transform.SetParent(newParent, worldPositionStays);
	}

	public void ResetParent()
	{
		transform.SetParent(originalParent, true);
	}
}

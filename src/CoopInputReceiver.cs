using System;
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class CoopInputReceiver : MonoBehaviour
{
	[SerializeField]
	private Collider2D sourceCollider;

	public Collider2D SourceCollider => sourceCollider;

	public event Action OnTap;

	private void Awake()
	{
		// Only registers in Awake and only when sourceCollider is assigned. Otherwise the manager
		// never holds this receiver.
		Register();
	}

	private void Register()
	{
		if (sourceCollider != null)
		{
			MonoSingleton<CoopInputManager>.Instance.RegisterInputReceiver(this);
		}
	}

	public void TriggerTapEvent()
	{
		// With no subscribers a tap does nothing.
		if (this.OnTap != null)
		{
			this.OnTap();
		}
	}
}

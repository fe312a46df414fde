using UnityEngine;
using UnityEngine.Serialization;

public class ParticleSystemEffect : VisualEffect {
	[FormerlySerializedAs("particleSystem")]
	public ParticleSystem effectsParticleSystem;  // Set in Editor.

	public override void PlayEffect(System.Action onCompleteHandler, System.Action onTriggerHandler) {
		base.PlayEffect(onCompleteHandler, onTriggerHandler);

		gameObject.SetActive(true);
	}

	/// <summary>
	/// Completion is reported immediately on stop, not when the remaining particles die out.
	/// </summary>
	public override void StopEffect() {
		base.StopEffect();

		effectsParticleSystem.Stop();
		InvokeCompleteEvent();
	}
}

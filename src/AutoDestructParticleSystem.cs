using System.Collections;
using UnityEngine;

/// <summary>
/// Auto destructs the object if particle system is no longer alive.
/// Alive includes all particles are done and emitter is not emitting.
/// The particles may have to be done emitting before they can die.
/// </summary>
public class AutoDestructParticleSystem : MonoBehaviour
{
	public bool OnlyDeactivate;

	public ParticleSystem targetParticleSystem;

	/// <summary>
	/// Falls back to the ParticleSystem on this object, which must exist when none is assigned.
	/// </summary>
	protected virtual ParticleSystem TargetParticleSystem
	{
		get
		{
			if (targetParticleSystem == null)
			{
				targetParticleSystem = GetComponent<ParticleSystem>();
			}
			return targetParticleSystem;
		}
	}

	private void OnEnable()
	{
		// Coroutines stop when the object is deactivated, so each re-enable (for example when
		// OnlyDeactivate is used) has to start the check again.
		StartCoroutine("CheckIfAlive");
	}

	private IEnumerator CheckIfAlive ()
	{
		while ( true ) 
		{	
			// Polls every half second, so removal happens up to 0.5 seconds after the particles
			// die.
			yield return new WaitForSeconds(0.5f);
			// The true argument includes child particle systems.
			if(!TargetParticleSystem.IsAlive(true))
			{
				if(OnlyDeactivate)
				{
					gameObject.SetActive(false); 
				}
				else
				{
					Destroy(gameObject);
				}
				break;
			}
		}
	}
}

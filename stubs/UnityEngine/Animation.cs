// Stand-in for Unity's legacy Animation, Animator and ParticleSystem: they keep their play state over game time; nothing moves.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		/// <summary>
		/// A writable field here; in Unity, length is a read-only property taken from the clip's
		/// curves.
		/// </summary>
		public float length;
	}

	[System.Serializable]
	public class AnimationState
	{
		bool on;
		float start;
		public AnimationClip clip;
		public string name;
		public float speed = 1f, weight = 1f;
		public float length => clip != null ? clip.length : 0;
		// A state plays once: it turns itself off when its clip's length has passed.
		public bool enabled { get => on && time <= length; set { if (value && !on) start = Time.time; on = value; } }
		public float time { get => (Time.time - start) * speed; set => start = Time.time - value / (speed == 0 ? 1 : speed); }
		public float normalizedTime { get => length > 0 ? time / length : 0; set => time = value * length; }
	}

	public class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> states = new List<AnimationState>();
		public AnimationState this[string name] => states.Find(s => s.name == name);
		// The clip a scene's Animation holds by default.
		public AnimationClip clip = new AnimationClip { name = "Default", length = 1f };
		public IEnumerator GetEnumerator() { if (states.Count == 0 && clip != null) AddClip(clip, clip.name); return states.GetEnumerator(); }
		public void AddClip(AnimationClip clip, string name) { if (this[name] == null) states.Add(new AnimationState { clip = clip, name = name }); }

		public bool Play(string name)
		{
			var s = this[name];
			if (s == null) return false;
			Stop();
			s.enabled = true;
			return true;
		}

		public void Blend(string name, float targetWeight = 1f, float fadeLength = 0.3f)
		{
			var s = this[name];
			if (s == null) return;
			// The weight is set at once and fadeLength is ignored, whereas Unity fades the state's
			// weight toward targetWeight over fadeLength seconds.
			s.weight = targetWeight;
			s.enabled = true;
		}

		public void Stop() { foreach (var s in states) { s.enabled = false; s.time = 0; } }
	}

	public class Animator : Behaviour
	{
		public string currentState;
		/// <summary>
		/// Only the name is kept; Unity's Animator moves its state machine into that state and
		/// plays it.
		/// </summary>
		public void Play(string stateName) => currentState = stateName;
	}

	public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

	// Emits from Play until Stop (Unity's default: looping); particles emitted last 5 s (Unity's default start lifetime).
	public class ParticleSystem : Component
	{
		const float lifetime = 5f;
		bool emitting;
		float stoppedAt = float.NegativeInfinity;
		public bool isPlaying => IsAlive(false);
		IEnumerable<ParticleSystem> Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		public bool IsAlive(bool withChildren = true)
		{
			foreach (var p in Systems(withChildren))
				if (p.emitting || Time.time - p.stoppedAt < lifetime) return true;
			return false;
		}
		public void Play(bool withChildren = true) { foreach (var p in Systems(withChildren)) p.emitting = true; }
		public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
		{
			foreach (var p in Systems(withChildren))
			{
				if (p.emitting && stopBehavior == ParticleSystemStopBehavior.StopEmitting) p.stoppedAt = Time.time;
				else if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) p.stoppedAt = float.NegativeInfinity;
				p.emitting = false;
			}
		}
	}
}

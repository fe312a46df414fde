// Stand-in for 2D Toolkit's sprite animation: clips step their frames over game time and raise their events; nothing is drawn.
using System;
using UnityEngine;

public class tk2dSpriteAnimation : ScriptableObject
{
	public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

	// With no art, a clip that is asked for by name and missing is added as one blank frame.
	public tk2dSpriteAnimationClip GetClipByName(string name)
	{
		var clip = Array.Find(clips, c => c.name == name);
		if (clip == null)
		{
			clip = new tk2dSpriteAnimationClip { name = name, frames = new[] { new tk2dSpriteAnimationFrame() } };
			Array.Resize(ref clips, clips.Length + 1);
			clips[clips.Length - 1] = clip;
		}
		return clip;
	}
}

[Serializable]
public class tk2dSpriteAnimationClip
{
	public enum WrapMode { Loop, Once, PingPong }

	public string name = "";
	public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
	public float fps = 30f;
	public WrapMode wrapMode;
}

[Serializable]
public class tk2dSpriteAnimationFrame
{
	public tk2dSpriteCollectionData spriteCollection;
	public int spriteId;
	public bool triggerEvent;
}

public class tk2dSpriteAnimator : MonoBehaviour
{
	public tk2dSpriteAnimation Library;
	public int defaultClipId;
	public bool playAutomatically;

	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;
	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int> AnimationEventTriggered;

	public tk2dSpriteAnimationClip CurrentClip { get; private set; }
	public float ClipFps { get; set; }
	bool playing;
	float clipTime;
	int frame;

	tk2dSpriteAnimationClip DefaultClip { get { return Library != null && defaultClipId >= 0 && defaultClipId < Library.clips.Length ? Library.clips[defaultClipId] : null; } }

	void Start()
	{
		if (playAutomatically) Play();
	}

	public tk2dSpriteAnimationClip GetClipByName(string name)
	{
		if (Library == null) Library = ScriptableObject.CreateInstance<tk2dSpriteAnimation>();
		return Library.GetClipByName(name);
	}

	public void Play() { Play(CurrentClip ?? DefaultClip); }
	public void Play(string name) { Play(GetClipByName(name)); }
	public void Play(tk2dSpriteAnimationClip clip) { Play(clip, 0f, 0f); }
	public void PlayFrom(float clipStartTime) { Play(CurrentClip ?? DefaultClip, clipStartTime, 0f); }

	// Starts the clip clipStartTime seconds in, at overrideFps frames a second when that is above 0.
	public void Play(tk2dSpriteAnimationClip clip, float clipStartTime, float overrideFps)
	{
		if (clip == null) return;
		CurrentClip = clip;
		ClipFps = overrideFps > 0 ? overrideFps : clip.fps;
		clipTime = clipStartTime * ClipFps;
		frame = -1;
		playing = true;
		Step();
	}

	public void Stop() { playing = false; }

	public void StopAndResetFrame()
	{
		Stop();
		if (CurrentClip != null && CurrentClip.frames.Length > 0) ShowFrame(0);
	}

	void Update()
	{
		if (!playing) return;
		clipTime += Time.deltaTime * ClipFps;
		Step();
	}

	// Shows each frame reached since the last step, raising its event; a clip played once completes after its last frame.
	void Step()
	{
		var clip = CurrentClip;
		int n = clip.frames.Length, reached = (int)clipTime;
		if (n == 0) return;
		bool done = clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once && clipTime >= n;
		if (done) reached = n - 1;
		while (playing && frame < reached && CurrentClip == clip)
		{
			int k = ++frame, i = k % n;
			if (clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.PingPong && n > 1) { i = k % (2 * n - 2); if (i >= n) i = 2 * n - 2 - i; }
			ShowFrame(i);
			if (clip.frames[i].triggerEvent && AnimationEventTriggered != null) AnimationEventTriggered(this, clip, i);
		}
		if (done && playing && CurrentClip == clip)
		{
			playing = false;
			if (AnimationCompleted != null) AnimationCompleted(this, clip);
		}
	}

	void ShowFrame(int i)
	{
		var f = CurrentClip.frames[i];
		var sprite = GetComponent<tk2dBaseSprite>();
		if (f.spriteCollection != null && sprite != null) sprite.SetSprite(f.spriteCollection, f.spriteId);
	}
}

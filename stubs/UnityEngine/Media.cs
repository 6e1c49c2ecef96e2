// Plain stand-in for Unity's animation, audio, particles, camera, prefs, time and log (not Unity's
// code). Nothing is drawn or heard: each part keeps the state the scripts set and read, such as
// the clip an Animation last played and whether a sound or a particle system is playing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	public class AnimationState
	{
		public float speed = 1f;
	}

	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		/// <summary>The clip last asked for, for the host to show; null once stopped.</summary>
		public string lastClip { get; private set; }
		public bool isPlaying { get { return lastClip != null; } }

		public AnimationState this[string clipName]
		{
			get
			{
				AnimationState state;
				if (!states.TryGetValue(clipName, out state)) states[clipName] = state = new AnimationState();
				return state;
			}
		}

		public void CrossFade(string clipName, float fadeLength = 0.3f) { lastClip = clipName; }
		public void Blend(string clipName, float targetWeight = 1f, float fadeLength = 0.3f) { lastClip = clipName; }
		public void Stop() { lastClip = null; }
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip oneShot) { }
		public static void PlayClipAtPoint(AudioClip oneShot, Vector3 position) { }
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
	}

	/// <summary>Saved ints, kept in memory.</summary>
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
		public static int GetInt(string key, int defaultValue = 0) { int v; return ints.TryGetValue(key, out v) ? v : defaultValue; }
		public static void SetInt(string key, int value) { ints[key] = value; }
		public static void DeleteAll() { ints.Clear(); }
	}

	public static class Time
	{
		internal static double now;
		public static float time { get { return (float)now; } }
		public static float deltaTime { get; internal set; } = 0.02f;
		public static float timeScale = 1f;
		public static int frameCount { get; internal set; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
	}
}

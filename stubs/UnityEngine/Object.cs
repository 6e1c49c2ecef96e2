// Plain stand-in for the Unity engine (not Unity's code): its object model and frame loop, enough
// for the game's scripts to run. Messages (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate,
// OnDisable, SendMessage, Invoke) are found by name by reflection, at any access, as Unity does.
// Engine.Frame() runs one frame of 0.02 s scaled by Time.timeScale; Engine.Reset() clears the scene.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static bool operator ==(Object a, Object b) { return ReferenceEquals(a, b) || (!a && !b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }

		/// <summary>
		/// Unlike Unity, which delays destruction to the end of the frame and sends OnDisable and
		/// OnDestroy, this marks the object dead at once and sends nothing. A destroyed
		/// GameObject's children stay alive here.
		/// </summary>
		public static void Destroy(Object o)
		{
			o.destroyed = true;
			GameObject g = o as GameObject;
			if (g != null)
			{
				GameObject.all.Remove(g);
				foreach (Component c in g.components) c.destroyed = true;
			}
			else ((Component)o).gameObject.components.Remove((Component)o);
		}
	}

	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> all = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		bool active = true;
		public string tag = "Untagged";
		public Transform transform { get; private set; }

		public GameObject(string name)
		{
			this.name = name;
			all.Add(this);
			transform = AddComponent<Transform>();
		}

		public bool activeSelf { get { return active; } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			c.gameObject = this;
			c.name = name;
			components.Add(c);
			if (active) Engine.Wake(c as Behaviour);
			return c;
		}

		public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
		public T[] GetComponents<T>() where T : Component { return components.OfType<T>().ToArray(); }

		/// <summary>
		/// Only this object's behaviours are woken or disabled. Unity also switches the children in
		/// the hierarchy, while here a child of an inactive object keeps running.
		/// </summary>
		public void SetActive(bool value)
		{
			if (active == value) return;
			active = value;
			foreach (Behaviour b in components.OfType<Behaviour>().ToArray())
			{
				if (value) Engine.Wake(b);
				else if (b.enabled) Engine.Send(b, "OnDisable");
			}
		}

		/// <summary>
		/// A message that no component handles is ignored here, whereas Unity's default option logs
		/// an error for a missing receiver.
		/// </summary>
		public void SendMessage(string methodName, object value = null)
		{
			foreach (MonoBehaviour b in GetComponents<MonoBehaviour>())
				Engine.Send(b, methodName, value == null ? new object[0] : new[] { value });
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public Rigidbody rigidbody { get { return gameObject.rigidbody; } }
		public Collider collider { get { return gameObject.collider; } }
		public AudioSource audio { get { return gameObject.audio; } }
		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public void SendMessage(string methodName, object value = null) { gameObject.SendMessage(methodName, value); }
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		internal bool awoken, started;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				if (awoken && gameObject.activeSelf) Engine.Send(this, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, -1f); }

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Engine.invokes.Add(new Engine.Pending { target = this, method = methodName, due = Time.now + time, rate = repeatRate, order = Engine.invokeCount++ });
		}

		public void CancelInvoke() { Engine.invokes.RemoveAll(p => ReferenceEquals(p.target, this)); }
		public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(p => ReferenceEquals(p.target, this) && p.method == methodName); }
	}

	/// <summary>The stand-in's frame loop, run by the host.</summary>
	public static class Engine
	{
		internal class Pending { public MonoBehaviour target; public string method; public double due; public float rate; public long order; }
		internal static readonly List<Pending> invokes = new List<Pending>();
		internal static long invokeCount;
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>Runs one frame: pending Starts, FixedUpdate and the rigidbody step, Update, due Invokes, LateUpdate.</summary>
		public static void Frame()
		{
			// FixedUpdate runs exactly once a frame here, whereas Unity runs it zero or more times
			// per frame to keep its fixed timestep.
			Time.deltaTime = 0.02f * Time.timeScale;
			foreach (MonoBehaviour b in Live(false)) { b.started = true; Send(b, "Start"); }
			foreach (MonoBehaviour b in Live(true)) Send(b, "FixedUpdate");
			foreach (Rigidbody r in GameObject.all.Where(g => g.activeSelf).SelectMany(g => g.GetComponents<Rigidbody>()).ToArray()) r.Step(Time.deltaTime);
			foreach (MonoBehaviour b in Live(true)) Send(b, "Update");
			foreach (Pending p in invokes.Where(p => p.due <= Time.now + 1e-6).OrderBy(p => p.due).ThenBy(p => p.order).ToArray())
			{
				if (!invokes.Contains(p)) continue;
				if (p.rate < 0f) invokes.Remove(p);
				else p.due += p.rate;
				if (p.target) Send(p.target, p.method);
			}
			foreach (MonoBehaviour b in Live(true)) Send(b, "LateUpdate");
			Time.now += Time.deltaTime;
			Time.frameCount++;
		}

		/// <summary>Clears the scene, the pending Invokes, the time and the input; saved prefs stay, as on a device.</summary>
		public static void Reset()
		{
			GameObject.all.Clear();
			invokes.Clear();
			Time.now = 0;
			Time.timeScale = 1f;
			Time.frameCount = 0;
			Input.Reset();
		}

		static MonoBehaviour[] Live(bool started)
		{
			return GameObject.all.Where(g => g.activeSelf).SelectMany(g => g.GetComponents<MonoBehaviour>())
				.Where(b => b.enabled && b.started == started).ToArray();
		}

		internal static void Wake(Behaviour b)
		{
			if (b == null) return;
			if (!b.awoken) { b.awoken = true; Send(b, "Awake"); }
			if (b.enabled && b) Send(b, "OnEnable");
		}

		/// <summary>Calls the named method of any access if the object has one; missing arguments take their defaults.</summary>
		internal static void Send(Component target, string method, params object[] args)
		{
			if (!target) return;
			MethodInfo m;
			(Type, string) key = (target.GetType(), method);
			if (!methods.TryGetValue(key, out m))
			{
				for (Type t = key.Item1; m == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == method);
				methods[key] = m;
			}
			if (m == null) return;
			ParameterInfo[] ps = m.GetParameters();
			try { m.Invoke(target, ps.Select((p, i) => i < args.Length ? args[i] : p.DefaultValue).ToArray()); }
			catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
		}
	}
}

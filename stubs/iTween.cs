// Small replacement for the iTween add-on (own code written from the game's calls, not the add-on's):
// each tween is a MonoBehaviour on the tweened object that eases it linearly over its time (scaled)
// on the engine stand-in's loop, then removes itself. Keys: x/y/z, position, from/to, time,
// islocal, onupdate; easetype is taken as linear.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	protected enum Kind { Rotate, Move, Value }
	Kind kind;
	bool isLocal;
	protected Vector3 from, to;
	float duration, elapsed;
	protected string onUpdate;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	/// <summary>Turns by x/y/z whole turns.</summary>
	public static void RotateBy(GameObject target, Hashtable args) { iTween t = Begin(target, args, Kind.Rotate); t.to = t.from + Amounts(args, Vector3.zero) * 360f; }
	/// <summary>Turns to the x/y/z angles in degrees; a missing axis keeps its angle.</summary>
	public static void RotateTo(GameObject target, Hashtable args) { iTween t = Begin(target, args, Kind.Rotate); t.to = Amounts(args, t.from); }
	public static void MoveTo(GameObject target, Hashtable args) { iTween t = Begin(target, args, Kind.Move); t.to = (Vector3)args["position"]; }
	public static void MoveBy(GameObject target, Hashtable args) { iTween t = Begin(target, args, Kind.Move); t.to = t.from + Amounts(args, Vector3.zero); }

	/// <summary>Sends onupdate to the object with each value from "from" to "to".</summary>
	public static void ValueTo(GameObject target, Hashtable args)
	{
		iTween t = Begin(target, args, Kind.Value);
		t.from = new Vector3(Convert.ToSingle(args["from"]), 0f, 0f);
		t.to = new Vector3(Convert.ToSingle(args["to"]), 0f, 0f);
		t.onUpdate = (string)args["onupdate"];
	}

	/// <summary>Ends every iTween in the scene where it stands.</summary>
	public static void Stop()
	{
		foreach (GameObject g in GameObject.all.ToArray())
			foreach (iTween t in g.GetComponents<iTween>())
				if (t.GetType() == typeof(iTween)) Destroy(t);
	}

	static iTween Begin(GameObject target, Hashtable args, Kind kind)
	{
		return Begin<iTween>(target, kind, args.ContainsKey("islocal") && (bool)args["islocal"], args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f);
	}

	protected static T Begin<T>(GameObject target, Kind kind, bool isLocal, float time) where T : iTween, new()
	{
		T t = target.AddComponent<T>();
		t.kind = kind;
		t.isLocal = isLocal;
		t.duration = time;
		if (kind == Kind.Rotate) t.from = isLocal ? t.transform.localEulerAngles : t.transform.eulerAngles;
		if (kind == Kind.Move) t.from = isLocal ? t.transform.localPosition : t.transform.position;
		return t;
	}

	static Vector3 Amounts(Hashtable args, Vector3 kept)
	{
		return new Vector3(args.ContainsKey("x") ? Convert.ToSingle(args["x"]) : kept.x,
			args.ContainsKey("y") ? Convert.ToSingle(args["y"]) : kept.y,
			args.ContainsKey("z") ? Convert.ToSingle(args["z"]) : kept.z);
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		float k = duration > 0f ? Mathf.Clamp(elapsed / duration, 0f, 1f) : 1f;
		Vector3 v = Vector3.Lerp(from, to, k);
		if (kind == Kind.Value) SendMessage(onUpdate, v.x);
		else if (kind == Kind.Move && isLocal) transform.localPosition = v;
		else if (kind == Kind.Move) transform.position = v;
		else if (isLocal) transform.localEulerAngles = v;
		else transform.eulerAngles = v;
		if (k >= 1f) Destroy(this);
	}
}

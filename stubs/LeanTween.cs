// Small replacement for the LeanTween add-on (own code written from the game's calls, not the
// add-on's): value and rotateY run as the iTween replacement's linear tweens on the object;
// cancel ends the object's LeanTweens. iTween.Stop() leaves them alone.
using UnityEngine;

public class LeanTween : iTween
{
	/// <summary>Sends the method to the object with each value from "from" to "to".</summary>
	public static void value(GameObject target, string method, float from, float to, float time)
	{
		LeanTween t = Begin<LeanTween>(target, Kind.Value, false, time);
		t.from = new Vector3(from, 0f, 0f);
		t.to = new Vector3(to, 0f, 0f);
		t.onUpdate = method;
	}

	/// <summary>Turns the object to the world yaw in degrees.</summary>
	public static void rotateY(GameObject target, float to, float time)
	{
		LeanTween t = Begin<LeanTween>(target, Kind.Rotate, false, time);
		t.to = new Vector3(t.from.x, to, t.from.z);
	}

	public static void cancel(GameObject target)
	{
		foreach (LeanTween t in target.GetComponents<LeanTween>()) Destroy(t);
	}
}

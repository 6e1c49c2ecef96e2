/*
 * Gives each xUnit test a freshly built scene and short helpers that read the player's state and
 * drive messages, input and time. The constructor clears saved prefs before building, and tests
 * run one at a time because Input, Time and PlayerPrefs are static and shared.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts in a new scene as example/ builds it, with no saved prefs.</summary>
public abstract class SceneTest
{
	protected GameScene s;
	protected SceneTest() { PlayerPrefs.DeleteAll(); s = GameScene.Build(); }

	protected PlayerController P { get { return s.player; } }
	protected Transform Body { get { return s.player.transform; } }
	protected GameObject Enemy { get { return s["Enemy"]; } }
	protected EnemyAggressiveScript Foe { get { return s["Enemy"].GetComponent<EnemyAggressiveScript>(); } }
	protected string Clip { get { return s.player.GetComponent<Animation>().lastClip; } }
	protected string Said { get { return s["Announcement"].GetComponent<UILabel>().text; } }
	/// <summary>
	/// Gives "-" while the target panel is hidden, else the target's name and health fraction to
	/// two decimals.
	/// </summary>
	protected string Target { get { return s["TargetPanel"].activeSelf ? s["TargetName"].GetComponent<UILabel>().text + " " + s["TargetHealth"].GetComponent<UISlider>().sliderValue.ToString("F2") : "-"; } }
	protected static T Get<T>(object o, string field) { return GameScene.Get<T>(o, field); }
	protected T Of<T>(string field) { return GameScene.Get<T>(s.player, field); }
	protected float Meter(string field) { return GameScene.Get<float>(s.sim, field); }
	protected bool On(string field) { return Of<Collider>(field).enabled; }

	/// <summary>A button's or an animation event's message to the player.</summary>
	protected void Send(string method, object arg = null) { s.player.SendMessage(method, arg); }
	/// <summary>A contact between the player and another object, as the physics would report it.</summary>
	protected void Contact(string other, string message = "OnTriggerEnter") { s.player.SendMessage(message, s[other].collider); }
	/// <summary>
	/// GetKeyDown sees the key only in the frame when it was set here.
	/// </summary>
	protected void Hold(KeyCode key, float seconds) { Input.SetKey(key, true); s.Wait(seconds); Input.SetKey(key, false); }

	protected void Swipe(float dx, float dy)
	{
		// One frame with a Began touch, then one with a Moved touch offset by dx and dy; clearing
		// the touches afterwards sends no Ended phase.
		Input.SetTouches(new Touch { phase = TouchPhase.Began, position = new Vector2(100f, 100f) });
		Engine.Frame();
		Input.SetTouches(new Touch { phase = TouchPhase.Moved, position = new Vector2(100f + dx, 100f + dy) });
		Engine.Frame();
		Input.SetTouches();
	}
}

// The host's part that Unity would do from its scene files: builds the game's one scene in code,
// every script joined and every serialized reference filled as the scene would hold them, and runs
// frames on the engine stand-in. The tests build this same scene.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Holds the built objects by name and the two scripts that the host reads directly, and steps
/// frames for the commands.
/// </summary>
public class GameScene
{
	/// <summary>
	/// Maps name to object; a later Make with the same name replaces the entry, while built keeps
	/// both objects.
	/// </summary>
	public readonly Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();
	/// <summary>
	/// Every made object in creation order; Build fills and activates the objects from this list.
	/// </summary>
	readonly List<GameObject> built = new List<GameObject>();
	public GameObject this[string name] { get { return objects[name]; } }
	public SimManager sim;
	public PlayerController player;

	/// <summary>Loads the scene and runs its first frame (the Starts).</summary>
	public static GameScene Build(int seed = 1)
	{
		Engine.Reset();
		// Seeded before any object exists, so every script's Random calls follow from the seed.
		UnityEngine.Random.seed = seed;
		GameScene s = new GameScene();
		s.Populate();
		// Iterates over a copy because Fill makes a child object for each empty ParticleSystem
		// field, and Make appends that child to built during the loop.
		foreach (GameObject g in s.built.ToArray())
			foreach (MonoBehaviour script in g.GetComponents<MonoBehaviour>()) s.Fill(script);
		// Make leaves every object inactive, so no script wakes before Set and Fill have given it
		// its fields. Only now are the objects switched on, except the eat button and the target
		// panel, which the game shows itself. Objects that Fill made are in built, so they switch
		// on too.
		foreach (GameObject g in s.built)
			if (g.name != "EatButton" && g.name != "TargetPanel") g.SetActive(true);
		// This first frame runs the Starts, such as SimManager filling its meters and sizing the
		// player.
		Engine.Frame();
		return s;
	}

	void Populate()
	{
		GameObject manager = Make("SimManager", null, Vector3.zero);
		sim = manager.AddComponent<SimManager>();

		// The player and its parts.
		GameObject body = Make("Player", null, new Vector3(0f, 0.5f, 0f), "Player");
		Rigidbody rb = body.AddComponent<Rigidbody>();
		rb.drag = 1f;
		// Physics may only yaw the body, never tip it over.
		rb.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
		body.AddComponent<SphereCollider>().radius = 1f;
		body.AddComponent<AudioSource>();
		Animation anim = body.AddComponent<Animation>();
		player = body.AddComponent<PlayerController>();
		GameObject mouth = Make("Mouth", body, new Vector3(0f, 0.5f, 1.5f));
		GameObject pivot = Make("TrickPivot", body, Vector3.zero);
		GameObject cannon = Make("Cannon", body, new Vector3(0f, 0.5f, 4f));
		cannon.AddComponent<AudioSource>();
		GameObject cam = Make("Camera", null, new Vector3(0f, 3.5f, -6f));
		MobileSimpleRpgCamera rpgCamera = cam.AddComponent<MobileSimpleRpgCamera>();
		rpgCamera.target = body.transform;
		cam.AddComponent<SmoothFollow>().enabled = false;
		// One joystick fills all three joystick fields.
		UIJoystick joystick = Make("Joystick", null, Vector3.zero).AddComponent<UIJoystick>();
		GameObject eatButton = Make("EatButton", null, Vector3.zero);
		// Name-value pairs for Set. The bite, swipe, roar and cannon triggers start disabled, and
		// the eat zone starts enabled.
		Set(player, "rayPosition", Make("RayPosition", body, new Vector3(0f, 0.5f, 0f)).transform,
			"upperBodyTransform", Make("UpperBody", pivot, Vector3.zero).transform, "animationBody", anim,
			"speedJoystick", joystick, "turnJoystick", joystick, "fullJoystick", joystick,
			"camTarget", Make("CamTarget", body, Vector3.up).transform,
			"mouthCollider", Trigger<CapsuleCollider>(mouth, 1f, false),
			"swipeCollider", Trigger<SphereCollider>(Make("Tail", body, new Vector3(0f, 0.5f, -2f)), 1.5f, false),
			"roarCollider", Trigger<SphereCollider>(Make("RoarZone", body, Vector3.zero), 8f, false),
			"attack3Collider", Trigger<CapsuleCollider>(cannon, 3f, false), "cannonScript", cannon.AddComponent<WaterCannonScript>(),
			"mouthTreatPosition", Make("MouthTreat", mouth, new Vector3(0f, 0f, 0.3f)).transform,
			"myHudText", Make("HUD", body, new Vector3(0f, 2f, 0f)).AddComponent<HUDText>(),
			"myCamController", rpgCamera, "playerCamera", cam.AddComponent<Camera>(), "camTransform", cam.transform,
			"biteStackSprite", SkillSprite("BiteStack"), "eatButton", eatButton, "eatSlider", Widget<UISlider>("EatSlider"),
			"eatCollider", Trigger<SphereCollider>(Make("EatZone", body, Vector3.zero), 3f, true),
			"waterCannonAudio", cannon.audio, "trickPivotObject", pivot, "runClipSpeed", 1.5f,
			"attackClipNames", new[] { "bite" }, "runAtackClipNames", new[] { "run bite" },
			"attack2ClipName", "swipe", "attack3ClipName", "cannon");

		// The manager's interface and links.
		GameObject panel = Make("TargetPanel", null, Vector3.zero);
		// Three waypoints, handed out through SimManager.GetTrack.
		Transform[] track = { Make("Waypoint1", null, new Vector3(20f, 0.5f, 20f)).transform,
			Make("Waypoint2", null, new Vector3(40f, 0.5f, 20f)).transform, Make("Waypoint3", null, new Vector3(40f, 0.5f, 40f)).transform };
		Set(sim, "player", player, "spawnPoint", Make("SpawnPoint", null, new Vector3(0f, 0.5f, 0f)).transform,
			"announcementLabel", Widget<UILabel>("Announcement"), "targetPanel", panel,
			"targetNameLabel", Make("TargetName", panel, Vector3.zero).AddComponent<UILabel>(),
			"targetHealthSlider", Make("TargetHealth", panel, Vector3.zero).AddComponent<UISlider>(),
			"attackButton", SkillButton("SwipeButton"), "attack2Button", SkillButton("BiteButton"), "track", track);

		// The creatures.
		GameObject enemy = Creature("Enemy", new Vector3(6f, 0.5f, 10f), "Enemy");
		Set(enemy.AddComponent<EnemyAggressiveScript>(), "enemyName", "Raptor", "canInstaKill", true);
		GameObject snack = Creature("Snack", new Vector3(-8f, 0.5f, 12f), "Snack");
		snack.AddComponent<EnemyIdleBehavior>().initPosition = snack.transform.position;
		EnemyEvasiveBehavior evasive = snack.AddComponent<EnemyEvasiveBehavior>();
		Set(evasive, "playerTransform", body.transform);
		// Only the snack is listed, so MakeAllEnemiesReact reaches no other creature.
		Set(sim, "evasiveEnemies", new[] { evasive });
		GameObject fish = Creature("Fish", new Vector3(20f, 0.5f, 0f), "Fish");
		fish.rigidbody.drag = 1f;
		Set(fish.AddComponent<FishScript>(), "initPosition", fish.transform.position, "normalSpeed", 10f);
		GameObject mate = Creature("Mate", new Vector3(10f, 0.5f, -10f), "Untagged");
		mate.AddComponent<AudioSource>();
		mate.AddComponent<SmoothLookAt>();
		MateAggressiveScript companion = mate.AddComponent<MateAggressiveScript>();
		// Starts disabled. SimManager enables each family member when a target is set and disables
		// them after a kill.
		companion.enabled = false;
		Set(companion, "maxHealth", 20);
		// The mate's child trigger, tagged Mate, with radius 3.
		Trigger<SphereCollider>(Make("MateZone", mate, Vector3.zero, "Mate"), 3f, true);

		// The places.
		GameObject island = Make("Island", null, new Vector3(-30f, 0.5f, 40f));
		GameObject gate = Make("Gate", null, new Vector3(-30f, 0.5f, 0f));
		Set(gate.AddComponent<GateOpener>(), "doorLeft", Make("DoorLeft", gate, new Vector3(-2f, 0f, 0f)),
			"doorRight", Make("DoorRight", gate, new Vector3(2f, 0f, 0f)), "islandObject", island,
			"leftOpenPosition", new Vector3(-5f, 0f, 0f), "leftClosedPosition", new Vector3(-2f, 0f, 0f),
			"rightOpenPosition", new Vector3(5f, 0f, 0f), "rightClosedPosition", new Vector3(2f, 0f, 0f));
		GameObject prison = Make("Prison", null, new Vector3(-30f, 0.5f, -30f), "Prison");
		// The prison's GateOpener gets bars rather than doors.
		Set(prison.AddComponent<GateOpener>(), "prison", Make("PrisonBars", prison, Vector3.zero), "islandObject", island);
		foreach (GameObject g in new[] { gate, prison })
		{
			g.AddComponent<AudioSource>();
			Trigger<SphereCollider>(g, 3f, true);
		}
		Make("Grass", null, new Vector3(5f, 0.2f, -5f), "Grass").AddComponent<GrassMover>();
		Place("Egg", new Vector3(-5f, 0.2f, -5f), "Egg", 0.5f);
		Place("Fossil", new Vector3(15f, 0.5f, -15f), "Fossil", 0.5f);
		Place("Den", new Vector3(-15f, 0.5f, -15f), "Den", 4f);
		Place("Cave", new Vector3(30f, 0.5f, -30f), "CaveZone", 10f);
		Place("DeathZone", new Vector3(0f, -20f, 60f), "DeathCollider", 5f);
		// A sphere of radius 10000 centred 10000 below the origin, so its top reaches y = 0.
		Place("Ground", new Vector3(0f, -10000f, 0f), "Ground", 10000f);
		Place("JumpZone", new Vector3(50f, 0.5f, 50f), "JumpCollider", 2f);
		Place("AutoPooler", new Vector3(60f, 0.5f, 60f), "AutoPooler", 2f);
		Place("SpawnArea", new Vector3(0f, 0.5f, 0f), "SpawnEnabler", 60f);
	}

	/// <summary>
	/// The parent is set before the local position, so localPosition is relative to that parent.
	/// The object starts inactive until Build switches it on.
	/// </summary>
	GameObject Make(string name, GameObject parent, Vector3 localPosition, string tag = "Untagged")
	{
		GameObject g = new GameObject(name);
		g.SetActive(false);
		g.tag = tag;
		if (parent != null) g.transform.parent = parent.transform;
		g.transform.localPosition = localPosition;
		objects[name] = g;
		built.Add(g);
		return g;
	}

	T Widget<T>(string name) where T : Component, new() { return Make(name, null, Vector3.zero).AddComponent<T>(); }

	/// <summary>A cooldown fill, empty while the skill is ready.</summary>
	UISprite SkillSprite(string name)
	{
		UISprite sprite = Widget<UISprite>(name);
		sprite.fillAmount = 0f;
		return sprite;
	}

	SkillButton SkillButton(string name) { return SkillSprite(name).gameObject.AddComponent<SkillButton>(); }

	static T Trigger<T>(GameObject g, float radius, bool enabled) where T : Collider, new()
	{
		T c = g.AddComponent<T>();
		c.radius = radius;
		// A disabled trigger stays off until a script enables it.
		c.enabled = enabled;
		return c;
	}

	void Place(string name, Vector3 position, string tag, float radius)
	{
		Trigger<SphereCollider>(Make(name, null, position, tag), radius, true);
	}

	/// <summary>A creature's body: rigidbody, collider and animation, its scripts' clips filled after they are added.</summary>
	GameObject Creature(string name, Vector3 position, string tag)
	{
		GameObject g = Make(name, null, position, tag);
		g.AddComponent<Rigidbody>();
		g.AddComponent<SphereCollider>().radius = 1f;
		g.AddComponent<Animation>();
		return g;
	}

	/// <summary>Fills what a scene holds but the game never names: clip names from the field names
	/// ("walkClipName" is "walk"), sounds, particle systems (children named after the fields) and the animation.</summary>
	void Fill(MonoBehaviour script)
	{
		// A boxed value type is never null, so only empty reference fields are filled, and
		// anything that Set already gave is kept.
		foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			if (f.GetValue(script) != null) continue;
			// Strips a trailing ClipName, ClipNames, AnimationName or AnimationNames, so
			// deathAnimationName gives the stem death.
			string stem = Regex.Replace(f.Name, "(Clip|Animation)Names?$", "");
			// Splits camel case and digits into lowercase words: turnLeftClipName gives turn left,
			// and attack2ClipName gives attack 2.
			string words = Regex.Replace(stem, "([a-z])([A-Z0-9])", "$1 $2").ToLowerInvariant();
			// A field with that suffix takes the words, and a string array gets them as its one
			// entry. Other empty fields get a sound named after the field, a new child object
			// named after the field that carries a ParticleSystem, or the script's own Animation.
			if (stem != f.Name && f.FieldType == typeof(string)) f.SetValue(script, words);
			else if (stem != f.Name && f.FieldType == typeof(string[])) f.SetValue(script, new[] { words });
			else if (f.FieldType == typeof(AudioClip)) f.SetValue(script, new AudioClip { name = f.Name });
			else if (f.FieldType == typeof(AudioClip[])) f.SetValue(script, new[] { new AudioClip { name = f.Name } });
			else if (f.FieldType == typeof(ParticleSystem)) f.SetValue(script, Make(f.Name, script.gameObject, Vector3.zero).AddComponent<ParticleSystem>());
			else if (f.FieldType == typeof(Animation)) f.SetValue(script, script.GetComponent<Animation>());
		}
	}

	/// <summary>Sets fields of any access by name, in name-value pairs.</summary>
	public static void Set(object target, params object[] pairs)
	{
		// Pairs are read two at a time. An odd count fails at the missing value, a non-string name
		// fails its cast, and an unknown name ends in SetValue being called on null.
		for (int i = 0; i < pairs.Length; i += 2) Field(target.GetType(), (string)pairs[i]).SetValue(target, pairs[i + 1]);
	}

	/// <summary>Reads a field of any access by name.</summary>
	public static T Get<T>(object target, string field) { return (T)Field(target.GetType(), field).GetValue(target); }

	static FieldInfo Field(Type type, string name)
	{
		FieldInfo f = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		// GetField on a type does not return private fields declared on its base types, so the
		// search climbs the hierarchy. It returns null once it passes the root type without a
		// match.
		return f != null || type.BaseType == null ? f : Field(type.BaseType, name);
	}

	/// <summary>Runs the frames of the given seconds.</summary>
	public void Wait(float seconds)
	{
		// Assumes 0.02 seconds per frame and rounds to a whole count: 1 second runs 50 frames,
		// while 0.005 seconds or any negative value runs none.
		for (int i = (int)Math.Round(seconds / 0.02f); i > 0; i--) Engine.Frame();
	}

	/// <summary>A key down for one frame.</summary>
	public void Press(KeyCode key)
	{
		Input.SetKey(key, true);
		Engine.Frame();
		Input.SetKey(key, false);
	}
}

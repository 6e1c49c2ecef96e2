// The example: the host's part that Unity would do. Builds the scene, reads commands from standard
// input, one a line, runs them on the engine stand-in's loop and prints a status line after each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;

// Every later string.Format and ToString uses the invariant culture, so status lines print
// decimals with a point on any machine.
CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
GameScene scene = GameScene.Build();
// Position of the previous touch command, kept across commands so that a later touch can report
// how far it moved.
Vector2 lastTouch = Vector2.zero;
string line;
while ((line = Console.ReadLine()) != null)
{
	// A double-quoted run counts as one word and keeps its quotes, and anything else splits at
	// whitespace, so say "hi there" 3 gives three words. Argument strips the quotes later.
	string[] words = Regex.Matches(line, "\"[^\"]*\"|\\S+").Select(m => m.Value).ToArray();
	if (words.Length == 0) continue;
	if (words[0] == "quit") break;
	try
	{
		string said = Run(words);
		if (said != null) Console.WriteLine(said);
	}
	catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
	{
		Console.WriteLine("bad command: " + line);
	}
	catch (KeyNotFoundException e)
	{
		Console.WriteLine(e.Message);
	}
	catch (Exception e)
	{
		Console.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
	}
	// Printed after every command, whether it failed or not; blank lines and quit print nothing.
	Console.WriteLine(Status());
}

string Run(string[] words)
{
	switch (words[0])
	{
		case "wait":
			scene.Wait(Number(words[1]));
			return null;
		case "press":
			scene.Press(Key(words[1]));
			return null;
		case "hold":
			// The key stays down through every frame of the wait and is released only after the
			// last one.
			Input.SetKey(Key(words[1]), true);
			scene.Wait(Number(words[2]));
			Input.SetKey(Key(words[1]), false);
			return null;
		case "touch":
			Vector2 at = new Vector2(Number(words[2]), Number(words[3]));
			TouchPhase phase = Enum.Parse<TouchPhase>(words[1], true);
			// A Began touch starts with zero delta, and other phases measure from the previous
			// touch: began at 100 200 and then moved to 130 200 gives a delta of (30, 0).
			Vector2 delta = phase == TouchPhase.Began ? Vector2.zero : new Vector2(at.x - lastTouch.x, at.y - lastTouch.y);
			Input.SetTouches(new Touch { position = at, deltaPosition = delta, phase = phase });
			// The touch exists for exactly this one frame and is cleared before the next command.
			Engine.Frame();
			Input.SetTouches();
			lastTouch = at;
			return null;
		case "call":
			return Call(words);
		case "show":
			return Show(Object(words[1]));
		default:
			return "unknown command: " + words[0];
	}
}

// A method of any access on one of the object's scripts, as a button's message or another script's call would send it.
string Call(string[] words)
{
	GameObject target = Object(words[1]);
	object[] args = words.Skip(3).ToArray();
	foreach (MonoBehaviour script in target.GetComponents<MonoBehaviour>())
	{
		// Scripts are tried in component order. Within a script, the first method wins whose name
		// matches, whose required parameters are no more than the arguments, and whose parameters
		// are at least as many as the arguments; later overloads are never tried.
		MethodInfo method = script.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
			.FirstOrDefault(m => m.Name == words[2] && m.GetParameters().Count(p => !p.IsOptional) <= args.Length && m.GetParameters().Length >= args.Length);
		if (method == null) continue;
		// Parameters past the given arguments take their declared defaults.
		object[] values = method.GetParameters().Select((p, i) => i < args.Length ? Argument((string)args[i], p.ParameterType) : p.DefaultValue).ToArray();
		object result;
		try { result = method.Invoke(script, values); }
		catch (TargetInvocationException e) { throw e.InnerException; }
		return method.ReturnType == typeof(void) ? null : words[2] + " -> " + (result is Array items ? string.Join(" ", items.Cast<object>()) : result);
	}
	return "no method " + words[2] + " on " + words[1];
}

// A number, true or false, a quoted text, or an object's name (the object or its component of the parameter's type).
object Argument(string word, Type type)
{
	if (word.StartsWith("\"")) return word.Trim('"');
	if (type == typeof(bool)) return bool.Parse(word);
	// Ints are parsed as a float first, and Convert rounds to the nearest integer with halves
	// going to even, so 2.5 becomes 2.
	if (type == typeof(int) || type == typeof(float)) return Convert.ChangeType(Number(word), type);
	GameObject g = Object(word);
	return type == typeof(GameObject) ? g : g.GetComponent(type);
}

string Show(GameObject g)
{
	Animation anim = g.GetComponent<Animation>();
	return string.Format("{0} pos={1} rot={2} active={3} scripts=[{4}] clip={5}", g.name, g.transform.position, g.transform.eulerAngles,
		g.activeSelf, string.Join(" ", g.GetComponents<MonoBehaviour>().Select(b => b.GetType().Name + (b.enabled ? ":on" : ":off"))),
		anim == null || anim.lastClip == null ? "-" : anim.lastClip);
}

string Status()
{
	SimManager sim = scene.sim;
	Transform body = scene.player.transform;
	GameObject panel = scene["TargetPanel"];
	return string.Format("t={0:F2} pos={1} yaw={2:F1} clip={10} health={3:F0} energy={4:F0} water={5:F0} level={6} exp={7} announce=\"{8}\" target={9}",
		Time.time, body.position, body.eulerAngles.y, GameScene.Get<float>(sim, "curHealth"), GameScene.Get<float>(sim, "curEnergy"),
		GameScene.Get<float>(sim, "curWater"), GameScene.Get<int>(sim, "curLevel"), GameScene.Get<int>(sim, "curExperience"),
		scene["Announcement"].GetComponent<UILabel>().text,
		panel.activeSelf ? scene["TargetName"].GetComponent<UILabel>().text + " " + scene["TargetHealth"].GetComponent<UISlider>().sliderValue.ToString("F2") : "-",
		body.GetComponent<Animation>().lastClip ?? "-");
}

GameObject Object(string name)
{
	GameObject g;
	if (!scene.objects.TryGetValue(name, out g)) throw new KeyNotFoundException("no object named " + name);
	return g;
}

float Number(string word) { return float.Parse(word, CultureInfo.InvariantCulture); }
KeyCode Key(string word) { return Enum.Parse<KeyCode>(word, true); }

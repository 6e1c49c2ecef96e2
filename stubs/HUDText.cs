// Small replacement for the HUDText add-on (own code, not the add-on's): Add shows an entry over
// the player for its stay time; the host reads what shows now.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HUDText : MonoBehaviour
{
	readonly List<KeyValuePair<string, float>> entries = new List<KeyValuePair<string, float>>();

	public void Add(object obj, Color color, float stayDuration, bool highlight)
	{
		entries.Add(new KeyValuePair<string, float>(obj.ToString(), Time.time + stayDuration));
	}

	public string[] Shown() { return entries.Where(e => e.Value > Time.time).Select(e => e.Key).ToArray(); }
}

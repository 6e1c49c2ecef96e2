// Small replacements for the parts of the NGUI add-on that the game calls (own code, not NGUI's):
// the widgets keep the values the scripts set (fill, slider value, text, joystick position) for the
// host to show or set; UICamera.GetTouch tells which widget a touch holds (null for none).
using System.Collections.Generic;
using UnityEngine;

public class UISprite : MonoBehaviour
{
	public float fillAmount = 1f;
}

public class UISlider : MonoBehaviour
{
	public float sliderValue;
}

public class UILabel : MonoBehaviour
{
	public string text = "";
}

public class UIJoystick : MonoBehaviour
{
	public Vector2 position;
}

public static class NGUITools
{
	public static void SetActive(GameObject go, bool state) { go.SetActive(state); }
}

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public GameObject pressed;
	}

	static readonly Dictionary<int, MouseOrTouch> touches = new Dictionary<int, MouseOrTouch>();

	public static MouseOrTouch GetTouch(int id)
	{
		MouseOrTouch touch;
		if (!touches.TryGetValue(id, out touch)) touches[id] = touch = new MouseOrTouch();
		return touch;
	}
}

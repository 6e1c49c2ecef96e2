// Plain stand-in for the SmoothFollow camera script of Unity's standard assets: the death camera.
// The game only switches it on and off; with no renderer there is nothing for it to follow.
using UnityEngine;

public class SmoothFollow : MonoBehaviour
{
}

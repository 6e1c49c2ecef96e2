// Small replacement for the SmoothLookAt script of Unity's standard assets (own code): turns its
// object to face the target each LateUpdate.
using UnityEngine;

public class SmoothLookAt : MonoBehaviour
{
	public Transform target;

	void LateUpdate()
	{
		if (target) transform.rotation = Quaternion.LookRotation(target.position - transform.position);
	}
}

// Small replacement for the MobileSimpleRpgCamera add-on (own code written from the game's calls):
// ExternallyEditRotation turns the target (the player) by y degrees about the world up axis, and
// the camera with it, and pitches the target by x degrees while swimming; on land it stays level.
using UnityEngine;

public class MobileSimpleRpgCamera : MonoBehaviour
{
	public Transform target;
	bool isSwimming;
	public bool isLockedOn { get; private set; }

	public void ExternallyEditRotation(float x, float y)
	{
		Quaternion turn = Quaternion.AngleAxis(y, Vector3.up);
		target.rotation = turn * target.rotation;
		transform.rotation = turn * transform.rotation;
		if (isSwimming) target.rotation = target.rotation * Quaternion.AngleAxis(x, Vector3.right);
		else target.eulerAngles = new Vector3(0f, target.eulerAngles.y, 0f);
	}

	public void SetSwimming(bool swimming) { isSwimming = swimming; }
	public void SetIsLockedOn(bool lockedOn) { isLockedOn = lockedOn; }
}

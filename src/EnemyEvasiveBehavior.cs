using UnityEngine;

/// <summary>
/// Makes a small creature flee from the player for a while when SimManager tells every creature to
/// react (the player's roar).
/// </summary>
public class EnemyEvasiveBehavior : MonoBehaviour {

	[SerializeField] private Transform playerTransform;
	[SerializeField] private float fleeSpeed = 6.0f;
	private float fleeUntil = 0.0f;
	
	public void Flee(float seconds){
		if(enabled){
			fleeUntil = Time.time + seconds;
		}
	}
	
	void Update(){
		if(Time.time < fleeUntil){
			// Face away from the player, level, and run forward.
			Vector3 away = transform.position - playerTransform.position;
			away.y = 0.0f;
			transform.rotation = Quaternion.LookRotation(away);
			transform.Translate(0, 0, fleeSpeed * Time.deltaTime);
		}
	}
}

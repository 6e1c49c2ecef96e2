using UnityEngine;

/// <summary>
/// Prey fish that steer toward a shared waypoint track from SimManager and are pushed by rigidbody
/// forces.
/// </summary>
public class FishScript : MonoBehaviour {

	private enum Speed{
		still,
		slow,
		normal,
		fast	
	};
	
	private enum Tilt{
		up,
		down,
		even
	};
	
	//INIT VARIABLES
	private Transform myTransform;
	private Rigidbody myRigidbody;
	public Vector3 initPosition; // Init Position before this level was initialized
	[SerializeField] private Animation myAnimation;

	//TRACK
	private Transform[] fullTrack;
	private Transform myTrack_Waypoint;
	private int curWaypointIndex;
	private int totalRaceWaypoints;
	
	//MOVEMENT
	private float moveSpeed = 0.04f;
    private Tilt tiltState = Tilt.even;
	private Speed swimSpeed = Speed.normal; // (0-3) where still is 0 negative and fast is 3 positive.
	[SerializeField] private float normalSpeed = 1.0f; 
	
	private float minTiltTime = 2.0f;
	private float maxTiltTime = 7.0f;
	private float minTurnTime = 10.0f;
	private float maxTurnTime = 15.0f;
	
	private float dragFactor = 0.8f;

	//INIT
	void Start(){
		
		myTransform = transform;
		myRigidbody = rigidbody;
		// The track is fetched only once and then reused after pooling.
		if(fullTrack == null)
			GetTrack();
	}
	
	void OnEnable(){
		// This is skipped on the first enable, before Start. On reuse the fish restarts at the
		// first waypoint facing the default direction.
		if(myTransform != null){
			swimSpeed = Speed.normal;
			myTransform.eulerAngles = Vector3.zero;
			curWaypointIndex = 0;
			myTrack_Waypoint = fullTrack[curWaypointIndex];
		}
	}
	
	void OnDisable(){
		swimSpeed = Speed.still;
		CancelInvoke();
	}
	
	public void CancelAllInvokes(){
		swimSpeed = Speed.still;
		CancelInvoke();
	}
	
	public void Eaten(){
		CancelInvoke("TiltFish");
		Invoke("DestroySelf", 0.5f);
	}
	
	void DestroySelf(){
		LeanTween.cancel(gameObject); // Just to make sure we cancel the horizontal handler
		SimManager.instance.ReturnSnackFish(gameObject);
	}
	
	void TiltFish(){
		if(Random.Range(0,2) == 0){
			LeanTween.rotateY(gameObject, myTransform.eulerAngles.y + 5, 1.0f);
		}
		else{
			LeanTween.rotateY(gameObject, myTransform.eulerAngles.y - 5, 1.0f);
		}
		
		Invoke("TiltFish", Random.Range(minTiltTime, maxTiltTime));
	}
	
	void FlipFishTilt(){
	}

	//INSTANPLOTLTY UPDATES OUR VALUE OF MOVEMENT SPEED, NOT JST THE PITCH
	void ResetMoveSpeed(){
		if(!myRigidbody.isKinematic) {
			myRigidbody.AddRelativeForce(new Vector3(0, 0, moveSpeed));
		}
	}
	
	void StopMoving(){
		moveSpeed = 0.0f;
		if(!myRigidbody.isKinematic) {
			myRigidbody.AddRelativeForce(new Vector3(0, 0, moveSpeed));
		}
	}
	
	void SetMoveSpeed(){
		moveSpeed = normalSpeed;
		if(!myRigidbody.isKinematic) {
			myRigidbody.AddRelativeForce(new Vector3(0, 0, moveSpeed));
		}
	}

	public void ResetState()
	{
		myTransform.position = initPosition;
	}
	

	void FixedUpdate(){
		if(myTrack_Waypoint != null) {
			// See if we are close to our next waypoint, then update it
			// Calculate our distance to the next waypoint.
			float dist = Vector3.Distance(myTransform.position, myTrack_Waypoint.position);
			
			// If we are far from our waypoint, keep heading towards it, otherwise move on to the next waypoint
			if(dist > 6.0f){
				Quaternion rot = Quaternion.LookRotation(myTrack_Waypoint.position - myTransform.position);
				myTransform.rotation = rot;
				
				//Apply a forward force towards our current waypoint
				myRigidbody.AddForce(transform.forward * normalSpeed);
			}
			else{
				// The index stops at the last waypoint, so after the end the fish keeps targeting
				// the final point.
				if(curWaypointIndex < totalRaceWaypoints - 1){
					curWaypointIndex++;
				}
				myTrack_Waypoint = fullTrack[curWaypointIndex];
			}
		}
	}
	
	void GetTrack(){
		curWaypointIndex = 0;
		fullTrack = SimManager.instance.GetTrack();
		myTrack_Waypoint = fullTrack[curWaypointIndex];
		totalRaceWaypoints = fullTrack.Length;
	}
	
	public void SetNewWaypoint(Transform newWaypoint){
		myTrack_Waypoint = newWaypoint;
	}
	
	void Jump(){
		// VelocityChange adds 5 units per second upward regardless of mass.
		myRigidbody.AddForce(0.0f, 5.0f, 0.0f, ForceMode.VelocityChange);
	}
	
	void PoolMe(){
		SimManager.instance.ReturnSnackFish(gameObject);
	}
	
	void OnTriggerEnter(Collider colObject){
		// Jump triggers launch the fish, and AutoPooler triggers hand it straight back to the
		// pool.
		if(colObject.tag == "JumpCollider"){
			Jump();
		}
		else if(colObject.tag == "AutoPooler"){
			PoolMe();	
		}
	}
}

using UnityEngine;

/// <summary>
/// Idle wanderer that alternates between idle, walk and run. It drifts forward along its own Z axis
/// and turns away from anything within 2 units ahead.
/// </summary>
public class EnemyIdleBehavior : MonoBehaviour {
	
	private enum Speed {
		still,
		slow,
		normal,
		fast
	};
	
	private enum Tilt {
		up,
		down,
		even
	};
	
	//INIT VARIABLES
	private Transform myTransform;
	private Rigidbody myRigidbody;
	public Vector3 initPosition; // Init Position before this level was initialized
	public Animation myAnimation;
	[SerializeField] private string[] idleAnimationNames;
	[SerializeField] private string walkAnimationName;
	[SerializeField] private string runAnimationName;
	[SerializeField] private string eatAnimationName;

	//MOVEMENT
	private float moveSpeed = 0.04f;
	private Tilt tiltState  = Tilt.even;
	private Speed swimSpeed = Speed.normal; // (0-3) where still is 0 negative and fast is 3 positive.
	[SerializeField] private float normalSpeed = 1.0f; 
	
	private float minTiltTime = 2.0f;
	private float maxTiltTime = 7.0f;
	private float minTurnTime = 10.0f;
	private float maxTurnTime = 15.0f;
	
	bool canTilt = true;
	
	//INIT
	void Start(){
		
		myTransform = transform;
		myRigidbody = rigidbody;
		
		// Tilt and turn timers reschedule themselves, so one Invoke each is enough to start the
		// loops.
		Invoke("TiltFishCaller", Random.Range(minTiltTime, maxTiltTime));
		Invoke("TurnAround", Random.Range(minTurnTime, maxTurnTime));
		ChangeSpeed();
		
		// This runs every 0.5 s on top of the per-frame move in Update, so each call adds one
		// extra frame-sized step of forward motion.
		InvokeRepeating("ResetMoveSpeed", 0.5f, 0.5f);
	}
	
	void OnEnable(){
		// On the first enable Start has not run yet, so this is skipped and Start does the
		// scheduling. Later re-enables, such as reuse from the pool, restart the timers here.
		if(myTransform != null){
			myTransform.eulerAngles = Vector3.zero;
		
			Invoke("TiltFishCaller", Random.Range(minTiltTime, maxTiltTime));
			Invoke("TurnAround", Random.Range(minTurnTime, maxTurnTime));
			ChangeSpeed();
		}
	}
	
	void OnDisable(){
		swimSpeed = Speed.still;
		LeanTween.cancel(gameObject); // Just to make sure we cancel the horizontal handler
		// Stops every self-rescheduling loop, so a disabled creature leaves no pending calls
		// behind.
		CancelInvoke();
	}
	
	public void CancelAllInvokes(){
		swimSpeed = Speed.still;
		CancelInvoke();
	}
	
	public void Eaten(){
		swimSpeed = Speed.still;
		LeanTween.cancel(gameObject); // Just to make sure we cancel the horizontal handler
		// The named loops are cancelled so nothing can turn or restart the creature during the 0.5
		// s before it goes back to the pool.
		CancelInvoke("TiltFishCaller");
		CancelInvoke("ChangeSpeed");
		CancelInvoke("TurnAround");
		Invoke("DestroySelf", 0.5f);
	}
	
	void DestroySelf(){
		LeanTween.cancel(gameObject); // Just to make sure we cancel the horizontal handler
		SimManager.instance.ReturnDinosaur(gameObject);
	}
	
	public void TurnAround(){
		// iTween RotateBy takes fractions of a full turn, so 0.5 is a 180 degree about-face.
		if(swimSpeed != Speed.still){
			iTween.RotateBy(gameObject, iTween.Hash("y", 0.5f ,"islocal", true, "time", 1.0f, "easetype", "linear"));
		}
		// This reschedules even while still, so the turn loop never ends while the object is
		// enabled.
		Invoke("TurnAround", Random.Range(minTurnTime, maxTurnTime));
	}
	
	void ChangeSpeed(){
		// The upper bound is exclusive, giving values 0..9. That makes 0-2 normal (30%), 3-8 slow
		// (60%) and 9 still (10%).
		int probSpeed = Random.Range(0, 10);
		if(probSpeed < 3){
			swimSpeed = Speed.normal;
		}
		else if(probSpeed >= 3 && probSpeed <= 8)
			swimSpeed = Speed.slow;
		else
			swimSpeed = Speed.still;
		
		if(swimSpeed == Speed.still){
			StopMoving();
			myAnimation.CrossFade((idleAnimationNames[Random.Range(0,idleAnimationNames.Length)]));
		}
		else if(swimSpeed == Speed.slow){
			myAnimation.CrossFade(walkAnimationName);
			// Eases from the current speed to half of normalSpeed over 1 s through SetMoveSpeed,
			// so speed changes never jump.
			LeanTween.value(gameObject, "SetMoveSpeed", moveSpeed, normalSpeed / 2.0f, 1.0f);
		}
		else if(swimSpeed == Speed.normal){
			myAnimation.CrossFade(runAnimationName);
			LeanTween.value(gameObject, "SetMoveSpeed", moveSpeed, normalSpeed, 1.0f);
		}
		
		//Change the adjust the next speed switch - because we want more movements when were travelling fast.
		if(swimSpeed == Speed.fast){
			Invoke("ChangeSpeed", Random.Range(minTiltTime / 3.0f, maxTiltTime / 3.0f));
		}
		else
			Invoke("ChangeSpeed", Random.Range(minTiltTime, maxTiltTime));
	}
	
	void TiltFish(bool forceTilt = false, float tiltDirection = 0.0f){
		//Every 2-7 seconds, try to tilt the fish.
		if(swimSpeed != Speed.still && canTilt){
	
			int turn = 0;
			
			if(!forceTilt){
				turn = Random.Range(0,2);
			}
			else{
				// This is the dot of the forward direction and the hit surface normal. A
				// non-negative value turns +0.1 of a turn (36 degrees), a negative one turns the
				// other way.
				if(tiltDirection >= 0){  // Head on Crash
					
					turn = 0;
					
				}
				else{ // Sideways
	
					turn = 1;
					
				}
			}
			
			if(turn == 0){
				iTween.RotateBy(gameObject, iTween.Hash("y", 0.1f, "islocal", false, "time", 0.3f, "easetype", "linear"));
				
			}
			else{
				iTween.RotateBy(gameObject, iTween.Hash("y", -0.1f, "islocal", false, "time", 0.3f, "easetype", "linear"));
			}
			
			// Locks further tilts for 0.3 s, the same length as the rotation, so forced tilts from
			// the raycast cannot stack up every frame.
			canTilt = false;
			Invoke("CanTiltAgain", 0.3f);
		}
	
		// A forced tilt may arrive while a timed one is pending, so the old timer is dropped
		// before rescheduling to keep only one.
		CancelInvoke("TiltFishCaller"); // Just in case we force tilt
		Invoke("TiltFishCaller", Random.Range(minTiltTime, maxTiltTime));
	}
	
	void TiltFishCaller(){
		TiltFish();
	}
	
	void CanTiltAgain(){
		canTilt = true;
	}
	
	void FlipFishTilt(){
		iTween.RotateBy(gameObject, iTween.Hash("y", 0.5f ,"islocal", true, "time", 1.0f, "easetype", "linear"));
	}
	
	//INSTANPLOTLTY UPDATES OUR VALUE OF MOVEMENT SPEED, NOT JST THE PITCH
	void ResetMoveSpeed(){
		if(!myRigidbody.isKinematic) {
			myTransform.Translate(0, 0, moveSpeed * Time.deltaTime);
		}
	}
	
	void StopMoving(){
		moveSpeed = 0.0f;
		swimSpeed = Speed.still;
		if(!myRigidbody.isKinematic) {
		}
	}
	
	void SetMoveSpeed(float newVal){
		moveSpeed = newVal;
		if(!myRigidbody.isKinematic) {
		}
	}
	
	
	void Update () {
		
		Ray ray = new Ray(myTransform.position, myTransform.forward);
		RaycastHit rayHit;
		
		float distanceToCheck = 2.0f;
		
		//Check ahead for objects
		if(Physics.Raycast(ray, out rayHit, distanceToCheck)){
			//We fill hit something - just need to make sure its not water under us. (Although - we can ignore this class layer
			if (rayHit.transform.tag != "Water" && canTilt) {
				TiltFish(true, Vector3.Dot(ray.direction, rayHit.normal));
			}
		}
		
		myTransform.Translate(0, 0, moveSpeed * Time.deltaTime);
	}

	public void ResetState()
	{
		myTransform.position = initPosition;
	}
}

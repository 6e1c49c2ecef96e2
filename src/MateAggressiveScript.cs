using UnityEngine;

/// <summary>
/// Companion that chases SimManager's current target and bites it. Reactions are re-evaluated every
/// 0.4 s, and movement is applied in FixedUpdate.
/// </summary>
public class MateAggressiveScript : MonoBehaviour {

	//ENEMY'S OWN VARIABLES
	private Transform targetTransform;  //The target we wish to chase
	[SerializeField] private Animation myAnimation;
	
	
	private Transform myTransform;	
	private Rigidbody myRigidbody;
	
	//MOVEMENT
	public enum Directions{
		forward,
		backward,
		left,
		right,
		still
	};
	
	public enum Distance{
		tooclose,
		close,
		medium,
		far
	};
	
	public enum FightState{
		punching,
		blocking,
		moving,
		still,
		beaten
	};
	
	Distance playerDistance = Distance.far;
	Directions enemyMovementState = Directions.still;
	public FightState curFightState = FightState.still;
	
	private bool canDoAction;
	
	bool firstApproach = true;
	//BASE VALUES
	[SerializeField] private float attackDistance = 3.0f;  // This is how far our enemy needs to be to attack the player
	[SerializeField] private int attackDamage = 5;  // This is how much damage we do to the target
	[SerializeField] private int initAttack = 5;  // This is how much damage we do to the target

	[SerializeField] private float movementSpeed = 10.0f; // This is how fast we should be moving towards our target
	[SerializeField] private float initMovementSpeed = 10.0f; // This is how fast we should be moving towards our target
	
	public bool dead = false;
	[SerializeField] private int maxHealth;
	private int curHealth;
	public bool lockedOn = false; // Locked on by the player

	//INIT
	void Start () {
		myTransform = transform;
		myRigidbody = rigidbody;
		curHealth = maxHealth;
		// Captures the unscaled health so level scaling always starts from the base value.
		initHealth = maxHealth;
	}
	
	void OnEnable(){
		myTransform = transform;
		curHealth = maxHealth;
		dead = false;
		firstApproach = true;
		canDoAction = true;
		curFightState = FightState.moving;
		
		targetTransform = SimManager.instance.curTarget;
		// The look-at script takes the same target so the companion faces what it chases.
		GetComponent<SmoothLookAt>().target = targetTransform;
    GetComponent<SmoothLookAt>().enabled = true;
		
		InvokeRepeating("UpdateReactions", 0.4f, 0.4f);
	}
	
	void OnDisable(){
		// Tells SimManager the target is lost whenever this companion is disabled.
		SimManager.instance.LoseTarget(false, gameObject);
		CancelInvoke("UpdateReactions");
	}

	[SerializeField] AudioClip deathSound;
	[SerializeField] AudioClip attackSound;
	
	// Attack strings
	[SerializeField] private string idleAnimationName;
	[SerializeField] private string walkForwardAnimationName;
	[SerializeField] private string walkBackwardAnimationName;
	[SerializeField] private string hitAnimationName;
	[SerializeField] private string[] attackAnimationNames;
	[SerializeField] private string deathAnimationName;
	
	//RETURNS THE CURRENT ATTACK POWER
	public int GetAttackPower(){
		return attackDamage;
	}
	
	private int initHealth = 0;
	
	public void UpdateStatsForLevel(int playerLevel){
		
		// The base is captured once, so repeated level-ups do not compound.
		if (initHealth == 0) {
			initHealth = maxHealth;
		}
		
		// Health grows 10% per level and attack about 16.7% per level. For example, at level 11 a
		// base of 20 health gives 40, and at level 7 an attack of 5 gives 10.
		maxHealth = Mathf.CeilToInt(initHealth * (1.0f + ((playerLevel - 1) / 10.0f)));
		attackDamage = Mathf.CeilToInt(initAttack * (1.0f + ((playerLevel - 1) / 6.0f)));
		movementSpeed = initMovementSpeed + ((playerLevel - 1) / 100.0f);
		dead = false;// Reset his health
		
		if(tag == "Puppy"){ // Only for the puppies, scale them up
			myLevel = playerLevel;
			// Level 1 gives half scale, and level 26 gives full scale (0.5 + 25/50 = 1.0).
			float scaleVal = 0.5f + ((myLevel - 1) / 50.0f);
			myTransform = transform;
			myTransform.localScale = new Vector3(scaleVal, scaleVal, scaleVal);
		}
	}
	
	int myLevel = 1;
	
	void Update () {
		
		// When no clip is playing the companion falls back to idle and may act again. This unlocks
		// actions even if no timer has done so.
		if(!myAnimation.isPlaying && !dead){
			canDoAction = true;
			myAnimation.CrossFade(idleAnimationName, 1.0f);	
		}
	}
	
	//We can do all the logic based on the current state of the enemy
	void FixedUpdate(){
		
		if(!dead){
			//MAKE SURE WE ARE NOT DEAD	
			Vector3 moveSpeeds = Vector3.zero;
			
			switch(enemyMovementState){
			case Directions.forward:
				moveSpeeds = new Vector3(0, myRigidbody.velocity.y, movementSpeed);	
				WalkForward(moveSpeeds);
				break;
				
			case Directions.backward:
				moveSpeeds = new Vector3(0, myRigidbody.velocity.y, -movementSpeed);	
				WalkBackward(moveSpeeds);
				break;
			case Directions.still:
				if(!myRigidbody.isKinematic) {
					myRigidbody.velocity = Vector3.zero;
				}
				
				break;
			}
		
		}
	}
	
	public void UpdateReactions(){
		
		if(!dead && !lockedOn){
			float distanceToPlayer = Vector3.Distance(targetTransform.position, myTransform.position);
			
			// With the default attackDistance of 3: beyond 13 is far, beyond 6 is medium, beyond 3
			// is close, and 3 or less is too close.
			if(distanceToPlayer > (attackDistance + 10.0f)){
				playerDistance = Distance.far;	
			}
			else if(distanceToPlayer > (attackDistance + 3.0f)){
				playerDistance = Distance.medium;	
			}
			else if(distanceToPlayer > attackDistance){
				playerDistance = Distance.close;	
			}
			else{
				playerDistance = Distance.tooclose;	
			}
			
			ReactToPlayer();
			
		}
	}
	
	void ReactToPlayer(){
		
		if(playerDistance == Distance.far){//If the player is far from us, move near the player at will
			curFightState = FightState.moving;
			enemyMovementState = Directions.forward;
			
		}
		else if(playerDistance == Distance.medium){
			
			// Until the first bite the companion always advances. After that it mostly waits and
			// only sometimes closes in.
			if(!firstApproach){
				
				PlayIdle();	
				
				curFightState = FightState.still;
				
				enemyMovementState = Directions.still;
				
				float probMove = Random.Range(0.0f, 1.0f);
				
				// There is an 80% chance to step forward, then actions are locked for 1 s.
				if(probMove <= 0.8 && canDoAction){
					enemyMovementState = Directions.forward;
					curFightState = FightState.moving;
					
					PauseAction();
					Invoke("AllowAction", 1.0f);
				}
				
			}
			else{
				enemyMovementState = Directions.forward;
				curFightState = FightState.moving;
			}
		}
		else if(playerDistance == Distance.close){
			
			if(!firstApproach){
				
				enemyMovementState = Directions.still;
				
				float probAct = Random.Range(0.0f, 1.0f);
				if(probAct <= 0.8f){ // 80% chance to attack
					
					if(canDoAction){
						Attack();
						curFightState = FightState.punching;
					}
				}
				else{
					
					if(canDoAction){
						enemyMovementState = Directions.forward;
						curFightState = FightState.moving;
						
						PauseAction();
						Invoke("AllowAction", 1.0f);
					}
					
				}
			}
			else{// Attack regardless
				// The first time it gets close it always attacks, and this ends the first-approach
				// phase.
				Attack();
				curFightState = FightState.punching;
				firstApproach = false;
			}
		}
		else if(playerDistance == Distance.tooclose){
			//We need to walk back else we will body block the player, the player can potentially attack then. Thats not completley fair.
			
			curFightState = FightState.moving;
			// It backs off so it does not stand inside the target.
			enemyMovementState = Directions.backward;
		}
	}
	
	void Attack(){
		myAnimation.Stop();
		audio.PlayOneShot(attackSound);
		myAnimation.CrossFade(attackAnimationNames[Random.Range(0, attackAnimationNames.Length)], 0.2f);
		
		//How fast do we need to check the hit - should be exactly when the player punches.
		Invoke("AttackHitCheck", 0.5f);
		
		//How fast before we can attack again
		Invoke("AllowAction", 1.0f);
		
		//Pause enemy actions
		PauseAction();
		
		enemyMovementState = Directions.still;
	}
	
	void AttackHitCheck(){
		if(targetTransform != null) {
			
			//Reduce the health and play the hit animation
			EnemyAggressiveScript enemyScript = targetTransform.GetComponent<EnemyAggressiveScript>();
			// Bitten reports whether damage was taken. The target panel is refreshed only for a
			// living target that was hurt.
			bool tookDamage = enemyScript.Bitten(attackDamage, false, false, false);
				
			if(tookDamage){
				if(!enemyScript.dead){
					SimManager.instance.UpdateTargetEnemy(targetTransform.gameObject, enemyScript.enemyName, enemyScript.GetCurHealthPercentage());
				}
			}
				
		}
	}
	
	//COORDINATE OUR ACTIONS
	
	void AllowAction(){ // Called by invoke
		canDoAction = true;	
	}
	
	void PauseAction(){
		canDoAction = false;	
	}
	
	//Animations callers
	void WalkForward(Vector3 moveSpeeds){
		myAnimation.CrossFade(walkForwardAnimationName, 0.2f);
		myTransform.Translate(0, 0, movementSpeed * Time.deltaTime);
	}
	
	void WalkBackward(Vector3 moveSpeeds){
		myAnimation.CrossFade(walkBackwardAnimationName, 0.2f);
		myTransform.Translate(0, 0, -movementSpeed * Time.deltaTime);
	}
	
	void PlayIdle(){
		if(curFightState != FightState.still && !dead)
			myAnimation.CrossFade(idleAnimationName, 0.2f);
	}
	
	//Risk of exploit if they call this function
	public int GetCurHealth(){
		return curHealth;
	}
	
	public void SetCurHealth(int newHealth){
		curHealth = newHealth;	
	}
	
	public float GetCurHealthPercentage(){
		return (float)curHealth / maxHealth;	
	}
}

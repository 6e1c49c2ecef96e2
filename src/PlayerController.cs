/*
 * Drives a player-controlled creature: it reads keyboard, joystick and touch input, moves a
 * Rigidbody, picks animation clips and sounds, and handles attacks, eating, tricks, water and
 * death. Update turns input into forceAmount, rotateAmountX and rotateAmountY and picks the
 * animation. FixedUpdate reads those same fields to steer the camera controller and push or set
 * the Rigidbody velocity. LateUpdate turns touches that no NGUI widget holds into strafing or
 * swipe tricks. Actions are gated by shared flags such as canAct, canMove, canAttack and isAlive;
 * each action clears its flags and a delayed Invoke, called by method name, sets them again.
 * Game-wide effects such as energy, experience, damage and announcements go through
 * SimManager.instance.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour 
{
	/// <summary>
	/// Cached in Awake so per-frame code avoids the component lookups.
	/// </summary>
	private Transform myTransform;
	private Rigidbody myRigidbody;
	#pragma warning disable 414
	/// <summary>
	/// Forward push for FixedUpdate. Update sets it to 20 each frame, and the lock-on branch of
	/// FixedUpdate sets it to 0.
	/// </summary>
	private float forceAmount;
	/// <summary>
	/// Turn input in the range -3 to 3. It is yaw for the camera controller, sideways strafe when
	/// locked on, and the sideways part of the heading with a free camera.
	/// </summary>
	private float rotateAmountY;
	#pragma warning disable 414
	/// <summary>
	/// Input in the range -2 to 2. It is the first rotation argument to the camera controller and
	/// the forward strafe amount when locked on.
	/// </summary>
	private float rotateAmountX;
	
	[SerializeField]
	private Transform rayPosition;
	
	[SerializeField]
	private Transform upperBodyTransform;
	
	[SerializeField]
	private Animation animationBody;
	
	public UIJoystick speedJoystick;
	public UIJoystick turnJoystick;
	/// <summary>
	/// Read only when isDualJoysticks is false.
	/// </summary>
	public UIJoystick fullJoystick;
	public Transform camTarget;
	
	[SerializeField]
	private CapsuleCollider mouthCollider;
	[SerializeField]
	private SphereCollider swipeCollider;
	[SerializeField]
	private SphereCollider roarCollider;
	[SerializeField]
	private CapsuleCollider attack3Collider;
	[SerializeField]
	private WaterCannonScript cannonScript;
	
	[SerializeField]
	private Transform mouthTreatPosition;
	
	//player stat stuff
	public int attackDamage = 0;
	/// <summary>
	/// Set by SetSize. It scales cannon damage and the walking speed multiplier, and bite stacking
	/// starts once it reaches 5.
	/// </summary>
	private int curLevel = 1;
	
	//animations
	[SerializeField]
	private string[] idleClipNames;
	[SerializeField]
	private string walkClipName;
	[SerializeField]
	private string walkBackwardsClipName;
	[SerializeField]
	private string runClipName;
	[SerializeField]
	private float runClipSpeed;
	[SerializeField]
	private string runBackwardsClipName;
	[SerializeField]
	private string roarClipName;
	[SerializeField]
	private string roarFastClipName;
	[SerializeField]
	private string[] attackClipNames;
	[SerializeField]
	private string[] runAtackClipNames;
	[SerializeField]
	private string attack2ClipName;
	[SerializeField]
	private string attack3ClipName;
	[SerializeField]
	private string hitClipName;
	[SerializeField]
	private string swallowClipName;
	[SerializeField]
	private string eatFromFloorClipName;
	[SerializeField]
	private string drinkClipName;
	[SerializeField]
	private string deathClipName;
	[SerializeField]
	private string sleepClipName;
	[SerializeField]
	private string jumpClipName;
	[SerializeField]
	private string jumpingLoopClipName;
	[SerializeField]
	private string pounceClipName;
	[SerializeField] 
	private string swimClipName;
	
	//sounds
	[SerializeField]
	private AudioClip roarSoundClip;
	[SerializeField]
	private AudioClip roarFamilySoundClip;
	[SerializeField]
	private AudioClip walkSoundClip;
	[SerializeField]
	private AudioClip runSoundClip;
	[SerializeField]
	private AudioClip deathSoundClip;
	[SerializeField]
	private AudioClip attackSoundClip;
	[SerializeField]
	private AudioClip[] attack2SoundClips;
	[SerializeField]
	private AudioClip jumpSoundClip;
	[SerializeField]
	private AudioClip chewSoundClip;
	[SerializeField]
	private AudioClip eatEggClip;
	[SerializeField]
	private AudioClip drinkSoundClip;
	[SerializeField]
	private AudioClip splashSoundClip;
	
	//particles
	[SerializeField]
	private ParticleSystem levelUpParticleEffect;
	[SerializeField]
	private ParticleSystem mouthHitParticleEffect;
	[SerializeField]
	private ParticleSystem tailHitParticleEffect;
	[SerializeField]
	private ParticleSystem rippleParticleEffect;
	[SerializeField]
	private ParticleSystem attack2ParticleEffect;
	[SerializeField]
	private ParticleSystem attack3ParticleEffect;
	[SerializeField]
	private ParticleSystem enterWaterEffects;
	
	private bool isWalking;
	private bool isRunning;
	/// <summary>
	/// Speed scale: 1 + (level-1)/100 when walking, and five times that while running.
	/// </summary>
	private float forceMultiplier = 1f;
	private bool isDualJoysticks;
	private bool canAct = true;
	private bool isAlive = true;
	private bool isGrounded = true;
	/// <summary>
	/// Fraction of sideways local velocity kept each physics step with a locked camera.
	/// </summary>
	private float dragFactor = .1f;
	/// <summary>
	/// Distance in screen pixels that a touch must travel from its start before it counts as a
	/// swipe.
	/// </summary>
	private float comfortZone = 20f;
	/// <summary>
	/// Cleared while the ground ray hits and after each trick. It is set again by AllowTrick,
	/// EnterWater and LeaveWater.
	/// </summary>
	private bool canDoTrick = true;
	private bool cameraIsLocked = true;
	private bool canRoar = true;
	private bool canAttack = true;
	private bool canMove = true;
	private bool canAttack2 = true;
	private bool canJump = true;
	
	[SerializeField]
	private HUDText myHudText;
	[SerializeField]
	private MobileSimpleRpgCamera myCamController;
	[SerializeField]
	private Camera playerCamera;
	[SerializeField]
	private Transform camTransform;
	
	[SerializeField]
	private ParticleSystem runWaterParticles;
	
	[SerializeField]
	private UISprite biteStackSprite;
	/// <summary>
	/// Number of bite stacks that fills the meter and allows an instant-kill tail swipe.
	/// </summary>
	private int totalStackForInstakill = 10;
	[SerializeField]
	private ParticleSystem instaKillParticle;
	
	//eating stuff
	[SerializeField]
	private GameObject eatButton;
	[SerializeField]
	private UISlider eatSlider;
	[SerializeField]
	private SphereCollider eatCollider;
	/// <summary>
	/// State for one swipe gesture: where and when the touch began, and whether it can still fire a
	/// trick.
	/// </summary>
	private bool couldBeSwipe;
	private Vector2 startPos;
	private float startTime;
	/// <summary>
	/// Counts accepted tricks since the last water entry or exit and multiplies the experience for
	/// each one.
	/// </summary>
	private int trickComboCount;
	/// <summary>
	/// When set, FixedUpdate stops adding forward force. Run clears it.
	/// </summary>
	private bool stayStill;
	
	[SerializeField]
	private AudioSource waterCannonAudio;
	private bool isShootingCannon;
	[SerializeField]
	private GameObject trickPivotObject;
	
	//lock on an enemy
	private bool lockedOnEnemy;
	private Transform curTarget;
	private GameObject curObjectToEat;
	private float eatCompletionAmount;
	private bool isEating;
	/// <summary>
	/// Bite stacks gathered through AddToStackCount. It is cleared by ResetStackCount after 3 s
	/// without a bite, or when a tail swipe ends.
	/// </summary>
	private int stackCount;
	
	private bool isInWater;
	
	void Awake()
	{
		myTransform = transform;
		// Uses the legacy rigidbody shortcut property of the component.
		myRigidbody = rigidbody;
	}
	
	void Start()
	{
		// The walk-backwards clip gets runClipSpeed as its playback speed.
		animationBody[walkBackwardsClipName].speed = runClipSpeed;
		// A stored CameraStyle of 1 starts with a free camera. A missing key reads as 0, so the
		// locked default stays.
		if(PlayerPrefs.GetInt("CameraStyle") == 1)
		{
			FreeCamera();
		}
	}
	
	public void SetDualJoysticks(bool isActive)
	{
		isDualJoysticks = isActive;
	}
	
	void Update()
	{
		// Forward force is set again every frame before input is read.
		forceAmount = 20f;
		
		rotateAmountY = 0f;
		rotateAmountX = 0f;
		//rotate is turn
		if(isAlive)
		{
			if(!isDualJoysticks)
			{
				// Joystick offsets are scaled and clamped. For example, a y of 60 gives 3, clamped
				// to 2, and an x of 30 gives 2.
				rotateAmountX = Mathf.Clamp(fullJoystick.position.y/20f, -2f, 2f);
				rotateAmountY = Mathf.Clamp(fullJoystick.position.x/15f, -3f, 3f);
			}
			// Held keys replace whatever the joystick gave for that axis.
			if(Input.GetKey(KeyCode.W))
			{
				rotateAmountX = 2f;
			}
			else if(Input.GetKey(KeyCode.S))
			{
				rotateAmountX = -2f;
			}
			if(Input.GetKey(KeyCode.A))
			{
				rotateAmountY = -3f;
			}
			else if(Input.GetKey(KeyCode.D))
			{
				rotateAmountY = 3f;
			}
			
			if(!isInWater)
			{
				// Out of water this value is fixed at 1.5 whatever the input was.
				rotateAmountX = 1.5f;
			}
			
			// An else-if chain, so at most one action key is handled per frame, and H wins over
			// the keys after it.
			if(Input.GetKeyDown(KeyCode.H))
			{
				Attack2();
			}
			else if(Input.GetKeyDown(KeyCode.J))
			{
				Attack();
			}
			else if(Input.GetKeyDown(KeyCode.K))
			{
				Roar();
			}
			else if(Input.GetKeyDown(KeyCode.L))
			{
				Run();
			}
			else if(Input.GetKeyDown(KeyCode.Space))
			{
				// Random.Range with int bounds excludes 4, so this picks one of the four trick
				// cases from 0 to 3.
				DoTrick(Random.Range(0, 4));
			}
			
			// Cleared every frame and set again while the ray below finds the ground.
			isGrounded = false;
			
			// Casts 3 units down along the creature's own up axis. Only a hit tagged Ground
			// counts, and grounding blocks tricks until water resets canDoTrick.
			Ray ray = new Ray(rayPosition.position, -myTransform.up);
			RaycastHit rayHit;
			float distanceToCheck = 3f;
			if(Physics.Raycast(ray, out rayHit, distanceToCheck) && rayHit.transform.tag == "Ground")
			{
				isGrounded = true;
				canDoTrick = false;
			}
			
			//play animations
			if(canAct && canAttack && canAttack2)
			{
				// Locomotion clips are chosen only while no action animation holds the body.
				if(forceAmount == 0f && rotateAmountY == 0f)
				{
					// A random idle is started only on the change from moving, or when no clip
					// plays, so idles are not restarted every frame.
					if(isWalking || !animationBody.isPlaying)
					{
						int randomIndex = Random.Range(0, idleClipNames.Length);
						animationBody.CrossFade(idleClipNames[randomIndex], .5f);
						isWalking = false;
					}
				}
				else
				{
					if(!isRunning)
					{
						// The footstep clip is swapped only while the source is silent, so the
						// sound that is playing is not cut off.
						if(audio.clip != walkSoundClip && !audio.isPlaying)
						{
							audio.clip = walkSoundClip;
						}
						if(forceAmount < 0 && cameraIsLocked)
						{
							animationBody.CrossFade(walkBackwardsClipName, .5f);	
						}
						else
						{
							animationBody.CrossFade(walkClipName, .5f);
						}
					}
					else
					{
						if(audio.clip != runSoundClip && !audio.isPlaying)
						{
							audio.clip = runSoundClip;
						}
						animationBody.CrossFade(runClipName, .5f);
					}
					// Footstep audio is started only in water.
					if(!audio.isPlaying && isInWater)
					{
						audio.volume = 1f;
						audio.Play();
					}
					isWalking = true;
				}
				
				if(isShootingCannon)
				{
					// The cannon pose is blended in again every frame so that it stays on top of
					// the locomotion clip.
					animationBody.Blend(attack3ClipName, 10f, .2f);
				}
			}
		}
	}

	void FixedUpdate()
	{
		if(isAlive)
		{
			// Locked camera: input turns the camera rig and the body is pushed along its own
			// forward axis.
			if(cameraIsLocked)
			{
				if(canMove)
				{
					if(!lockedOnEnemy)
					{
						myCamController.ExternallyEditRotation(rotateAmountX, rotateAmountY);
						
						if(!stayStill)
						{
							myRigidbody.AddRelativeForce(0f, 0f, forceAmount*forceMultiplier);	
						}
						
						// The velocity is split into local axes so that the sideways part can be
						// damped alone.
						Vector3 temp = myTransform.InverseTransformDirection(myRigidbody.velocity);//convert world space velocity back to local space velocity 
						// For example, local velocity (4, 2, 10) becomes (0.4, 0, 10). Sideways
						// speed drops to 10% and vertical speed is zeroed every step.
						temp = new Vector3(temp.x*dragFactor, 0, temp.z);//multiply sideway velocity by drag factor
								
						myRigidbody.velocity = myTransform.TransformDirection(temp);//put drag-ed velocity back on if any
					}
					else
					{
						Vector3 myPos = myTransform.position;
						Quaternion endRot = Quaternion.LookRotation(curTarget.position - myPos);
						// Turns a fraction of the Euler-angle gap to the target each step. With a
						// 90 degree gap and a 0.02 s deltaTime, that is 3.6 degrees.
						Vector3 theStep = Vector3.Lerp(Vector3.zero, endRot.eulerAngles - myTransform.rotation.eulerAngles, Time.deltaTime*2f);
						myCamController.ExternallyEditRotation(0f, theStep.y);
						// Height eases 20% of the way toward the target's height each step.
						myTransform.position = new Vector3(myPos.x, Mathf.Lerp(myPos.y, curTarget.transform.position.y, .2f), myPos.z);
							
						forceAmount = 0f;
						// While locked on, the input strafes through an instant velocity change
						// instead of steering.
						myRigidbody.AddRelativeForce(rotateAmountY/10f, 0f, rotateAmountX/10f, ForceMode.VelocityChange);
					}
					
				}
			}
			else if(forceAmount != 0 || rotateAmountY != 0)
			{
				if(canMove)
				{
					// Heading is the camera yaw plus the input angle. With rotateAmountY 3 and
					// forceAmount 20, the creature faces about 8.5 degrees right of the camera.
					float theAngle = (Mathf.Atan2(rotateAmountY, forceAmount) * Mathf.Rad2Deg)+camTransform.eulerAngles.y;
					myTransform.eulerAngles = new Vector3(0, theAngle, 0);
					// Forward speed is 1 + forceMultiplier. That is 2 when walking at level 1 and
					// 6 when running, and the vertical speed is kept.
					myRigidbody.velocity = myTransform.TransformDirection(new Vector3(0, myRigidbody.velocity.y, 1 * (1+forceMultiplier)));
				}
		    }
			else
			{
				// With a free camera and no input, the creature stops dead, vertical speed
				// included.
				myRigidbody.velocity = Vector3.zero;
			}
		}
		
		//eating
		if(isEating)
		{
			// The meter fills by 0.01 per physics step, so a 0.02 s fixed step fills it in about 2
			// seconds.
			eatCompletionAmount += .01f;
			eatSlider.sliderValue = eatCompletionAmount;
			if(eatCompletionAmount >= 1f)
			{
				EatingComplete();
			}
		}
		else if(!isEating && eatCompletionAmount > 0f)
		{
			// When eating stops without being cancelled, progress drains ten times slower than it
			// filled.
			eatCompletionAmount -= .001f;
			eatSlider.sliderValue = eatCompletionAmount;
		}
	}
	
	void LateUpdate()
	{		
		if(Input.touchCount >= 1)
		{
			//if a user doesnt have a button down, this is a touch that counts
			bool hasFound = false;

			Vector3 swipedVectorTravelled = Vector3.zero;

			// Starts from the first touch. The loop then keeps the last touch that is not pressing
			// an NGUI widget.
			Touch touch = Input.GetTouch(0);
			foreach(Touch touch1 in Input.touches)
			{
				if(UICamera.GetTouch(touch1.fingerId).pressed == null)
				{
					touch = touch1;
					hasFound = true;
				}
			}
			
			if(hasFound)
			{
				if(lockedOnEnemy)
				{
					// While locked on, a finger dragged in water strafes by a quarter of its pixel
					// movement, divided by 10 again as the velocity change.
					if(touch.phase == TouchPhase.Moved && isInWater)
					{
						swipedVectorTravelled.z += touch.deltaPosition.y/4f;
						swipedVectorTravelled.x += touch.deltaPosition.x/4f;
					}
					myRigidbody.AddRelativeForce(swipedVectorTravelled.x/10f, 0f, swipedVectorTravelled.z/10f, ForceMode.VelocityChange);
				}
				else if(!isInWater)
				{
					switch (touch.phase){
					case TouchPhase.Began:{
						couldBeSwipe = true;
						startPos = touch.position;
						startTime = Time.time;
						break;
						}
					case TouchPhase.Moved:{
						if(couldBeSwipe)
						{
							float deltaX = touch.position.x - startPos.x;
							float deltaY = touch.position.y - startPos.y;
							if(Mathf.Abs(deltaX) > comfortZone)
							{
								//we find the touch is valid and in the air, check if its right or left over this comfort zone
								if(deltaX > 0)
								{
									//command: swipe right
									DoTrick(0);
								}
								else
								{
									//else its left, command: swipe left
									DoTrick(1);
								}
								// One trick per gesture. If both axes pass in the same frame, the
								// second DoTrick call is refused by canDoTrick.
								couldBeSwipe = false;
							}
							if(Mathf.Abs(deltaY) > comfortZone)
							{
								//same but with Y
								if(deltaY > 0)
								{
									//swipe up
									DoTrick(2);
								}
								else
								{
									//swipe down
									DoTrick(3);
								}
								couldBeSwipe = false;
							}
						}
							break;
						}
					}
				}
			}
		}
	}
	
	void DoTrick(int trickIndex)
	{
		if(canDoTrick)
		{
			// Counted before the switch. For example, a third trick in a row gives 300 experience
			// for a spin or 600 for a flip.
			trickComboCount++;
			switch (trickIndex) {
			case 0:
				//spin right
				iTween.RotateBy(trickPivotObject, iTween.Hash("z", 1f, "time", .5f, "islocal", true));
				// Tricks open again once the tween time ends.
				Invoke("AllowTrick", .5f);
				SimManager.instance.GainExperience(trickComboCount*100, " 360 Spin!");
				break;
			case 1:
				//spin left
				iTween.RotateBy(trickPivotObject, iTween.Hash("z", -1f, "time", .5f, "islocal", true));
				Invoke("AllowTrick", .5f);
				SimManager.instance.GainExperience(trickComboCount*100, " 360 Reverse Spin!");
				break;
			case 2:
				//front flip
				iTween.RotateBy(trickPivotObject, iTween.Hash("x", 1f, "time", .75f, "islocal", true));
				Invoke("AllowTrick", .75f);
				SimManager.instance.GainExperience(trickComboCount*200, " Front Flip!");
				break;
			case 3:
				//back flip
				iTween.RotateBy(trickPivotObject, iTween.Hash("x", -1f, "time", .75f, "islocal", true));
				Invoke("AllowTrick", .75f);
				SimManager.instance.GainExperience(trickComboCount*200, " Backflip!");
				break;
			}
			// Cleared after any accepted trick until the delayed AllowTrick runs.
			canDoTrick = false;
		}
	}
	
	void AllowTrick()
	{
		canDoTrick = true;
	}
	
	void MakeStayStill()
	{
		// FixedUpdate adds no forward force until Run clears this flag.
		stayStill = true;
		StopRunning();
		PlayIdle();
	}
	
	void FreeCamera()
	{
		cameraIsLocked = false;
	}
	
	void LockCamera()
	{
		cameraIsLocked = true;
	}
	
	void Roar()
	{
		// Roar locks acting for 0.5 s, roaring for 2 s, and keeps the roar trigger on for 0.2 s.
		if(canAct && canRoar && isAlive && SimManager.instance.HasEnergy())
		{
			canAct = false;
			canRoar = false;
			// When moving, the roar is blended over the legs; when standing, it replaces the
			// current clip.
			if(isWalking || isRunning)
			{
				animationBody.Blend(roarFastClipName, 20f, .5f);
			}
			else
			{
				animationBody.CrossFade(roarClipName, .3f);
			}
			AudioSource.PlayClipAtPoint(roarSoundClip, myTransform.position);
			roarCollider.enabled = true;
			Invoke("DisableRoarCollider", .2f);
			
			SimManager.instance.MakeAllEnemiesReact(2f);
			Invoke("SetCanRoar", 2f);
			Invoke("AllowAct", .5f);
			RippleWater();
		}
	}
	
	void SetCanRoar()
	{
		canRoar = true;
	}
	
	void DisableRoarCollider()
	{
		roarCollider.enabled = false;
	}
	
	void Attack()
	{
		if(canAct && canAttack && isAlive && SimManager.instance.HasEnergy())
		{
			// A standing attack is picked first. When moving, a run-attack clip replaces it and is
			// blended over locomotion.
			string animToCast = attackClipNames[Random.Range(0, attackClipNames.Length)];
			if(isWalking || isRunning)
			{
				animToCast = runAtackClipNames[Random.Range(0, runAtackClipNames.Length)];
				animationBody.Blend(animToCast, 10f, .1f);
			}
			else
			{
				animationBody.Stop();
				animationBody.CrossFade(animToCast, .1f);
			}
			mouthCollider.enabled = true;
			// The bite trigger is live for 0.1 s only.
			Invoke("DisableMouthCollider", .1f);
			AudioSource.PlayClipAtPoint(attack2SoundClips[Random.Range(0, attack2SoundClips.Length)], myTransform.position);
			canAttack = false;
			// The pending reset is cancelled first, so only one CanAttack is ever queued.
			CancelInvoke("CanAttack");
			Invoke("CanAttack", .5f);
			SimManager.instance.Attack2(.5f);
			RippleWater();
		}
	}
	
	void CanAttack()
	{
		canAttack = true;
	}
	
	void CanAttack2()
	{
		canAttack2 = true;
	}
	
	void Attack2()
	{
		if(canAct && canAttack2 && isAlive && SimManager.instance.HasEnergy())
		{
			animationBody.Stop();
			animationBody.CrossFade(attack2ClipName, .1f);
			// Spins the trick pivot to 1080 local degrees on z, which is three full turns, over
			// the same 0.5 s as the idle return.
			iTween.RotateTo(trickPivotObject, iTween.Hash("z", 1080f, "time", .5f, "easetype", "linear", "islocal", true));
			Invoke("PlayIdle", .5f);
			// The swipe trigger is live for 0.3 s. When it turns off, DisableSwipeCollider also
			// spends the bite stacks that SwipeEnemy read during the swing.
			Invoke("DisableSwipeCollider", .3f);
			canAttack2 = false;
			biteStackSprite.fillAmount = (float)stackCount/totalStackForInstakill;
			instaKillParticle.Stop();
			attack2ParticleEffect.Play();
			AudioSource.PlayClipAtPoint(attackSoundClip, myTransform.position);
			swipeCollider.enabled = true;
			CancelInvoke("CanAttack2");
			Invoke("CanAttack2", 2f);
			SimManager.instance.Attack(2f);
			RippleWater();
		}
	}
	
	void Attack3()
	{
		// Needs water as well as energy. The cannon stays active until StopAttack3 is called.
		if(canAct && isAlive && SimManager.instance.HasEnergy() && SimManager.instance.HasWater())
		{
			isShootingCannon = true;
			animationBody.Blend(attack3ClipName, 10f, .2f);
			attack3Collider.enabled = true;
			// Cannon damage follows the current level.
			cannonScript.SetDamage(curLevel);
			attack3ParticleEffect.Play();
			waterCannonAudio.Play();
			SimManager.instance.StartAttack3();
			RippleWater();
		}
	}
	
	public void StopAttack3()
	{
		isShootingCannon = false;
		PlayIdle();
		cannonScript.StopDamagingEnemies();
		attack3Collider.enabled = false;
		SimManager.instance.StopAttack3();
		attack3ParticleEffect.Stop();
		waterCannonAudio.Stop();
	}
	
	void ToggleAttack3Collider()
	{
		if(attack3Collider.enabled)
		{
			attack3Collider.enabled = false;
		}
		else
		{
			attack3Collider.enabled = true;
		}
	}
	
	void FinishAttack3()
	{
		AllowAct();
		AllowMove();
		attack3Collider.enabled = false;
	}
	
	void Jump()
	{
		// isGrounded comes from the latest Update raycast, so a jump needs ground within 3 units
		// below.
		if(canAct && isAlive && SimManager.instance.HasEnergy() && canJump && isGrounded)
		{
			canAct = false;
			canJump = false;
            animationBody.CrossFade(jumpClipName, .2f);
			AudioSource.PlayClipAtPoint(jumpSoundClip, myTransform.position);
			if(runWaterParticles.isPlaying)
			{
				runWaterParticles.Stop();
			}
			// Vertical speed is set to 6 and horizontal speed is kept.
			myRigidbody.velocity = new Vector3(myRigidbody.velocity.x, 6f, myRigidbody.velocity.z);
			// If the creature is still airborne after 0.5 s, the looping airborne clip takes over.
			// Acting and jumping return at 1 s.
			Invoke("CheckIfGrounded", .5f);
			Invoke("CanJumpAgain", 1f);
			RippleWater();
		}
	}
	
	void CheckIfGrounded()
	{
		if(!isGrounded)
		{
			animationBody.CrossFade(jumpingLoopClipName, .2f);
		}
	}
	
	void CanJumpAgain()
	{
		canAct = true;
		canJump = true;
	}
	
	void DisableMouthCollider()
	{
		mouthCollider.enabled = false;
	}
	
	void DisableSwipeCollider()
	{
		swipeCollider.enabled = false;
		// Each tail swipe ends by spending all bite stacks.
		ResetStackCount();
	}

	void AllowMove()
	{
		canMove = true;
	}
	
	void Drink()
	{
		if(canAct && isAlive && SimManager.instance.HasEnergy())
		{
			AudioSource.PlayClipAtPoint(drinkSoundClip, Vector3.zero);
			animationBody.Blend(drinkClipName, 10f, .1f);
			canAct = false;
			Invoke("AllowAct", 1f);
			SimManager.instance.DrinkWater(1f);
		}
	}
	
	void Run()
	{
		if(isAlive && SimManager.instance.HasEnergy())
		{
			if(!isRunning)
			{
				// For example, a walking multiplier of 1.6 becomes 8 while running.
				forceMultiplier *= 5f;
				isRunning = true;
				SimManager.instance.Run(3f);
				float camFOV = playerCamera.fieldOfView;
				// iTween sends each step of the field-of-view tween to ChangeCameraFOV.
				iTween.ValueTo(gameObject, iTween.Hash("from", camFOV, "to", 70f, "time", 1f, "onupdate", "ChangeCameraFOV"));
				// Running always drops any enemy lock.
				UnlockFromEnemy(null, true);
			}
			else
			{
				StopRunning();
			}
		}
		// Cleared even when there is no energy to run.
		stayStill = false;
	}
	
	void StopRunning()
	{
		// The walking multiplier rises with level, as in SetSize. For example, level 61 gives
		// 1 + 60/100 = 1.6.
		forceMultiplier = 1f + ((curLevel-1)/100f);
		isRunning = false;
		audio.volume = .2f;
		float camFOV = playerCamera.fieldOfView;
		// Eases the camera back to a 60 degree field of view. This runs on every call, even when
		// the creature was not running.
		iTween.ValueTo(gameObject, iTween.Hash("from", camFOV, "to", 60f, "time", .3f, "onupdate", "ChangeCameraFOV"));
		runWaterParticles.Stop();
		SimManager.instance.StopRunning();
	}
	
	void ChangeCameraFOV(float newValue)
	{
		playerCamera.fieldOfView = newValue;
	}
	
	public void HurtPlayer(int dmgAmount)
	{
		if(isAlive)
		{
			// The hit flinch plays only when no action holds the body. Damage and the HUD number
			// apply anyway.
			if(canAct)
			{
				animationBody.Blend(hitClipName, 10f, .5f);
			}
			SimManager.instance.PlayerHit(dmgAmount);
			myHudText.Add(-dmgAmount, Color.red, .5f, true);
			// Any hit ends an eating attempt and its progress.
			CancelEating();
		}
	}
	
	public void OutOfEnergy()
	{
		StopRunning();
		CancelInvoke("StopRunning");
	}
	
	void AllowAct()
	{
		canAct = true;
		canMove = true;
	}
	
	void LockOnToEnemy(GameObject newEnemy)
	{
		lockedOnEnemy = true;
		curTarget = newEnemy.transform;
		// Keeps 10% of current velocity. For example, a speed of 10 drops to 1.
		myRigidbody.velocity = Vector3.Lerp(myRigidbody.velocity, Vector3.zero, .9f);
		StopRunning();
		myCamController.SetIsLockedOn(lockedOnEnemy);
	}
	
	public void UnlockFromEnemy(GameObject killedEnemy = null, bool forceUnlock = false)
	{
		// Releases the lock when the given object is the current target, or when forceUnlock is
		// set. A call with the null default and no forceUnlock only releases a lock whose target
		// object is gone.
		if(curTarget && killedEnemy == curTarget.gameObject)
		{
			lockedOnEnemy = false;
			curTarget = null;
			myCamController.SetIsLockedOn(lockedOnEnemy);
		}
		if(forceUnlock)
		{
			lockedOnEnemy = false;
			curTarget = null;
			myCamController.SetIsLockedOn(lockedOnEnemy);
		}
	}
	
	public void EatSnack(GameObject eatObject)
	{
		mouthCollider.enabled = false;
		swipeCollider.enabled = false;
		// The snack rides in the mouth. Turning off its collider and making it kinematic keeps
		// physics from pulling it away. It must carry EnemyIdleBehavior and EnemyEvasiveBehavior.
		eatObject.transform.parent = mouthCollider.transform;
		eatObject.GetComponent<EnemyIdleBehavior>().Eaten();
		eatObject.GetComponent<EnemyEvasiveBehavior>().enabled = false;
		eatObject.transform.position = mouthTreatPosition.position;
		eatObject.transform.localEulerAngles = mouthTreatPosition.localEulerAngles;
		if(!eatObject.rigidbody.isKinematic)
		{
			eatObject.rigidbody.velocity = Vector3.zero;
		}
		eatObject.collider.enabled = false;
		eatObject.rigidbody.isKinematic = true;
		animationBody.CrossFade(swallowClipName, .5f);
		AudioSource.PlayClipAtPoint(chewSoundClip, myTransform.position);
		SimManager.instance.EatTreat();
		mouthHitParticleEffect.Play();
	}
	
	public void EatFish(GameObject eatObject)
	{
		mouthCollider.enabled = false;
		swipeCollider.enabled = false;

		// Fish are parented under mouthTreatPosition itself, where PounceFinish looks for a held
		// object.
		eatObject.transform.parent = mouthTreatPosition;
		eatObject.transform.position = mouthTreatPosition.position;
		eatObject.transform.localEulerAngles = mouthTreatPosition.localEulerAngles;
		eatObject.GetComponent<FishScript>().Eaten();
		Debug.Log(eatObject.rigidbody.isKinematic);
		if(!eatObject.rigidbody.isKinematic)
		{
			eatObject.rigidbody.velocity = Vector3.zero;
		}
		eatObject.collider.enabled = false;
		eatObject.rigidbody.isKinematic = true;
		AudioSource.PlayClipAtPoint(splashSoundClip, myTransform.position);
		AudioSource.PlayClipAtPoint(chewSoundClip, myTransform.position);
		SimManager.instance.EatTreat();
		int prevDinosEaten = PlayerPrefs.GetInt("DinosEaten");
		// Adds one to the stored DinosEaten counter.
		PlayerPrefs.SetInt("DinosEaten", prevDinosEaten+1);
		mouthHitParticleEffect.Play();
	}
	
	public void EatEgg(GameObject eatObject)
	{
		eatObject.SetActive(false);
		animationBody.CrossFade(swallowClipName, .5f);
		AudioSource.PlayClipAtPoint(eatEggClip, Vector3.zero);
		AudioSource.PlayClipAtPoint(chewSoundClip, myTransform.position);
		SimManager.instance.EatTreat();
		int prevEggsEaten = PlayerPrefs.GetInt("EggsEaten");
		PlayerPrefs.SetInt("EggsEaten", prevEggsEaten+1);
		mouthHitParticleEffect.Play();
	}
	
	public void ShowEatAction(GameObject objectToEat)
	{
		curObjectToEat = objectToEat;
		// Stores the object that StartEating and EatingComplete act on and shows the eat button.
		NGUITools.SetActive(eatButton, true);
	}
	
	public void HideEatAction(GameObject objectToEat)
	{
		// Only the object now on offer can withdraw the offer, so leaving a different object's
		// range changes nothing.
		if(objectToEat == curObjectToEat)
		{
			eatCompletionAmount = 0f;
			eatSlider.sliderValue = eatCompletionAmount;
			isEating = false;
			curObjectToEat = null;	
			canAct = true;
			canMove = true;
			NGUITools.SetActive(eatButton, false);
		}
	}
	
	public void ToggleEatCollider()
	{
		// Turns the eat trigger off, and EatColliderOn turns it back on 0.05 s later.
		eatCollider.enabled = false;
		Invoke("EatColliderOn", .05f);
	}
	
	void EatColliderOn()
	{
		eatCollider.enabled = true;
	}

	/// <summary>
	/// Locks acting and movement and stops the body. FixedUpdate then fills the meter until
	/// EatingComplete.
	/// </summary>
	void StartEating()
	{
		isEating = true;
		canAct = false;
		canMove = false;
		StopRunning();
		animationBody.CrossFade(eatFromFloorClipName, .2f);
		myRigidbody.velocity = Vector3.zero;
	}
	
	void StopEating()
	{
		// Keeps the progress made so far, which FixedUpdate then drains slowly.
		isEating = false;
		canAct = true;
		canMove = true;
		PlayIdle();
	}
	
	void CancelEating()
	{
		curObjectToEat = null;
		isEating = false;
		eatCompletionAmount = 0f;
		eatSlider.sliderValue = eatCompletionAmount;
		NGUITools.SetActive(eatButton, false);
		canAct = true;
		canMove = true;
	}
	
	void EatingComplete()
	{
		isEating = false;
		eatCompletionAmount = 0f;
		eatSlider.sliderValue = eatCompletionAmount;
		AudioSource.PlayClipAtPoint(chewSoundClip, myTransform.position);
		
		// Expects curObjectToEat to have been set by ShowEatAction. The tag picks the reward, and
		// any other tag gets only the chew sound and the reset below.
		if(curObjectToEat.tag == "Enemy")
		{
			SimManager.instance.EatEnemy(curObjectToEat);
		}
		else if(curObjectToEat.tag == "Egg")
		{
			EatEgg(curObjectToEat);
		}
		else if(curObjectToEat.tag == "Grass")
		{
			SimManager.instance.EatGrass();
			SimManager.instance.RepositionGrass(curObjectToEat);
		}
		
		PlayIdle();
		NGUITools.SetActive(eatButton, false);
		ToggleEatCollider();
		canAct = true;
		canMove = true;
	}
	
	void ResetStackCount()
	{
		stackCount = 0;
		biteStackSprite.fillAmount = (float)stackCount/totalStackForInstakill;
		instaKillParticle.Stop();
	}
	
	void AddToStackCount(int amountToAdd)
	{
		// Stacking only starts at level 5. The count is capped at 10, and reaching the cap plays
		// the instant-kill effect.
		if(curLevel >= 5)
		{
			stackCount += amountToAdd;
			if(stackCount >= totalStackForInstakill)
			{
				stackCount = totalStackForInstakill;
				instaKillParticle.Play();
			}
			biteStackSprite.fillAmount = (float)stackCount/totalStackForInstakill;
		}
	}

	void PounceFinish()
	{
		// Ends the slow motion that a Perfect Pounce started.
		Time.timeScale = 1f;
		animationBody.CrossFade(eatFromFloorClipName, .3f);
		// A kinematic object held in the mouth is dropped back into physics, upright, with its yaw
		// kept.
		if(mouthTreatPosition.transform.childCount > 0)
		{
			Transform ate = mouthTreatPosition.transform.GetChild(0);
			if(ate.rigidbody.isKinematic)
			{
				ate.parent = null;
				ate.rigidbody.isKinematic = false;
				ate.eulerAngles = new Vector3(0f, ate.eulerAngles.y, 0f);
			}
		}
		
		ToggleEatCollider();
		Invoke("AllowAct", .5f);
		myRigidbody.velocity = Vector3.zero;
	}
	
	public void BiteEnemy(GameObject biteObject)
	{
		EnemyAggressiveScript enemyAggroScript = biteObject.GetComponent<EnemyAggressiveScript>();
		if(!enemyAggroScript.dead)
		{
			mouthCollider.enabled = false;
			bool superBite = false;
			// A Perfect Pounce needs all of these: within 1 s of a jump, since canJump is still
			// false, while running, pushing forward, and against an enemy that allows instant
			// kills.
			if(!canJump && isRunning && forceAmount > 0 && enemyAggroScript.canInstaKill)
			{
				// Invoke runs on scaled time, so at 0.3 speed the 0.5 s PounceFinish delay takes
				// about 1.7 real seconds.
				Time.timeScale = .3f;
				superBite = true;
				StopRunning();
				canMove = false;
				canAct = false;
				biteObject.transform.parent = mouthTreatPosition.transform;
				if(!biteObject.rigidbody.isKinematic)
				{
					biteObject.rigidbody.velocity = Vector3.zero;
					biteObject.rigidbody.isKinematic = true;
					biteObject.transform.position = mouthTreatPosition.position;
				}
				SimManager.instance.MakeAnnouncement("Perfect Pounce!");
				Invoke("PounceFinish", .5f);
			}
			// Locking on stops running, so it comes after the pounce check reads isRunning.
			LockOnToEnemy(biteObject);
			// A true result from Bitten updates the target HUD and adds a stack. The 3 s stack
			// reset timer restarts with each such bite.
			if(enemyAggroScript.Bitten(attackDamage, false, superBite, false))
			{
				SimManager.instance.UpdateTargetEnemy(biteObject, enemyAggroScript.enemyName, enemyAggroScript.GetCurHealthPercentage());
				AddToStackCount(1);
				CancelInvoke("ResetStackCount");
				Invoke("ResetStackCount", 3f);
			}
			mouthHitParticleEffect.Play();
		}
	}
	
	public void StingEnemy(GameObject biteObject)
	{
		EnemyAggressiveScript enemyAggroScript = biteObject.GetComponent<EnemyAggressiveScript>();
		// A sting deals triple damage and does not check whether the enemy is dead.
		if(enemyAggroScript.Bitten(attackDamage*3, true, false, false))
		{
			SimManager.instance.UpdateTargetEnemy(biteObject, enemyAggroScript.enemyName, enemyAggroScript.GetCurHealthPercentage());
		}
		mouthHitParticleEffect.Play();
	}
	
	public void SwipeEnemy(GameObject biteObject)
	{
		EnemyAggressiveScript enemyAggroScript = biteObject.GetComponent<EnemyAggressiveScript>();
		if(!enemyAggroScript.dead)
		{
			LockOnToEnemy(biteObject);
		}
		bool superHit = false;
		if(stackCount >= totalStackForInstakill && enemyAggroScript.canInstaKill)
		{
			superHit = true;
		}
		// The damage multiplier grows with stacks: 0 stacks give 2, 5 give 3.5 cast to 3, and 10
		// give 5.
		if(enemyAggroScript.Bitten(attackDamage*(int)(2f + (3f*stackCount/totalStackForInstakill)), true, superHit, false))
		{
			SimManager.instance.UpdateTargetEnemy(biteObject, enemyAggroScript.enemyName, enemyAggroScript.GetCurHealthPercentage());
		}
		tailHitParticleEffect.Play();
	}
	
	public void StunEnemy(GameObject stunObject)
	{
		stunObject.GetComponent<EnemyAggressiveScript>().StunEnemy();
	}
	
	public void PlayerKilled()
	{
		if(isAlive)
		{
			// Cancelling every pending Invoke stops cooldown callbacks from re-enabling acting or
			// moving after death. ResetState restores what they would have done.
			CancelInvoke();
			isAlive = false;
			mouthCollider.enabled = false;
			animationBody.CrossFade(deathClipName, .2f);
			audio.volume = 1f;
			audio.PlayOneShot(deathSoundClip);
		}
	}
	
	public void ResetState()
	{
		// Stops every running tween, including trick spins and field-of-view changes.
		iTween.Stop();
		isAlive = true;
		canAct = true;
		StopRunning();
		isWalking = false;
		canRoar = true;
		canMove = true;
		// PlayerKilled cancelled the pending cooldowns and switch-offs, so they are done here.
		CanAttack();
		CanAttack2();
		CanJumpAgain();
		DisableSwipeCollider();
		EatColliderOn();
		if(Time.timeScale < 1f)
		{
			// A death during a Perfect Pounce: slow motion ends and the prey is released.
			PounceFinish();
		}
		collider.enabled = true;
		mouthCollider.enabled = false;
		roarCollider.enabled = false;
		attack3Collider.enabled = false;
		PlayIdle();
		// Gives the camera back to the controller that the death trigger turned off.
		playerCamera.GetComponent<SmoothFollow>().enabled = false;
		myCamController.enabled = true;
		// Freezes tipping again after the free tumble that a death trigger allows.
		myRigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
	}
	
	public void PlayIdle()
	{
		animationBody.CrossFade(idleClipNames[Random.Range(0, idleClipNames.Length)], .5f);
	}
	
	public void LeveledUp()
	{
		levelUpParticleEffect.Play();
	}
	
	public void PlayRoarAnimation()
	{
		// Clearing isAlive blocks input and movement during the level-up roar until DoneLevelingUp
		// runs 1 s later.
		isAlive = false;
		animationBody.CrossFade(roarClipName, .5f);
		audio.volume = 1f;
		audio.PlayOneShot(roarSoundClip);
		Invoke("DoneLevelingUp", 1f);
	}
	
	public void PlayFamilyRoar()
	{
		animationBody.CrossFade(roarClipName, .5f);
		audio.volume = 1f;
		audio.PlayOneShot(roarFamilySoundClip);
	}
	
	public void Sleep()
	{
		canAct = false;
		// Clearing isAlive blocks input until WakeUp.
		isAlive = false;
		animationBody.CrossFade(sleepClipName, .5f);
	}
	
	public void WakeUp()
	{
		canAct = true;
		isAlive = true;
		animationBody.CrossFade(idleClipNames[Random.Range(0, idleClipNames.Length)], 3f);
	}
	
	void DoneLevelingUp()
	{
		isAlive = true;
		canAct = true;
		canMove = true;
		PlayIdle();
	}
	
	public void SetAttackDamage(int myLevel)
	{
		// Integer division: level 7 gives 2 + 3 = 5.
		attackDamage = 2+(myLevel/2);
    }
	
	public void SetSize(int myLevel)
	{
		curLevel = myLevel;
		// Scale grows by 1/60 per level. Level 31 gives 1.5, and level 61 or higher stays at 2.
		float newSize = Mathf.Clamp(1f + ((myLevel-1)/60f), 1f, 2f);
		// The multiplier is left alone while running so that the run boost is kept. StopRunning
		// recomputes it from curLevel.
		if(!isRunning)
		{
			forceMultiplier = 1f + ((myLevel-1)/100f);
		}
		myTransform.localScale = new Vector3(newSize, newSize, newSize);
	}
	
	void RippleWater()
	{
		if(isInWater)
		{
			rippleParticleEffect.Play();
		}
	}
	
	public void EnterWater()
	{
		// A trick still in progress has its tween stopped. Then the pivot is straightened and the
		// combo ends.
		if(!canDoTrick)
		{
			iTween.Stop();
		}
		canDoTrick = true;
		trickPivotObject.transform.localEulerAngles = Vector3.zero;
		trickComboCount = 0;
		isInWater = true;
		AudioSource.PlayClipAtPoint(splashSoundClip, myTransform.position);
		RippleWater();
		// Gravity is off in water and vertical speed is cancelled so the creature floats at its
		// entry height.
		rigidbody.useGravity = false;
		rigidbody.velocity = new Vector3(rigidbody.velocity.x, 0f, rigidbody.velocity.z);
		myCamController.SetSwimming(true);
		enterWaterEffects.Play();
	}
	
	public void LeaveWater()
	{
		trickComboCount = 0;
		isInWater = false;
		canDoTrick = true;
		rigidbody.useGravity = true;
		RippleWater();
		myCamController.SetSwimming(false);
	}
	
	void OnTriggerEnter(Collider colObj)
	{
        // Fossil, Den and Mate exclude each other. CaveZone and DeathCollider are checked on their
        // own.
        if(colObj.tag == "Fossil")
		{
			SimManager.instance.CollectFossil(colObj.gameObject);
		}
		else if(colObj.tag == "Den")
		{
			SimManager.instance.EnteredDen();
		}
		else if(colObj.tag == "Mate" && colObj.transform.parent != null)
		{
			SimManager.instance.FoundMate(colObj.transform.parent.gameObject);
		}
		
		if(colObj.tag == "CaveZone")
		{
			SimManager.instance.EnteredCave();	
		}
		// On a death trigger, the follow camera takes over, rotation constraints are lifted, and
		// the body falls at 10 units per second with a random spin of up to 15 on each axis.
		if(colObj.tag == "DeathCollider" && isAlive)
		{
			myCamController.enabled = false;
			playerCamera.GetComponent<SmoothFollow>().enabled = true;
			SimManager.instance.PlayerKilled();
			rigidbody.constraints = RigidbodyConstraints.None;
			rigidbody.velocity = new Vector3(0, -10, 0);
			rigidbody.angularVelocity = new Vector3(Random.Range(-15f, 15f), Random.Range(-15f, 15f), Random.Range(-15f, 15f));
		}
    }
	
	void OnTriggerExit(Collider colObj)
    {
		if(colObj.tag == "Den")
		{
			SimManager.instance.ExitDen();
		}
		else if(colObj.tag == "Mate")
		{
			SimManager.instance.LeftMate();
		}
		
		if(colObj.tag == "CaveZone")
		{
			SimManager.instance.ExitCave();	
		}
    }
}

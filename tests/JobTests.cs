using System;
using UnityEngine;
using Xunit;

/// <summary>One test for each job the game does, started as the game starts it.</summary>
public class JobTests : SceneTest
{
	/// <summary>
	/// With no key held the body moves along +z. Holding D for 1 s brings the yaw near 147. With
	/// the camera freed and turned to 90, the yaw is expected at 90 + atan2(3, 20) in degrees,
	/// about 98.53, within one degree.
	/// </summary>
	[Fact]
	public void SteerAndDrive()
	{
		s.Wait(0.5f);
		Assert.True(Body.position.z > 0.5f);
		Hold(KeyCode.D, 1f);
		Assert.Equal(147f, Body.eulerAngles.y, 1f);
		Send("FreeCamera");
		s["Camera"].transform.eulerAngles = new Vector3(0f, 90f, 0f);
		Hold(KeyCode.D, 0.1f);
		Assert.Equal(90f + Mathf.Atan2(3f, 20f) * Mathf.Rad2Deg, Body.eulerAngles.y, 1f);
	}

	/// <summary>
	/// J starts the running bite with the mouth collider on and the button nearly full. The bite
	/// leaves the Raptor's text at 0.90. The collider is off 0.1 s later, and the fill is exactly 0
	/// after 0.5 s in all.
	/// </summary>
	[Fact]
	public void Bite()
	{
		s.Press(KeyCode.J);
		Assert.Equal("run bite", Clip);
		Assert.True(On("mouthCollider"));
		Assert.True(s["BiteButton"].GetComponent<UISprite>().fillAmount > 0.9f);
		P.BiteEnemy(Enemy);
		Assert.Equal("Raptor 0.90", Target);
		s.Wait(0.1f);
		Assert.False(On("mouthCollider"));
		s.Wait(0.4f);
		Assert.Equal(0f, s["BiteButton"].GetComponent<UISprite>().fillAmount);
	}

	/// <summary>
	/// The swipe takes the Raptor to 0.80 and the sting then to 0.50, so both hits land on the same
	/// enemy in turn. After 0.3 s the swipe collider is off while the fill is still above 0.8.
	/// </summary>
	[Fact]
	public void TailSwipe()
	{
		s.Press(KeyCode.H);
		Assert.Equal("swipe", Clip);
		Assert.True(On("swipeCollider"));
		s.Wait(0.2f);
		Assert.NotEqual(0f, s["TrickPivot"].transform.localEulerAngles.z);
		P.SwipeEnemy(Enemy);
		Assert.Equal("Raptor 0.80", Target);
		P.StingEnemy(Enemy);
		Assert.Equal("Raptor 0.50", Target);
		s.Wait(0.1f);
		Assert.False(On("swipeCollider"));
		Assert.True(s["SwipeButton"].GetComponent<UISprite>().fillAmount > 0.8f);
	}

	/// <summary>
	/// A stunned Raptor loses its velocity, and the roar pushes the Snack more than 4 units farther
	/// off. A second K press, right after the first roar ends, finds canRoar false, and it is true
	/// again one second later.
	/// </summary>
	[Fact]
	public void Roar()
	{
		Vector3 snackAt = s["Snack"].transform.position;
		s.Press(KeyCode.K);
		Assert.Equal("roar fast", Clip);
		Assert.True(On("roarCollider"));
		Enemy.rigidbody.velocity = new Vector3(0f, 0f, 5f);
		P.StunEnemy(Enemy);
		Assert.Equal(Vector3.zero, Enemy.rigidbody.velocity);
		s.Wait(1f);
		Assert.False(On("roarCollider"));
		Assert.True(Vector3.Distance(s["Snack"].transform.position, Body.position) > Vector3.Distance(snackAt, Body.position) + 4f);
		s.Press(KeyCode.K);
		Assert.False(Of<bool>("canRoar"));
		s.Wait(1f);
		Assert.True(Of<bool>("canRoar"));
	}

	/// <summary>
	/// L toggles running: the multiplier goes to 5, and after 1 s the field of view is near 70 (60
	/// by default) with energy near 97. A second press brings back 60 and 1 within 0.3 s.
	/// </summary>
	[Fact]
	public void Run()
	{
		s.Press(KeyCode.L);
		Assert.Equal(5f, Of<float>("forceMultiplier"));
		s.Wait(1f);
		Assert.Equal(70f, s["Camera"].GetComponent<Camera>().fieldOfView, 1f);
		Assert.Equal(97f, Meter("curEnergy"), 0.5f);
		s.Press(KeyCode.L);
		s.Wait(0.3f);
		Assert.Equal(60f, s["Camera"].GetComponent<Camera>().fieldOfView, 1f);
		Assert.Equal(1f, Of<float>("forceMultiplier"));
	}

	/// <summary>
	/// Lifted and out of water, a sideways swipe scores 100 and an upward one 400. The downward
	/// swipe brings experience to 1100, which means 600 for it if experience started at 0. That
	/// reaches level 2, giving damage 3, a bigger body, the roar and the particles.
	/// </summary>
	[Fact]
	public void TricksAndLevels()
	{
		Body.position = new Vector3(0f, 20f, 0f);
		P.LeaveWater();
		Swipe(50f, 0f);
		Assert.Equal("100 360 Spin!", Said);
		s.Wait(0.3f);
		Assert.NotEqual(0f, s["TrickPivot"].transform.localEulerAngles.z);
		s.Wait(0.3f);
		Swipe(0f, 50f);
		Assert.Equal("400 Front Flip!", Said);
		s.Wait(0.8f);
		Swipe(0f, -50f);
		Assert.Equal(1100, Get<int>(s.sim, "curExperience"));
		Assert.Equal("Level 2!", Said);
		Assert.Equal(3, P.attackDamage);
		Assert.True(Body.localScale.x > 1f);
		Assert.Equal("roar", Clip);
		Assert.True(Of<ParticleSystem>("levelUpParticleEffect").isPlaying);
	}

	/// <summary>
	/// The slider at 0.5 after 1 s puts the whole meal near 2 s. By 2.1 s the egg is hidden,
	/// counted and the player can move again.
	/// </summary>
	[Fact]
	public void EatFromTheFloor()
	{
		P.ShowEatAction(s["Egg"]);
		Assert.True(s["EatButton"].activeSelf);
		Send("StartEating");
		s.Wait(1f);
		Assert.False(Of<bool>("canMove"));
		Assert.Equal(0.5f, s["EatSlider"].GetComponent<UISlider>().sliderValue, 0.03f);
		s.Wait(1.1f);
		Assert.False(s["Egg"].activeSelf);
		Assert.Equal(1, PlayerPrefs.GetInt("EggsEaten"));
		Assert.False(s["EatButton"].activeSelf);
		Assert.True(Of<bool>("canMove"));
	}

	/// <summary>
	/// With energy set to 50, eating both leaves 70, and the two together raise DinosEaten to 1.
	/// Both are hidden and the snack unparented by 0.6 s, and both are back by 10.6 s.
	/// </summary>
	[Fact]
	public void SnapUpPrey()
	{
		GameObject snack = s["Snack"], fish = s["Fish"];
		P.HurtPlayer(0);
		GameScene.Set(s.sim, "curEnergy", 50f);
		P.EatSnack(snack);
		P.EatFish(fish);
		Assert.Equal(s["Mouth"].transform, snack.transform.parent);
		Assert.Equal(s["MouthTreat"].transform, fish.transform.parent);
		Assert.Equal(70f, Meter("curEnergy"));
		Assert.Equal(1, PlayerPrefs.GetInt("DinosEaten"));
		s.Wait(0.6f);
		Assert.False(snack.activeSelf || fish.activeSelf);
		Assert.Null(snack.transform.parent);
		s.Wait(10f);
		Assert.True(snack.activeSelf && fish.activeSelf);
		Assert.True(snack.collider.enabled && !fish.rigidbody.isKinematic);
	}

	/// <summary>
	/// A 30 hit leaves 70 health and shows -30. An 80 hit after a meal then kills, since 70 - 80 is
	/// below 0. After 3.1 s the player is back at full health with the eat collider on. The death
	/// zone kills through the death camera, which is off again after the respawn.
	/// </summary>
	[Fact]
	public void HurtDieRespawn()
	{
		P.HurtPlayer(30);
		Assert.Equal(70f, Meter("curHealth"));
		Assert.Equal(new[] { "-30" }, s["HUD"].GetComponent<HUDText>().Shown());
		// A death just after eating keeps the eat range working after the respawn.
		P.ShowEatAction(s["Grass"]);
		Send("StartEating");
		while (s["EatButton"].activeSelf) Engine.Frame();
		P.HurtPlayer(80);
		Assert.Equal("death", Clip);
		Assert.False(Of<bool>("isAlive"));
		s.Wait(3.1f);
		Assert.True(Of<bool>("isAlive"));
		Assert.True(On("eatCollider"));
		Assert.Equal(100f, Meter("curHealth"));
		Contact("DeathZone");
		Assert.True(s["Camera"].GetComponent<SmoothFollow>().enabled);
		Assert.Equal("death", Clip);
		s.Wait(3.1f);
		Assert.False(s["Camera"].GetComponent<SmoothFollow>().enabled);
		Assert.True(Of<bool>("isAlive"));
		// A death mid-swipe, mid-run and mid-jump, then mid-pounce, leaves nothing locked or running.
		s.Press(KeyCode.H);
		s.Press(KeyCode.L);
		Send("Jump");
		P.HurtPlayer(200);
		s.Wait(3.1f);
		Assert.False(On("swipeCollider"));
		s.Wait(1f);
		Assert.Equal(100f, Meter("curEnergy"));
		s.Press(KeyCode.H);
		Assert.Equal("swipe", Clip);
		Send("Jump");
		Assert.Equal("jump", Clip);
		s.Wait(1f);
		s.Press(KeyCode.L);
		Send("Jump");
		P.BiteEnemy(Enemy);
		P.HurtPlayer(200);
		// This wait covers the respawn after a death with the enemy bitten mid-jump. After it,
		// timeScale must be back at 1 and the enemy unparented.
		s.Wait(10.2f);
		Assert.Equal(1f, Time.timeScale);
		Assert.Null(Enemy.transform.parent);
	}

	/// <summary>
	/// Gravity is off in water, and W tilts the pitch. The cannon brings the Raptor to 0.90 within
	/// 1.1 s with water near 89, and StopAttack3 ends further damage. Water reads near 90 after the
	/// Drink.
	/// </summary>
	[Fact]
	public void Water()
	{
		P.EnterWater();
		Assert.False(Body.rigidbody.useGravity);
		Hold(KeyCode.W, 0.2f);
		Assert.NotEqual(0f, Body.eulerAngles.x);
		Send("Attack3");
		s["Cannon"].SendMessage("OnTriggerEnter", Enemy.collider);
		s.Wait(1.1f);
		Assert.Equal("Raptor 0.90", Target);
		Assert.Equal(89f, Meter("curWater"), 0.5f);
		P.StopAttack3();
		s.Wait(1f);
		Assert.Equal("Raptor 0.90", Target);
		Send("Drink");
		Assert.Equal(90f, Meter("curWater"), 0.5f);
		P.LeaveWater();
		Assert.True(Body.rigidbody.useGravity);
	}

	/// <summary>
	/// Jump sets the upward speed to exactly 6. The jump clip gives way to the loop by 0.54 s, and
	/// canJump and canAct are both true by 1.04 s.
	/// </summary>
	[Fact]
	public void Jump()
	{
		Send("FreeCamera");
		Send("Jump");
		Assert.Equal(6f, Body.rigidbody.velocity.y);
		Assert.Equal("jump", Clip);
		s.Wait(0.54f);
		Assert.Equal("jumping loop", Clip);
		Assert.False(Of<bool>("canJump"));
		s.Wait(0.5f);
		Assert.True(Of<bool>("canJump") && Of<bool>("canAct"));
	}

	/// <summary>
	/// The fossil hides and is counted. After a 40 hit, the den's sleep brings health back to 100
	/// within 3.1 s. The mate zone adds a mate with a roar, and the cave posts a message on entry
	/// and on exit.
	/// </summary>
	[Fact]
	public void Places()
	{
		Contact("Fossil");
		Assert.False(s["Fossil"].activeSelf);
		Assert.Equal("Fossils found: 1", Said);
		P.HurtPlayer(40);
		Contact("Den");
		Assert.Equal("sleep", Clip);
		s.Wait(3.1f);
		Assert.Equal(100f, Meter("curHealth"));
		Assert.True(Of<bool>("isAlive"));
		Contact("MateZone");
		Assert.Equal("A mate joined your family!", Said);
		Assert.Equal("roar", Clip);
		Contact("Cave");
		Assert.Equal("Entered a cave", Said);
		Contact("Cave", "OnTriggerExit");
		Assert.Equal("Left the cave", Said);
	}

	/// <summary>
	/// Biting a Raptor at (10, 3, 0) locks the camera on. Within a second the body is at height 3
	/// with a yaw past 45, toward +x. L breaks the lock on both player and camera.
	/// </summary>
	[Fact]
	public void LockOn()
	{
		Enemy.transform.position = new Vector3(10f, 3f, 0f);
		P.BiteEnemy(Enemy);
		Assert.True(s["Camera"].GetComponent<MobileSimpleRpgCamera>().isLockedOn);
		s.Wait(1f);
		Assert.Equal(3f, Body.position.y, 0.1f);
		Assert.True(Body.eulerAngles.y > 45f);
		s.Press(KeyCode.L);
		Assert.False(Of<bool>("lockedOnEnemy"));
		Assert.False(s["Camera"].GetComponent<MobileSimpleRpgCamera>().isLockedOn);
	}

	/// <summary>
	/// Locked and standing still, the body's z holds within 0.1 over a second. L still moves it
	/// more than 1 unit in 0.5 s. With dual joysticks, a joystick at (45, 0) leaves the yaw exactly
	/// as it was.
	/// </summary>
	[Fact]
	public void CameraAndStance()
	{
		Send("FreeCamera");
		Assert.False(Of<bool>("cameraIsLocked"));
		Send("LockCamera");
		Send("MakeStayStill");
		s.Wait(3f);
		Vector3 still = Body.position;
		s.Wait(1f);
		Assert.Equal(still.z, Body.position.z, 0.1f);
		s.Press(KeyCode.L);
		s.Wait(0.5f);
		Assert.True(Body.position.z > still.z + 1f);
		s["Joystick"].GetComponent<UIJoystick>().position = new Vector2(45f, 0f);
		P.SetDualJoysticks(true);
		float yaw = Body.eulerAngles.y;
		s.Wait(0.5f);
		Assert.Equal(yaw, Body.eulerAngles.y);
	}

	/// <summary>
	/// The Snack wanders by itself. An egg 1.5 units ahead turns canTilt off within one frame. Once
	/// eaten, the Snack hides by 0.6 s and comes back within 0.5 units of its start.
	/// </summary>
	[Fact]
	public void IdleWanderer()
	{
		GameObject snack = s["Snack"];
		Vector3 start = snack.transform.position;
		s.Wait(1.5f);
		Assert.Contains(snack.GetComponent<Animation>().lastClip, new[] { "idle", "walk", "run" });
		Assert.NotEqual(start, snack.transform.position);
		s["Egg"].transform.position = snack.transform.position + snack.transform.forward * 1.5f;
		Engine.Frame();
		Assert.False(Get<bool>(snack.GetComponent<EnemyIdleBehavior>(), "canTilt"));
		snack.GetComponent<EnemyIdleBehavior>().Eaten();
		s.Wait(0.6f);
		Assert.False(snack.activeSelf);
		s.Wait(10f);
		Assert.True(snack.activeSelf);
		Assert.True(Vector3.Distance(start, snack.transform.position) < 0.5f);
	}

	/// <summary>
	/// The fish reaches waypoint 1 within 3 s. The jump zone gives it at least 5 upward and the
	/// pooler hides it. After 10.1 s it is back at index 0, near (20, 0.5, 0).
	/// </summary>
	[Fact]
	public void Fish()
	{
		GameObject fish = s["Fish"];
		FishScript script = fish.GetComponent<FishScript>();
		s.Wait(3f);
		Assert.Equal(1, Get<int>(script, "curWaypointIndex"));
		fish.SendMessage("OnTriggerEnter", s["JumpZone"].collider);
		Assert.True(fish.rigidbody.velocity.y >= 5f);
		fish.SendMessage("OnTriggerEnter", s["AutoPooler"].collider);
		Assert.False(fish.activeSelf);
		s.Wait(10.1f);
		Assert.True(fish.activeSelf);
		Assert.Equal(0, Get<int>(script, "curWaypointIndex"));
		Assert.True(Vector3.Distance(new Vector3(20f, 0.5f, 0f), fish.transform.position) < 1f);
	}

	/// <summary>
	/// A gate entry hides the Island, with DoorLeft at -5 by 5.1 s and back at -2 by 15.2 s.
	/// EnableTerrain shows the Island with DoorRight at 2. Two prison entries drop the bars to -20.
	/// </summary>
	[Fact]
	public void Gates()
	{
		s["Gate"].SendMessage("OnTriggerEnter", Body.GetComponent<Collider>());
		Assert.False(s["Island"].activeSelf);
		s.Wait(5.1f);
		Assert.Equal(-5f, s["DoorLeft"].transform.localPosition.x, 0.01f);
		s.Wait(10.1f);
		Assert.Equal(-2f, s["DoorLeft"].transform.localPosition.x, 0.01f);
		s["Gate"].SendMessage("OnTriggerEnter", Body.GetComponent<Collider>());
		s.Wait(1f);
		s["Gate"].GetComponent<GateOpener>().EnableTerrain();
		s.Wait(0.6f);
		Assert.Equal(2f, s["DoorRight"].transform.localPosition.x, 0.01f);
		Assert.True(s["Island"].activeSelf);
		for (int i = 0; i < 2; i++)
		{
			s["Prison"].SendMessage("OnTriggerEnter", Body.GetComponent<Collider>());
			s.Wait(5.1f);
		}
		Assert.Equal(-20f, s["PrisonBars"].transform.localPosition.y, 0.01f);
	}

	/// <summary>
	/// Grass must stay within 31 units of the body. After the body moves to (200, 0.5, 200),
	/// leaving the spawn area brings the grass back into range at height 0.2.
	/// </summary>
	[Fact]
	public void Grass()
	{
		GameObject grass = s["Grass"];
		Assert.True(Vector3.Distance(grass.transform.position, Body.position) <= 31f);
		Body.position = new Vector3(200f, 0.5f, 200f);
		grass.SendMessage("OnTriggerExit", s["SpawnArea"].collider);
		Assert.True(Vector3.Distance(grass.transform.position, Body.position) <= 31f);
		Assert.Equal(0.2f, grass.transform.position.y);
	}

	/// <summary>
	/// After the mate joins, a bite sends the mate in: within 4 s the Raptor is at 65% health or
	/// less, with the mate within 8 units of it. Disabling the script clears the target, which then
	/// shows as -.
	/// </summary>
	[Fact]
	public void Companion()
	{
		MateAggressiveScript mate = s["Mate"].GetComponent<MateAggressiveScript>();
		Contact("MateZone");
		P.BiteEnemy(Enemy);
		Assert.True(mate.enabled);
		s.Wait(4f);
		Assert.True(Foe.GetCurHealthPercentage() <= 0.65f);
		Assert.True(Vector3.Distance(s["Mate"].transform.position, Enemy.transform.position) < 8f);
		mate.enabled = false;
		Assert.Null(s.sim.curTarget);
		Assert.Equal("-", Target);
	}

	/// <summary>
	/// InUseSkill succeeds once, then refuses until the cooldown ends, within 0.6 s. Fire(1) gives
	/// a one-second cooldown: the fill is near 0.5 at 0.5 s, then 0 and usable at 1.1 s.
	/// </summary>
	[Fact]
	public void SkillButtonCoolsDown()
	{
		SkillButton button = s["SwipeButton"].GetComponent<SkillButton>();
		UISprite fill = s["SwipeButton"].GetComponent<UISprite>();
		Assert.True(button.InUseSkill());
		Assert.False(button.InUseSkill());
		s.Wait(0.6f);
		Assert.True(button.InUseSkill());
		s.Wait(0.6f);
		button.Fire(1f);
		s.Wait(0.5f);
		Assert.Equal(0.5f, fill.fillAmount, 0.03f);
		Assert.False(button.InUseSkill());
		s.Wait(0.6f);
		Assert.Equal(0f, fill.fillAmount);
		Assert.True(button.InUseSkill());
	}
}

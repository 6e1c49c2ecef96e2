/*
 * Checks combat, pounce, experience, energy, water, movement, eating, steering, trick, companion
 * and pool rules against a built game scene. Each test changes state through direct calls,
 * simulated key presses, sent messages and waited seconds. It then asserts on private fields that
 * the base class helpers read by name. The steering test replaces the scene by building a new one
 * after it changes a saved preference.
 */
using UnityEngine;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests : SceneTest
{
	/// <summary>
	/// Reads the private field by name on each access, so a read taken after a hit shows the health
	/// left.
	/// </summary>
	int FoeHealth { get { return Get<int>(Foe, "curHealth"); } }

	[Fact]
	public void Damage_FollowsLevelAndBiteStack()
	{
		int[] damage = new int[4];
		// Levels 1 to 4 give attack damage 2, 3, 3 and 4.
		for (int level = 1; level <= 4; level++) { P.SetAttackDamage(level); damage[level - 1] = P.attackDamage; }
		Assert.Equal(new[] { 2, 3, 3, 4 }, damage);
		P.SetAttackDamage(1);
		// With 1000 health and insta kill off, the foe survives every swipe below, so each hit can
		// be measured as a drop in health.
		GameScene.Set(Foe, "maxHealth", 1000, "curHealth", 1000, "canInstaKill", false);
		P.BiteEnemy(Enemy);
		// At the starting size a bite adds nothing to the stack.
		Assert.Equal(0, Of<int>("stackCount"));
		P.SetSize(5);
		int[] swipe = new int[2];
		for (int i = 0; i < 2; i++)
		{
			for (int bite = 0; bite < 5; bite++) P.BiteEnemy(Enemy);
			int before = FoeHealth;
			P.SwipeEnemy(Enemy);
			swipe[i] = before - FoeHealth;
		}
		// With base damage 2, the first five bites give a factor of 3, so 6 health is lost. Ten
		// bites give a factor of 5, so 10 health is lost.
		Assert.Equal(new[] { 2 * 3, 2 * 5 }, swipe);
		Assert.Equal(1f, Of<UISprite>("biteStackSprite").fillAmount);
		// The ten stacks last past 2.9 seconds and are gone by 3.1 seconds.
		s.Wait(2.9f);
		Assert.Equal(10, Of<int>("stackCount"));
		s.Wait(0.2f);
		Assert.Equal(0, Of<int>("stackCount"));
		for (int bite = 0; bite < 10; bite++) P.BiteEnemy(Enemy);
		Foe.canInstaKill = true;
		// Once insta kill is allowed, a swipe after ten bites kills outright instead of dealing
		// damage.
		P.SwipeEnemy(Enemy);
		Assert.True(Foe.dead);
	}

	[Fact]
	public void PerfectPounce_HoldsThePreyInSlowMotionAndKills()
	{
		// Pressing L toggles running, and a jump while running makes the next bite a perfect
		// pounce.
		s.Press(KeyCode.L);
		Send("Jump");
		P.BiteEnemy(Enemy);
		Assert.Equal(0.3f, Time.timeScale);
		Assert.Equal("Perfect Pounce!", Said);
		Assert.Equal(s["MouthTreat"].transform, Enemy.transform.parent);
		Assert.Equal("Raptor 0.00", Target);
		// Prey held in the mouth refuses further bites.
		Assert.False(Foe.Bitten(5, false, false, false));
		// After 1.7 seconds, normal time returns and the prey drops free with physics on again;
		// 0.6 seconds later the target and lock clear.
		s.Wait(1.7f);
		Assert.Equal(1f, Time.timeScale);
		Assert.Null(Enemy.transform.parent);
		Assert.False(Enemy.rigidbody.isKinematic);
		s.Wait(0.6f);
		Assert.Equal("-", Target);
		Assert.False(Of<bool>("lockedOnEnemy"));
	}

	[Fact]
	public void Experience_LevelsAtEachThousandAndRaisesTheFamily()
	{
		// Contact with the mate zone lets level ups reach the mate.
		Contact("MateZone");
		s.sim.GainExperience(999, " Spin!");
		Assert.Equal(1, Get<int>(s.sim, "curLevel"));
		Assert.Equal("999 Spin!", Said);
		// A total of 2000 experience reaches level 3, one level per thousand. The mate's maximum
		// health follows to 24.
		s.sim.GainExperience(1001, " Spin!");
		Assert.Equal(3, Get<int>(s.sim, "curLevel"));
		Assert.Equal("Level 3!", Said);
		Assert.Equal(24, Get<int>(s["Mate"].GetComponent<MateAggressiveScript>(), "maxHealth"));
	}

	[Fact]
	public void Energy_RunningOutStopsRunningAndNoEnergyBlocksActions()
	{
		// One unit of energy is spent by running within half a second.
		GameScene.Set(s.sim, "curEnergy", 1f);
		s.Press(KeyCode.L);
		Assert.True(Of<bool>("isRunning"));
		s.Wait(0.5f);
		Assert.False(Of<bool>("isRunning"));
		Assert.Equal(0f, Meter("curEnergy"));
		// With no energy, none of these keys does anything: attacks and roar stay ready and
		// running stays off.
		foreach (KeyCode key in new[] { KeyCode.J, KeyCode.H, KeyCode.K, KeyCode.L }) s.Press(key);
		Assert.True(Of<bool>("canAttack") && Of<bool>("canAttack2") && Of<bool>("canRoar") && !Of<bool>("isRunning"));
		GameScene.Set(s.sim, "curEnergy", 95f);
		// Energy from a treat is capped at 100.
		s.sim.EatTreat();
		Assert.Equal(100f, Meter("curEnergy"));
	}

	[Fact]
	public void Water_RunningOutStopsTheCannonAndNoWaterRefusesIt()
	{
		// One unit of water runs out within 0.2 seconds of cannon fire, and at zero the cannon
		// will not start.
		GameScene.Set(s.sim, "curWater", 1f);
		Send("Attack3");
		Assert.True(Of<bool>("isShootingCannon") && On("attack3Collider"));
		s.Wait(0.2f);
		Assert.False(Of<bool>("isShootingCannon") || On("attack3Collider"));
		Send("Attack3");
		Assert.False(Of<bool>("isShootingCannon"));
		// Drinking 500 caps water at 100.
		s.sim.DrinkWater(500f);
		Assert.Equal(100f, Meter("curWater"));
	}

	[Fact]
	public void WalkingSpeed_IsTheSameBeforeAndAfterRunning()
	{
		P.SetSize(11);
		// Size 11 gives 1.1, running multiplies it by 5, and stopping restores exactly 1.1.
		Assert.Equal(1.1f, Of<float>("forceMultiplier"), 3);
		s.Press(KeyCode.L);
		Assert.Equal(5.5f, Of<float>("forceMultiplier"), 3);
		s.Press(KeyCode.L);
		Assert.Equal(1.1f, Of<float>("forceMultiplier"), 3);
	}

	[Fact]
	public void Eating_HitOrLeavingCancelsAndCorpseAndGrassAreEaten()
	{
		GameObject egg = s["Egg"], grass = s["Grass"];
		P.ShowEatAction(egg);
		Send("StartEating");
		s.Wait(1f);
		// A hit mid-meal cancels eating, hides the button and resets the slider.
		P.HurtPlayer(1);
		Assert.False(Of<bool>("isEating") || s["EatButton"].activeSelf);
		Assert.Equal(0f, s["EatSlider"].GetComponent<UISlider>().sliderValue);
		// The button stays shown while any eatable is still in range.
		P.ShowEatAction(egg);
		P.ShowEatAction(grass);
		P.HideEatAction(egg);
		Assert.True(s["EatButton"].activeSelf);
		P.HideEatAction(grass);
		Assert.False(s["EatButton"].activeSelf);
		Foe.Bitten(0, false, true, false);
		GameScene.Set(s.sim, "curEnergy", 50f);
		P.ShowEatAction(Enemy);
		Send("StartEating");
		s.Wait(2.1f);
		Assert.False(Enemy.activeSelf);
		// The corpse gives 30 energy, from 50 to 80.
		Assert.Equal(80f, Meter("curEnergy"));
		Vector3 grassAt = grass.transform.position;
		P.ShowEatAction(grass);
		Send("StartEating");
		s.Wait(2.1f);
		// Grass gives 5 more and is moved rather than removed.
		Assert.Equal(85f, Meter("curEnergy"));
		Assert.NotEqual(grassAt, grass.transform.position);
	}

	[Fact]
	public void Steering_JoystickKeysWaterAndCameraStyle()
	{
		s["Joystick"].GetComponent<UIJoystick>().position = new Vector2(100f, 100f);
		Engine.Frame();
		// A joystick at (100, 100) turns 3 on Y and 1.5 on X. Holding A overrides Y to -3, and
		// water raises X to 2.
		Assert.Equal(3f, Of<float>("rotateAmountY"));
		Assert.Equal(1.5f, Of<float>("rotateAmountX"));
		Input.SetKey(KeyCode.A, true);
		Engine.Frame();
		Assert.Equal(-3f, Of<float>("rotateAmountY"));
		Assert.Equal(0f, Body.eulerAngles.x);
		P.EnterWater();
		Engine.Frame();
		Assert.Equal(2f, Of<float>("rotateAmountX"));
		PlayerPrefs.SetInt("CameraStyle", 1);
		// Camera style 1 only takes effect in a freshly built scene.
		s = GameScene.Build();
		Assert.False(Of<bool>("cameraIsLocked"));
	}

	[Fact]
	public void LockOn_TouchStrafesOnlyInWater()
	{
		P.BiteEnemy(Enemy);
		Engine.Frame();
		// A sideways touch drag while locked on leaves lateral velocity unchanged on land but adds
		// about 1 in water.
		Input.SetTouches(new Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2(40f, 0f) });
		float before = Body.InverseTransformDirection(Body.rigidbody.velocity).x;
		Engine.Frame();
		Assert.Equal(before, Body.InverseTransformDirection(Body.rigidbody.velocity).x, 1);
		P.EnterWater();
		before = Body.InverseTransformDirection(Body.rigidbody.velocity).x;
		Engine.Frame();
		Assert.Equal(before + 1f, Body.InverseTransformDirection(Body.rigidbody.velocity).x, 1);
	}

	[Fact]
	public void Tricks_OnlyOffTheGroundAndTheComboResetsInWater()
	{
		// A swipe on the ground scores nothing.
		Swipe(50f, 0f);
		Assert.Equal(0, Get<int>(s.sim, "curExperience"));
		Body.position = new Vector3(0f, 20f, 0f);
		P.LeaveWater();
		s.Press(KeyCode.Space);
		Assert.Equal(1, Of<int>("trickComboCount"));
		// Entering water resets the combo, so the next trick scores only 100.
		s.Wait(0.8f);
		P.EnterWater();
		P.LeaveWater();
		Swipe(-50f, 0f);
		Assert.Equal("100 360 Reverse Spin!", Said);
	}

	[Fact]
	public void Companion_ReactsByDistanceAndScalesWithLevel()
	{
		MateAggressiveScript mate = s["Mate"].GetComponent<MateAggressiveScript>();
		Contact("MateZone");
		P.BiteEnemy(Enemy);
		Engine.Frame();
		float[] distances = { 20f, 4f, 2f };
		string[] reactions = new string[3];
		for (int i = 0; i < 3; i++)
		{
			mate.transform.position = Enemy.transform.position + new Vector3(0f, 0f, distances[i]);
			mate.UpdateReactions();
			reactions[i] = mate.curFightState + " " + Get<MateAggressiveScript.Directions>(mate, "enemyMovementState");
		}
		// At 20, 4 and 2 units from the enemy, the mate advances, punches in place and backs off.
		Assert.Equal(new[] { "moving forward", "punching still", "moving backward" }, reactions);
		mate.tag = "Puppy";
		// As a puppy at level 11, the mate has 40 health, 14 attack, 10.1 speed and 0.7 scale.
		mate.UpdateStatsForLevel(11);
		Assert.Equal(40, Get<int>(mate, "maxHealth"));
		Assert.Equal(14, mate.GetAttackPower());
		Assert.Equal(10.1f, Get<float>(mate, "movementSpeed"), 3);
		Assert.Equal(0.7f, mate.transform.localScale.x, 3);
	}

	[Fact]
	public void Pools_FishHoldsItsLastWaypointAndAnEatenSnackFleesAgainWhenBack()
	{
		FishScript fish = s["Fish"].GetComponent<FishScript>();
		Transform last = s["Waypoint3"].transform;
		GameScene.Set(fish, "curWaypointIndex", 2, "myTrack_Waypoint", last);
		fish.transform.position = last.position;
		s.Wait(0.1f);
		// A fish at its last waypoint keeps index 2 and that target instead of moving past the
		// end.
		Assert.Equal(2, Get<int>(fish, "curWaypointIndex"));
		Assert.Equal(last, Get<Transform>(fish, "myTrack_Waypoint"));
		GameObject snack = s["Snack"];
		P.EatSnack(snack);
		s.sim.MakeAllEnemiesReact(2f);
		// An eaten snack ignores the react call. After 10.6 seconds it is back with its evasion
		// enabled.
		Assert.Equal(0f, Get<float>(snack.GetComponent<EnemyEvasiveBehavior>(), "fleeUntil"));
		s.Wait(10.6f);
		Assert.True(snack.GetComponent<EnemyEvasiveBehavior>().enabled);
	}
}

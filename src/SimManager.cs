/*
 * Keeps the player's health, energy, water, experience and level, drives the target panel, and
 * runs the family, the creature pool and the places. Other scripts reach it through the static
 * instance and report hits, meals, kills and entered zones; it answers by calling back into
 * PlayerController, the companions and the widgets. Energy and water drain each frame while Run or
 * StartAttack3 has set them going. Respawn, den rest and creature hand-out wait through Invoke by
 * method name.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The game's manager: the player's health, energy, water, experience and level, the target panel,
/// the family, the creature pools, the grass and the places.
/// </summary>
public class SimManager : MonoBehaviour {

	/// <summary>
	/// Set in Awake, so callers must not use it before the first Awake; with several managers, the
	/// last one to wake wins.
	/// </summary>
	public static SimManager instance;
	
	//PLAYER
	[SerializeField] private PlayerController player;
	[SerializeField] private Transform spawnPoint;
	[SerializeField] private float respawnDelay = 3.0f;
	/// <summary>
	/// Stops repeat kills from reaching the player until RespawnPlayer clears the flag.
	/// </summary>
	private bool playerDead = false;
	
	//METERS
	[SerializeField] private float maxHealth = 100.0f;
	[SerializeField] private float maxEnergy = 100.0f;
	[SerializeField] private float maxWater = 100.0f;
	[SerializeField] private float treatEnergy = 10.0f;
	[SerializeField] private float grassEnergy = 5.0f;
	[SerializeField] private float enemyEnergy = 30.0f;
	[SerializeField] private float cannonWaterDrain = 10.0f; // Water per second while the cannon fires
	private float curHealth;
	private float curEnergy;
	private float curWater;
	private float runEnergyDrain; // Energy per second while running, 0 when not running
	private bool isShootingCannon = false;
	
	//LEVELS
	[SerializeField] private int experiencePerLevel = 1000;
	private int curExperience;
	private int curLevel = 1;
	
	//UI
	[SerializeField] private UILabel announcementLabel;
	[SerializeField] private GameObject targetPanel;
	[SerializeField] private UILabel targetNameLabel;
	[SerializeField] private UISlider targetHealthSlider;
	[SerializeField] private SkillButton attackButton;
	[SerializeField] private SkillButton attack2Button;
	
	//TARGET AND FAMILY
	public Transform curTarget;
	private List<MateAggressiveScript> family = new List<MateAggressiveScript>();
	private bool isMeetingMate = false;
	
	//POOLS AND WORLD
	[SerializeField] private Transform[] track;
	[SerializeField] private EnemyEvasiveBehavior[] evasiveEnemies;
	[SerializeField] private float creatureReturnDelay = 10.0f;
	private Queue<GameObject> pooledCreatures = new Queue<GameObject>();
	[SerializeField] private float grassRadius = 30.0f;
	[SerializeField] private float denRestTime = 3.0f;
	private bool isInDen = false;
	private int fossilsFound;
	
	//INIT
	void Awake(){
		instance = this;
	}
	
	/// <summary>
	/// The player must already be assigned; the level-1 size and damage are applied here.
	/// </summary>
	void Start(){
		FillMeters();
		player.SetSize(curLevel);
		player.SetAttackDamage(curLevel);
	}
	
	void FillMeters(){
		curHealth = maxHealth;
		curEnergy = maxEnergy;
		curWater = maxWater;
	}
	
	void Update(){
		// Running drains energy and the cannon drains water; each stops its action when empty.
		if(runEnergyDrain > 0.0f){
			// With a drain of 20 a second and 0.02-second frames, 0.4 goes each frame, so a full
			// 100 lasts 250 frames. OutOfEnergy is called again on every frame that energy sits at
			// 0, until StopRunning clears the drain.
			curEnergy = Mathf.Clamp(curEnergy - runEnergyDrain * Time.deltaTime, 0.0f, maxEnergy);
			if(curEnergy <= 0.0f){
				player.OutOfEnergy();
			}
		}
		if(isShootingCannon){
			curWater = Mathf.Clamp(curWater - cannonWaterDrain * Time.deltaTime, 0.0f, maxWater);
			if(curWater <= 0.0f){
				// In the same way, StopAttack3 on the player repeats on each frame while the flag
				// stays set and water is 0.
				player.StopAttack3();
			}
		}
	}
	
	//METERS
	public bool HasEnergy(){
		return curEnergy > 0.0f;
	}
	
	public bool HasWater(){
		return curWater > 0.0f;
	}
	
	public void Run(float energyPerSecond){
		runEnergyDrain = energyPerSecond;
	}
	
	public void StopRunning(){
		runEnergyDrain = 0.0f;
	}
	
	public void StartAttack3(){
		isShootingCannon = true;
	}
	
	public void StopAttack3(){
		isShootingCannon = false;
	}
	
	public void DrinkWater(float amount){
		curWater = Mathf.Clamp(curWater + amount, 0.0f, maxWater);
	}
	
	void AddEnergy(float amount){
		curEnergy = Mathf.Clamp(curEnergy + amount, 0.0f, maxEnergy);
	}
	
	public void EatTreat(){
		AddEnergy(treatEnergy);
	}
	
	public void EatGrass(){
		AddEnergy(grassEnergy);
	}
	
	public void EatEnemy(GameObject corpse){
		AddEnergy(enemyEnergy);
		corpse.SetActive(false);
	}
	
	//SKILL BUTTONS
	public void Attack(float coolTime){
		attackButton.Fire(coolTime);
	}
	
	public void Attack2(float coolTime){
		attack2Button.Fire(coolTime);
	}
	
	//EXPERIENCE
	public void GainExperience(int amount, string text){
		curExperience += amount;
		// The amount is put in front of the text, so 50 and ' XP' make 50 XP; any level
		// announcement below overwrites it.
		MakeAnnouncement(amount + text);
		// One level for each experiencePerLevel gathered.
		while(curExperience >= curLevel * experiencePerLevel){
			curLevel++;
			player.SetSize(curLevel);
			player.SetAttackDamage(curLevel);
			player.LeveledUp();
			player.PlayRoarAnimation();
			foreach(MateAggressiveScript mate in family){
				mate.UpdateStatsForLevel(curLevel);
			}
			MakeAnnouncement("Level " + curLevel + "!");
		}
	}
	
	public void MakeAnnouncement(string text){
		announcementLabel.text = text;
	}
	
	//HEALTH
	public void PlayerHit(int damage){
		// Health of 100 hit for 30 drops to 70; a hit that would go below 0 clamps to 0 and kills.
		curHealth = Mathf.Clamp(curHealth - damage, 0.0f, maxHealth);
		if(curHealth <= 0.0f){
			PlayerKilled();
		}
	}
	
	public void PlayerKilled(){
		if(!playerDead){
			playerDead = true;
			player.PlayerKilled();
			// RespawnPlayer runs respawnDelay seconds later, found by name.
			Invoke("RespawnPlayer", respawnDelay);
		}
	}
	
	void RespawnPlayer(){
		FillMeters();
		player.transform.position = spawnPoint.position;
		player.rigidbody.velocity = Vector3.zero;
		player.ResetState();
		playerDead = false;
	}
	
	//TARGET
	public void UpdateTargetEnemy(GameObject enemy, string enemyName, float healthPercentage){
		// Each hit refreshes the panel and enables the whole family again.
		curTarget = enemy.transform;
		NGUITools.SetActive(targetPanel, true);
		targetNameLabel.text = enemyName;
		targetHealthSlider.sliderValue = healthPercentage;
		// The family joins the fight: each companion takes curTarget when it is enabled.
		foreach(MateAggressiveScript mate in family){
			mate.enabled = true;
		}
	}
	
	public void LoseTarget(bool killed, GameObject from){
		curTarget = null;
		NGUITools.SetActive(targetPanel, false);
		// Only a kill unlocks the player and disables the family; other losses just hide the
		// panel.
		if(killed){
			player.UnlockFromEnemy(from);
			foreach(MateAggressiveScript mate in family){
				mate.enabled = false;
			}
		}
	}
	
	public void MakeAllEnemiesReact(float seconds){
		foreach(EnemyEvasiveBehavior evasive in evasiveEnemies){
			// Pooled creatures are inactive and skipped here, and Flee itself ignores a disabled
			// behavior.
			if(evasive.gameObject.activeSelf){
				evasive.Flee(seconds);
			}
		}
	}
	
	//POOLS
	public void ReturnDinosaur(GameObject dinosaur){
		// The dinosaur must carry EnemyEvasiveBehavior, which is switched back on before pooling.
		dinosaur.GetComponent<EnemyEvasiveBehavior>().enabled = true;
		ReturnCreature(dinosaur);
	}
	
	public void ReturnSnackFish(GameObject fish){
		ReturnCreature(fish);
	}
	
	void ReturnCreature(GameObject creature){
		// Out of the player's mouth and back to the pool, until it is handed out again.
		creature.transform.parent = null;
		creature.collider.enabled = true;
		creature.rigidbody.isKinematic = false;
		creature.SetActive(false);
		pooledCreatures.Enqueue(creature);
		// Each return schedules one hand-out and each hand-out dequeues one creature, so creatures
		// come back in return order, creatureReturnDelay after each return.
		Invoke("HandOutCreature", creatureReturnDelay);
	}
	
	void HandOutCreature(){
		GameObject creature = pooledCreatures.Dequeue();
		EnemyIdleBehavior idle = creature.GetComponent<EnemyIdleBehavior>();
		// A creature without EnemyIdleBehavior must carry FishScript.
		if(idle != null){
			idle.ResetState();
		}
		else{
			creature.GetComponent<FishScript>().ResetState();
		}
		creature.SetActive(true);
	}
	
	public Transform[] GetTrack(){
		return track;
	}
	
	//GRASS
	public void InitialRepositionGrass(GameObject grass){
		RepositionGrass(grass);
	}
	
	public void RepositionGrass(GameObject grass){
		// A random spot within grassRadius of the player, at the patch's own height.
		float angle = Random.Range(0.0f, 360.0f) * Mathf.Deg2Rad;
		float distance = Random.Range(0.0f, grassRadius);
		Vector3 playerPos = player.transform.position;
		grass.transform.position = new Vector3(playerPos.x + Mathf.Cos(angle) * distance, grass.transform.position.y, playerPos.z + Mathf.Sin(angle) * distance);
	}
	
	//PLACES
	public void CollectFossil(GameObject fossil){
		fossil.SetActive(false);
		fossilsFound++;
		MakeAnnouncement("Fossils found: " + fossilsFound);
	}
	
	public void EnteredDen(){
		if(!isInDen){
			isInDen = true;
			player.Sleep();
			// isInDen blocks a second rest until ExitDen; RestInDen refills health and energy but
			// not water.
			Invoke("RestInDen", denRestTime);
		}
	}
	
	void RestInDen(){
		curHealth = maxHealth;
		curEnergy = maxEnergy;
		player.WakeUp();
	}
	
	public void ExitDen(){
		isInDen = false;
	}
	
	public void FoundMate(GameObject mate){
		MateAggressiveScript mateScript = mate.GetComponent<MateAggressiveScript>();
		// isMeetingMate blocks a repeat meeting until LeftMate, and a mate already in the family
		// is never added twice.
		if(!isMeetingMate && !family.Contains(mateScript)){
			isMeetingMate = true;
			family.Add(mateScript);
			// The new member takes the current level's stats at once.
			mateScript.UpdateStatsForLevel(curLevel);
			player.PlayFamilyRoar();
			MakeAnnouncement("A mate joined your family!");
		}
	}
	
	public void LeftMate(){
		isMeetingMate = false;
	}
	
	public void EnteredCave(){
		MakeAnnouncement("Entered a cave");
	}
	
	public void ExitCave(){
		MakeAnnouncement("Left the cave");
	}
}

using UnityEngine;

/// <summary>
/// An enemy the player and the companion fight. It takes bites and hits until its health runs out,
/// then dies and, after a short delay, tells SimManager the target is gone.
/// </summary>
public class EnemyAggressiveScript : MonoBehaviour {

	//ENEMY'S OWN VARIABLES
	public string enemyName;
	public bool canInstaKill = false; // A perfect pounce or a full stack kills it outright
	public bool dead = false;
	[SerializeField] private int maxHealth = 20;
	private int curHealth;
	[SerializeField] private Animation myAnimation;
	[SerializeField] private string hitAnimationName;
	[SerializeField] private string deathAnimationName;
	[SerializeField] private float loseTargetDelay = 1.0f; // The panel shows the kill this long
	
	void OnEnable(){
		curHealth = maxHealth;
		dead = false;
	}
	
	//RETURNS WHETHER THE HIT TOOK HEALTH
	public bool Bitten(int damage, bool isTailHit, bool instaKill, bool isCannonHit){
		if(dead){
			return false;
		}
		
		curHealth = instaKill ? 0 : curHealth - damage;
		myAnimation.CrossFade(hitAnimationName, 0.2f);
		if(curHealth <= 0){
			curHealth = 0;
			dead = true;
			myAnimation.CrossFade(deathAnimationName, 0.2f);
			Invoke("LoseTarget", loseTargetDelay);
		}
		return true;
	}
	
	void LoseTarget(){
		SimManager.instance.LoseTarget(true, gameObject);
	}
	
	public float GetCurHealthPercentage(){
		return (float)curHealth / maxHealth;	
	}
	
	public void StunEnemy(){
		if(!dead){
			rigidbody.velocity = Vector3.zero;
			myAnimation.CrossFade(hitAnimationName, 0.2f);
		}
	}
}

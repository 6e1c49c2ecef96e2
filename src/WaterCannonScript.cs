using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The player's water cannon jet. Enemies inside the jet take a hit at every interval while it fires,
/// with damage that follows the player's level.
/// </summary>
public class WaterCannonScript : MonoBehaviour {

	[SerializeField] private float hitInterval = 0.5f;
	private int damage = 1;
	private List<EnemyAggressiveScript> enemiesInJet = new List<EnemyAggressiveScript>();
	
	public void SetDamage(int level){
		damage = level;
	}
	
	void OnTriggerEnter(Collider colObj){
		EnemyAggressiveScript enemy = colObj.GetComponent<EnemyAggressiveScript>();
		if(enemy != null && !enemiesInJet.Contains(enemy)){
			enemiesInJet.Add(enemy);
			if(enemiesInJet.Count == 1){
				InvokeRepeating("DamageEnemies", hitInterval, hitInterval);
			}
		}
	}
	
	void OnTriggerExit(Collider colObj){
		enemiesInJet.Remove(colObj.GetComponent<EnemyAggressiveScript>());
		if(enemiesInJet.Count == 0){
			CancelInvoke("DamageEnemies");
		}
	}
	
	void DamageEnemies(){
		foreach(EnemyAggressiveScript enemy in enemiesInJet.ToArray()){
			if(enemy.Bitten(damage, false, false, true)){
				SimManager.instance.UpdateTargetEnemy(enemy.gameObject, enemy.enemyName, enemy.GetCurHealthPercentage());
			}
		}
	}
	
	public void StopDamagingEnemies(){
		enemiesInJet.Clear();
		CancelInvoke("DamageEnemies");
	}
}

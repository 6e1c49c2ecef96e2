/*
 * Places this grass through SimManager at start, and repositions it whenever it leaves a
 * SpawnEnabler trigger.
 */
using UnityEngine;

public class GrassMover : MonoBehaviour {
	void Start() {
		SimManager.instance.InitialRepositionGrass(gameObject);
	}

	void OnTriggerExit(Collider colObj) {
		if(colObj.tag == "SpawnEnabler") {
			SimManager.instance.RepositionGrass(gameObject);
		}
	}
}

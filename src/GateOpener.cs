/*
 * Opens a pair of doors or sinks a prison when an object tagged Player enters this trigger,
 * choosing the branch by this object's own tag. The door branch also hides the island and
 * schedules CloseDoors ten seconds later, while EnableTerrain closes the doors quickly and shows
 * the island again whenever it was hidden.
 */
using UnityEngine;

public class GateOpener : MonoBehaviour
{
	//INIT VARIABLES
	[SerializeField] private GameObject doorLeft;
	[SerializeField] private GameObject doorRight;
	[SerializeField] private Vector3 leftOpenPosition;
	[SerializeField] private Vector3 leftClosedPosition;
	[SerializeField] private Vector3 rightOpenPosition;
	[SerializeField] private Vector3 rightClosedPosition;
	[SerializeField] private GameObject islandObject; // DATs THE ISLAND!!1
	[SerializeField] private GameObject prison; // This is the prison we open at the end
	private bool isOpen = false; // Is the prison open?


	void OnTriggerEnter (Collider colObj){
		if(colObj.tag == "Player"){
			// The prison branch runs once, because isOpen stops later entries from sinking the
			// prison another 20 units.
			if(tag == "Prison"){
				if(!isOpen){
					iTween.MoveBy(prison, iTween.Hash("y", -20.0f, "time", 5.0f, "easetype", "linear", "islocal", true));
					audio.Play();
					isOpen = true;
				}
			}
			else{
				isOpen = true;
				//Open the doors
				iTween.MoveTo(doorLeft, iTween.Hash("position", leftOpenPosition, "time", 5.0f, "easetype", "linear", "islocal", true));
				iTween.MoveTo(doorRight, iTween.Hash("position", rightOpenPosition, "time", 5.0f, "easetype", "linear", "islocal", true));
				
				// Cancelling first restarts the ten-second close timer on each entry, so only the
				// latest call stays pending.
				CancelInvoke("CloseDoors");
				Invoke("CloseDoors", 10.0f);
	
				//Dont show the island
				islandObject.SetActive(false);
				//play sound
				audio.Play();
			}
		}
	}
	
	void CloseDoors(){
		//Close the doors
		iTween.MoveTo(doorLeft, iTween.Hash("position", leftClosedPosition, "time", 5.0f, "easetype", "linear", "islocal", true));
		iTween.MoveTo(doorRight, iTween.Hash("position", rightClosedPosition, "time", 5.0f, "easetype", "linear", "islocal", true));
	}

	public void EnableTerrain(){
		// Only the door branch hides the island, so this does nothing unless that branch has run.
		if(!islandObject.activeSelf) {
			iTween.Stop();
			//Close the doors
			iTween.MoveTo(doorLeft, iTween.Hash("position", leftClosedPosition, "time", 0.5f, "easetype", "linear", "islocal", true));
			iTween.MoveTo(doorRight, iTween.Hash("position", rightClosedPosition, "time", 0.5f, "easetype", "linear", "islocal", true));
			
			islandObject.SetActive(true);
		}
	}
}

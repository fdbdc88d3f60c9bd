/*
 * Debug shortcuts that stay only when gameplay cheats are on or on level 0. Number keys from 1 add
 * 50 of the matching resource, and C wipes and saves the profile's properties. Keypad Enter
 * completes the level, and 0 makes Main Camera current and toggles BG Camera off and on.
 */
using UnityEngine;

namespace game{
	public class CLevelCheats : MonoBehaviour {
		public Sprite[] cheatsResources;
		ResourceList addCheatRes;
	
		// Use this for initialization
		void Start () {
			bool isCheat = GameController.isGamePlayCheats || GameController.Current_level_number == 0;
			if (!isCheat) {
				// Destroy takes effect after this frame, so the rest of Start still runs.
				Destroy( this );
			}
			addCheatRes = new ResourceList ();
		}
	
		// Update is called once per frame
		void Update () {
			for (int currentResource = 0; currentResource < cheatsResources.Length; currentResource++) {
				var spriteResource = cheatsResources [currentResource];
				if (Input.GetKeyUp (KeyCode.Alpha1 + currentResource)) {
					addCheatRes.AddResource (spriteResource, 50);
				}
			}
			// Additions from one frame are sent as one batch, and then the batch's positive
			// entries are removed.
			if (!addCheatRes.isEmpy ()) {
				CLevelController.Instance.AddResource (addCheatRes);
				addCheatRes.RemovePositiveValues ();
			}
			if (Input.GetKeyUp (KeyCode.C)) {
				CProfileManager.deleteAllProperty ();
				CProfileManager.saveProfile ();
			}

			if (Input.GetKeyUp (KeyCode.KeypadEnter)) {
				CLevelController.Instance.setLevelComplete ();
			}
			if (Input.GetKeyUp (KeyCode.Alpha0)) {
				Camera.SetupCurrent( GameObject.Find("Main Camera").GetComponent<Camera>() );
				GameObject.Find("BG Camera").GetComponent<Camera>().enabled = false;
				GameObject.Find("BG Camera").GetComponent<Camera>().enabled = true;
			}

		}
	}
}

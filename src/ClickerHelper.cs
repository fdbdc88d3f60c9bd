/*
 * Fills the child Text with the localized text keyed by the parent sprite's name, or hides this
 * object when the parent has no sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using game;

public class ClickerHelper : MonoBehaviour {
	// Use this for initialization

	void Awake () {
		if (GetComponentInParent<SpriteRenderer> ().sprite) {
			GetComponentInChildren<Text> ().text = TextReplaceController.getTextByKey (GetComponentInParent<SpriteRenderer> ().sprite.name);
		} else {
			gameObject.SetActive( false );
		}
	}

}

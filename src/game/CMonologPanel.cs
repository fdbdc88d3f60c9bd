/*
 * Shows localized monolog lines keyed by the level's dialog_key, "Monolog_" and an index, and
 * hides the panel after activeTime seconds. A lookup that returns its own key counts as a missing
 * line. Without a text controller every line counts as missing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game{
	public class CMonologPanel : MonoBehaviour {
		string key = string.Empty;
		int index = 0;
		float timeLeft = 0;
		float activeTime = 5;
		Text text = null;

		void initialise(){
			key = CLevelConfig.Instance.dialog_key + "Monolog_";
			text = gameObject.GetComponentInChildren<Text>();
		}

		public void ShowNextMonolog(){
			index++;
			ShowMonologByIndex (index);
		}

		/// <summary>
		/// Does nothing while a line is showing. When the next index has no text, it wraps to index
		/// 0, which shows only if that key has text.
		/// </summary>
		public void ShowNextMonologCycle()
		{
			if (!text) {
				initialise();
			}
			if (gameObject.activeSelf) 
			{
				return;
			}

			index++;
			string text_key = key + index;
			string result = text_key;
			if (TextReplaceController.isInstance) {
				result = TextReplaceController.getTextByKey (text_key);
			}

			if (result == text_key) {
				index = 0;
				ShowMonologByIndex(0);
				return;
			}

			text.text = result;
			timeLeft = activeTime;
			gameObject.SetActive (true);
		}

		public void ShowMonologByIndex(int i)
		{
			if (!text) {
				initialise();
			}
			string text_key = key + i;
			string result = text_key;
			if (TextReplaceController.isInstance) {
				result = TextReplaceController.getTextByKey (text_key);
			}
			
			if (result == text_key) {
				return;
			}
			
			text.text = result;
			timeLeft = activeTime;
			gameObject.SetActive (true);
		}
		
		// Update is called once per frame
		void Update () 
		{
			// Update runs only while the panel is active, and each show resets the countdown.
			timeLeft -= Time.deltaTime;
			if (timeLeft > 0)
				return;
			gameObject.SetActive (false);
		}
	}
}

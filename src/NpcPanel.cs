/*
 * Shows a paged list of character names on a column of text buttons. The right panel shows the
 * chosen character's sprite, name and text, looked up by the sprite's name plus a suffix. Each
 * page holds as many images as there are text rows. moveGroup pages up or down, and renameAllTexts
 * refills the rows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NpcPanel : MonoBehaviour {
	private static string nameKey = "_name";
	private static string textKey = "_text";
	private static string descriptionKey = "_desc";
	public List<Sprite> NpcImages = new List<Sprite>();
    private int groupIndex = -1; // при загрузке панели листим налево
	private int curentIndex;

	private Text[] Texts;
  private Button ButtoUp;
  private Button ButtonDown;
	public AudioClip BookClip;
	AudioSource audioSource;
	void Start () {
		Transform GroupButton = transform.Find ("Levels");// button prefvbabrs groups children
		Texts = GroupButton.GetComponentsInChildren<Text> ();
    ButtoUp = GroupButton.Find("ButtonUP").GetComponent<Button>();
    ButtonDown = GroupButton.Find("ButtonDown").GetComponent<Button>();

		audioSource =  gameObject.AddComponent<AudioSource>();

		openPageByIndex (0);
		// groupIndex starts at -1, so this moves by +1 to group 0, and that change gets past
		// setGroupIndex's same-index check.
		moveGroup (-groupIndex);
		renameAllTexts ();

	}
	public void SetActivIndexByCurentGroup(int i){
		// Row i of the current page maps to image i + page × rows. With 4 rows, page 1 and row 2,
		// image 6 opens.
		openPageByIndex (i + groupIndex*Texts.Length);
	}
	private void openPageByIndex (int index){
		// Out-of-range indexes are ignored, and no sound plays.
		if (index >= NpcImages.Count || index < 0)
			return;

		game.CSoundManager.StartSound(this, audioSource, BookClip, 0.0f);

		openPage(index);

	}


	private void openPage(int index){
		// Inactive children are included. The first Text gets the name and the second gets the
		// text.
		Text[] texts = transform.Find ("PersRightPanel").GetComponentsInChildren<Text>(true);
		transform.Find ("PersRightPanel").GetComponentInChildren<Image>(true).sprite = NpcImages [index];
		string key = NpcImages [index].name;
		texts [0].text = game.TextReplaceController.getTextByKey (key + nameKey);

		texts [1].text = game.TextReplaceController.getTextByKey (key + textKey);
		

	}
	public void moveGroup(int to){
		int newIndex = groupIndex + to;
		if(newIndex<0){
			return;
		}
		// Only full groups count: 10 images with 4 rows give groups 0 and 1. Group 0 is always
		// shown, even with fewer images than rows.
		if(newIndex > 0 && newIndex>=NpcImages.Count/Texts.Length){
			return;
		}
    ButtoUp.interactable = newIndex > 0;
    // Down stays enabled only while another full page exists.
    ButtonDown.interactable = newIndex + 1 < NpcImages.Count / Texts.Length;
    setGroupIndex(newIndex);
		
	}
	private void setGroupIndex(int index){
		if (index == groupIndex){
			return;
		}
		groupIndex = index;
		renameAllTexts ();



	}
	private void renameAllTexts(){
		int index = groupIndex * Texts.Length;

		int i = 0;

		for(; i < Texts.Length; i++){
			// Rows past the last image are blanked and disabled. With 4 rows, page 1 and 6 images,
			// rows 0–1 show images 4–5 and rows 2–3 are empty. Each Text needs a Button on the
			// same object.
			Texts[i].text = index < NpcImages.Count ? game.TextReplaceController.getTextByKey(NpcImages[index].name + nameKey) : string.Empty;

			Texts[i].GetComponent<Button>().interactable = index < NpcImages.Count;
			index++;
		}
	}
}

/*
 * Drives a panel that shows what an investigation needs and lets the player spend those resources
 * for a reward. Start instantiates the investigation under the panel, fills texts and icons,
 * subscribes to resource count changes and leaves the panel hidden. Each enable pauses time,
 * refreshes counts, colours and the button, and starts a short scale animation that Update
 * advances. NotBaseResText feeds the counter outside the panel and opens the panel once all
 * non-base resources are gathered. InvestigateClick pays, grants the reward and switches to the
 * completed state.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace game{
	public class CInvestigationPanel : MonoBehaviour {
		public CInvestigation PrefrabInvestigation;
		public Text Name;
		public Image Photo;
		public Text MainText;

		public Text ResNameAndCount;
		public Text IncomText;
		public Image IncomImage;
		public Image QuestionMark;

		public Text FinalText;

		public Image[] BaseResImages;
		public Text[] BaseResTexts;
		public Image[] NotBaseResImages;
		public Text questResHolder;

		public Button InvestigateButton;
		public GameObject Rame;

		public AudioClip OpenClip;
		public AudioClip InvistigationComplite;
		AudioSource audioSource;

		Animator questAnimator;

		bool isInvestigated;

		int autoOpen;

		bool isComplite = false;
	
		// Use this for initialization
		void Start () {
			if (isInvestigated) {
				return;
			}

			for (int currentObject = 0; currentObject < transform.childCount; currentObject++) {
				transform.GetChild (currentObject).gameObject.SetActive (true);
			}

			GetComponent<Image> ().enabled = true;

			gameObject.SetActive (false);

			// questAnimator belongs to questResHolder's grandparent, the quest indicator that is
			// hidden whenever there is nothing to investigate.
			questAnimator = questResHolder.transform.parent.parent.GetComponent<Animator>();

			if (PrefrabInvestigation == null) {
				questAnimator.gameObject.SetActive (false);
				return;
			}
			PrefrabInvestigation = Instantiate (PrefrabInvestigation);
			PrefrabInvestigation.transform.SetParent (transform);
			PrefrabInvestigation.LocalizeAllText ();

			Name.text = PrefrabInvestigation.Name;
			MainText.text = PrefrabInvestigation.MainText;
			FinalText.text = PrefrabInvestigation.FinalText;
			FinalText.gameObject.SetActive (false);


			ResNameAndCount.text = PrefrabInvestigation.DarkIncomText;

			int currentImage = 0;
			// Each required unit takes its own slot, so a need of 3 fills three slots with that
			// sprite. Base resources are skipped here, and leftover slots are hidden below.
			foreach (KeyValuePair<Sprite, int> keyvalue in PrefrabInvestigation.NeedRes) {
				if (ResourceList.isBase (keyvalue.Key)) {
					continue;
				}
				for (int currentRes = 0; currentRes < keyvalue.Value; currentRes++) {
					NotBaseResImages [currentImage].sprite = keyvalue.Key;
					currentImage++;
				}
			}

			for (; currentImage < NotBaseResImages.Length; currentImage++) {
				NotBaseResImages [currentImage].gameObject.SetActive (false);
			}

			int baseResCounter = 0;
			// Each base resource with a need above zero gets one slot, in
			// ResourceList.BaseResources order. Its count text is written in OnEnable.
			for (int currentBaseRes = 0; currentBaseRes < ResourceList.BaseResources.Length; currentBaseRes++) {
				var key = ResourceList.BaseResources[currentBaseRes];
				if (PrefrabInvestigation.NeedRes.ContainsKey (key) && PrefrabInvestigation.NeedRes [key] > 0) {
					BaseResImages [baseResCounter].sprite = key;
					baseResCounter++;
				}
			}

			for (; baseResCounter < BaseResImages.Length; baseResCounter++) {
				BaseResImages [baseResCounter].gameObject.SetActive (false);
				BaseResTexts [baseResCounter].gameObject.SetActive (false);
			}

			var isSameSprite = true;
			var firstSprite = NotBaseResImages[0].sprite;

			// Checks the active slots after the first, and the first hidden slot ends the check.
			// If all match, the counter's background image shows that sprite.
			for (int currentImageInQuests = 1; (currentImageInQuests < NotBaseResImages.Length) && NotBaseResImages[currentImageInQuests].gameObject.activeSelf; currentImageInQuests++) {
				isSameSprite &= firstSprite == NotBaseResImages [currentImageInQuests].sprite;
			}

			if (isSameSprite) {
				Image parentImage = questResHolder.gameObject.GetComponentInParent<Image> ();
				parentImage.sprite = firstSprite;
			}

			// darkColor keeps its white default until this line, and OnEnable treats white as not
			// yet set up.
			redColor = questResHolder.color;
			darkColor = IncomImage.color;

			IncomText.text = PrefrabInvestigation.DarkIncomText;

			IncomImage.sprite = PrefrabInvestigation.IncomImage;
			
			Photo.sprite = PrefrabInvestigation.Photo;
			Rame.SetActive(PrefrabInvestigation.isPhoto);
			IncomImage.gameObject.SetActive( ! Rame.activeSelf );

			CLevelController.Instance.OnResourceCountChange.AddListener (rewriteNotBaseResText);
			rewriteNotBaseResText ();

			// OnEnable pauses time, and calling it here fills the texts while the panel is hidden,
			// so openPanel is not run. The saved time scale is then restored.
			var saveScale = Time.timeScale;
			OnEnable ();
			Time.timeScale = saveScale;


			audioSource = gameObject.AddComponent<AudioSource> ();
		}

		Color darkColor = Color.white;
		Color redColor = Color.white;

		public void OnClose(){
			Time.timeScale = 1f;
		}
		
		void OnEnable(){
			// A completed investigation, or none at all, hides both the panel and its quest
			// indicator.
			if (isComplite || (PrefrabInvestigation == null)) {
				gameObject.SetActive (false);
				questResHolder.transform.parent.parent.gameObject.SetActive (false); 
				return;
			}

			if (darkColor == Color.white) {
				return;
			}
			Time.timeScale = 0f;
			if (gameObject.activeSelf) {
				openPanel();
			}

			Debug.Log ("OnEnable");

			var notBaseRes = NotBaseResText ();

			ResNameAndCount.text = PrefrabInvestigation.NeedNotBaseResName + ' ' + notBaseRes;
			ResNameAndCount.color = (notBaseRes[0] < notBaseRes[2]) ? Color.red : Color.black;
			
			int counterImage = 0;
			foreach (var pair in PrefrabInvestigation.NeedRes) {
				if (ResourceList.isBase (pair.Key)) {
					continue;
				}

				var currentObject = CLevelController.Instance.getInventoryObjectCount (pair.Key);
				for( int current = 0; current < pair.Value; current++ ){
					// Owned units are drawn white and missing ones dark, so a need of 3 with 1
					// owned gives white, dark, dark.
					NotBaseResImages [counterImage].color = (current < currentObject) ? Color.white : darkColor;
					counterImage++;
				}
			}

			int baseResCounterImages = 0;
			for (int currentResource = 0; currentResource < ResourceList.BaseResources.Length; currentResource++) {
				var resource = ResourceList.BaseResources [currentResource];

				if (PrefrabInvestigation.NeedRes.ContainsKey (resource) && PrefrabInvestigation.NeedRes [resource] > 0) {
					var currentObject = CLevelController.Instance.getInventoryObjectCount (resource);
					var needObject = PrefrabInvestigation.NeedRes [resource];
					// Owned counts are capped at the need, so owning 7 of 5 shows "5/5" in black.
					currentObject = Mathf.Min (currentObject, needObject);
					BaseResTexts [baseResCounterImages].text = currentObject.ToString () + '/' + needObject.ToString ();
					BaseResTexts [baseResCounterImages].color = (currentObject < needObject) ? Color.red : Color.black;
					baseResCounterImages++;
					} 
			}

			InvestigateButton.interactable = CLevelController.Instance.EnoughResources (PrefrabInvestigation.NeedRes, false);
		}

		void openPanel () {
			CSoundManager.StartSound (this, audioSource, OpenClip, 0f);

			// Scale follows a·t² + b·t + 1 from t = -1/3 up to 0. It starts at 1 + f2 (about
			// 0.985), equals 1 + f1 (about 1.01) at t = -1/6 and ends at exactly 1.
			t = -1f / 3f;
			float f1 = 0.00999999f;
			float f2 = -0.014999986f;
			float c = (f1 * 4) - f2;
			a = (f2 - c) / (t * t);
			b = (c/t);
		}

		private float a, b, t;
		// Update is called once per frame
		void Update () {
			if (t >= 0) {
				return;
			}

			float result = (((a)*(t))+b)*t+1;
			transform.localScale = Vector3.one * result;

			// fixedDeltaTime is not scaled by Time.timeScale, so the animation advances while
			// OnEnable holds time at zero.
			t += Time.fixedDeltaTime;
			if( t < 0 ){
				return;
			}
			transform.localScale = Vector3.one;
		}

		public void InvestigateClick(){
			if (isInvestigated) {
				return;
			}
			// When the resources fall short, nothing changes.
			if (!CLevelController.Instance.EnoughAndConsiderPrice (PrefrabInvestigation.NeedRes)) {
				return;
			}

			CSoundManager.StartSound (this, audioSource, InvistigationComplite, 0f);
			isInvestigated = true;
			var rewards = new ResourceList ();
			rewards.Add (PrefrabInvestigation.Incom, 1);
			CLevelController.Instance.AddResource (rewards);

			InvestigateButton.gameObject.SetActive (false);
			IncomImage.color = Color.white;
			IncomText.text = PrefrabInvestigation.BrightIncomText;
			FinalText.gameObject.SetActive (true);
			QuestionMark.gameObject.SetActive (false);
			IncomImage.gameObject.SetActive (true);
			Rame.SetActive (false);
			questResHolder.transform.parent.parent.gameObject.SetActive (false); 
			// With isComplite set, every later enable hides the panel.
			isComplite = true; 
		}

		string NotBaseResText(){
			var currentCount = 0;
			var needCount = 0;
			foreach (var pair in PrefrabInvestigation.NeedRes) {
				if (ResourceList.isBase (pair.Key)) {
					continue;
				}
				var currentObject = CLevelController.Instance.getInventoryObjectCount (pair.Key);

				// Each resource counts at most its need. Needs {A: 2, B: 3} with 5 A and 1 B owned
				// give 2 + 1 = 3, shown as "3/5". With no non-base needs both sums are 0, which
				// counts as gathered.
				currentCount += ( (currentObject < pair.Value) ? currentObject : pair.Value );
				needCount += pair.Value;
			}
			if (currentCount == needCount) {
				questAnimator.Play ("brightAndNormal");

				// autoOpen limits the automatic opening to the first time the needs are met.
				if(autoOpen <= 0){
					autoOpen++;
					// Activating runs OnEnable itself; an already active panel is refreshed by hand.
					if (gameObject.activeSelf)
						OnEnable();
					else
						gameObject.SetActive(true);
				}

			} else {
				questAnimator.Play ("empty");
			}
			return currentCount.ToString () + '/' + needCount.ToString ();
		}

		void rewriteNotBaseResText(){
			questResHolder.text = NotBaseResText ();
		}

		/// <summary>
		/// Clicking the panel closes it and resumes time.
		/// </summary>
		void OnMouseUp(){
			gameObject.SetActive (false);
			Time.timeScale = 1f;
		}
	}

}

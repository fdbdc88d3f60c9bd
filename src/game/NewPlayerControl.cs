/*
 * Runs the player-profile panel. It reads saved names from keys PlayerName0, PlayerName1 and so
 * on, deletes profiles that fail CProfileManager.checkProfile, writes the rest back as a list with
 * no gaps and shows them in textFields. activeIndex marks the highlighted row that select, delete
 * and click act on. Loading a profile also applies the cursor, volume and difficulty settings. The
 * key last_player_name remembers the chosen profile; holding defaultValue there means no profile
 * exists, which opens the create panel.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
namespace game{
public class NewPlayerControl : MonoBehaviour {
	public List<Text> textFields;
	public CMainMenuScene main;

	public Panel deletePanel;
	public Panel createPanel;
	public Button createPanelCanselButton;
	public Button createPanelOkButton;
	public Panel mesagePanel;
	public InputField inputField;
	public Text messageField;
	public List<Toggle> modeButtons;

	/// <summary>
	/// Null until Start loads it. OnEnable runs before Start on first activation, hence its null
	/// check.
	/// </summary>
	private List<string> playersNames;

	/// <summary>
	/// Can equal playersNames.Count when no name is highlighted, which is why the actions check it
	/// against the count.
	/// </summary>
	private int activeIndex = 0;
	public Text playerNameOnButton;

	string key = "PlayerName";

	/// <summary>
	/// textFields needs at least this many entries, since fillPlayersName writes one field per
	/// name.
	/// </summary>
	int maxPlayerCount = 6;

	 private Panel self;

	 string defaultValue = "%#$!";

	void OnEnable(){
		self = GetComponent<Panel>();

		inputField.text = string.Empty;

		// Reopening the panel re-highlights the last used profile and refreshes the create button.
		string lastProfileName = CProfileManager.GetString("last_player_name",string.Empty);
		if(playersNames!=null){
			findActiveIndex(lastProfileName);
			
			var createButton = transform.Find("Buttons").Find("Create_button").GetComponent<Button>();
			createButton.interactable = playersNames.Count < maxPlayerCount;

		}

	}
	void Start () {
		Panel panelScript = gameObject.GetComponent<Panel>();

		panelScript.Open();


	

		loadPlayersName();

		string UserNameAcceptedChars = TextReplaceController.getTextByKey("UserNameAcceptedChars");

		inputField.onValidateInput += delegate(string input, int charIndex, char addedChar) { 
			if(addedChar == 'l')
				addedChar = 'I';
			return UserNameAcceptedChars.IndexOf(addedChar) >= 0 ? addedChar : '\0'; 
			
		};

		this.transform.localPosition = new Vector3();

		string activeProfileName = CProfileManager.GetString("last_player_name",defaultValue);
	
		bool correctProfile = safetyLoadProfile(activeProfileName);


		// Loads the highlighted profile again and keeps the panel open.
		if(playersNames.Count>0){
			selectActivePlayer(false);
		}

		// The panel closes by itself only when a valid profile loaded and this is the current
		// panel.
		if(correctProfile && panelScript.isCurent){
				panelScript.Close();
		}
		reloadPlayerName();

	}


	void OnDisable(){
	}
	public void reloadPlayerName(){
		string name = CProfileManager.getCurrentProfileName();
		// With no profiles, the welcome text gets an empty name.
		if(playersNames.Count <=0)
			name = string.Empty;

		playerNameOnButton.text = TextReplaceController.getTextWithParameter("MainMenu_WelcomeTxt",name);
	}


	/// <summary>
	/// Loads the profile, then applies cursor mode, highlight, volumes and difficulty toggles
	/// whether or not the load worked. Volumes are stored as percentages, so 75 becomes 0.75.
	/// Returns whether the load worked.
	/// </summary>
	private bool safetyLoadProfile(string profileName){
		bool result =tryLoadProfile(profileName);
		GameController.setSystemCursor(CProfileManager.getCommonProperty("isSystemCursor") == 1);
		if(defaultValue == profileName){
			mesagePanel.Close();
			activateCreatePanel(true);
		}

			

		findActiveIndex (profileName);

		// findActiveIndex leaves the index at Count when the name is missing, so fall back to the
		// first row.
		if(activeIndex >= playersNames.Count){
			setActiveIndex (0);
		}
		game.CSoundManager.setMusicVolume(CProfileManager.getCommonProperty("music_volume")/100f);
		game.CSoundManager.setSoundVolume(CProfileManager.getCommonProperty("sound_volume")/100f);



		setActivModeButtons((int)CProfileManager.CurrentProfileDifficulty);
		return result;
	}

	private void loadPlayersName(){
		playersNames = new List<string>();
		StringBuilder broken_profile_names = new StringBuilder();
		int broken_profiles_counter =0;
		// Stops at the first missing key, so names must sit under consecutive keys starting at 0.
		for(int i =0; CProfileManager.HasKey(key+i);i++){
			string name =  CProfileManager.GetString(key+i,string.Empty);

			if(CProfileManager.checkProfile(name)==READ_PROFILE_RESULT.READ_SUCCESS){
				playersNames.Add(name);
			}else{
				
				broken_profiles_counter+=1;
				broken_profile_names.Append(", ");
				broken_profile_names.Append(name);
				CProfileManager.deleteProfile(name);
			}
		}
		if(broken_profiles_counter != 0){
			// Drops the leading separator: ", a, b" becomes "a, b".
			broken_profile_names.Remove(0,2);
			string messageText = broken_profiles_counter>1?"ErrorSaveGameMessageSeveral":"ErrorSaveGameMessageSingle";		
			activateMessagePanel(messageText,broken_profile_names.ToString());
		}

		if(activeIndex >= playersNames.Count && activeIndex > 0){
			setActiveIndex(playersNames.Count -1);
		}
		if (activeIndex < 0) {
			activeIndex = 0;
		}

		// Rewrites the keys without the gaps left by removed names.
		fillPlayersName ();

		var createButton = transform.Find("Buttons").Find("Create_button").GetComponent<Button>();
		createButton.interactable = playersNames.Count < maxPlayerCount;


	}

	/// <summary>
	/// A missing name highlights the first empty row, index Count. setActiveIndex ignores that
	/// index once it reaches textFields.Count.
	/// </summary>
	private void findActiveIndex(string searchName){
		for (int i =0; i<playersNames.Count;i++) {
			if(playersNames[i] == searchName){
				setActiveIndex(i);
				return;
			}
		}
		setActiveIndex (playersNames.Count);
	}

	private void setActiveIndex(int index){
		if(index >= textFields.Count){
			return;
		}

		// The highlight is the Image on the text's parent, and only one row shows it.
		textFields[activeIndex].transform.parent.GetComponent<Image>().enabled = false;
		activeIndex = index;
		textFields[activeIndex].transform.parent.GetComponent<Image>().enabled = true;
	}

	private void fillPlayersName(){
		for(int i =0; i<playersNames.Count;i++){
			// Keys past textFields.Count are never touched.
			CProfileManager.DeleteKey(key+i);
			textFields[i].text = playersNames[i];
			CProfileManager.SetString(key+i,playersNames[i]);
		}
		for(int i = playersNames.Count; i< textFields.Count;i++){
			CProfileManager.DeleteKey(key+i);
			textFields[i].text = string.Empty;
		}
		CProfileManager.saveProfile();
	}

	void OnMouseDown(){
		//this hack help to us to see whathen panel is open
		if(!self.isCurent){
			return;
		}
		Vector3 clickWorldPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		// Rows are evenly spaced. With the first row at y 4, the last at -1 and 6 fields, spacing
		// is 1; a click at y 2.2 gives (4.5 − 2.2)/1 = 2.3, which is row 2.
		float spaceBettwin = (textFields[0].transform.position.y - textFields[textFields.Count-1].transform.position.y)/(textFields.Count-1);
		int selectIndex = (int)(((textFields[0].transform.position.y + spaceBettwin/2) - clickWorldPosition.y)/spaceBettwin);
		if(selectIndex < 0)
			selectIndex = 0;
		// A click below the names selects the last name.
		if(selectIndex >= playersNames.Count){
			selectIndex = playersNames.Count-1;
		}

		setActiveIndex(selectIndex);
	}


	public void activateCreatePanelIfNeeded(){
		activateCreatePanel(playersNames.Count<=0);
	}



	public void activateCreatePanel(bool isActivate){
		if(isActivate){
			createPanel.Open();
			inputField.text = string.Empty;
			inputField.ActivateInputField();
			// With no profiles, the cancel button is off and Esc is ignored, so a profile must be
			// created.
			createPanelCanselButton.interactable = playersNames.Count >0;
			Panel.isIgnorEsc = playersNames.Count <=0;
			OnTextChange();
		}
		else{
			Panel.isIgnorEsc = false;
			createPanel.Close();
		}
	}

	public void OnTextChange(){
		createPanelOkButton.interactable = inputField.text.Length > 0;
		//Anti-copy
		for(int i = 0; i<playersNames.Count;i++){
			if(playersNames[i].ToLower() == inputField.text.ToLower()){
				createPanelOkButton.interactable = false;
			}
		}
	}

	public void createNewPlayer(){
		bool isFirstCreatedProfile = defaultValue == CProfileManager.GetString("last_player_name",defaultValue);

		string createName = inputField.text;
		if(createName == string.Empty){
			return;
		}

		// Exact match here; OnTextChange already blocks names that match when case is ignored.
		foreach (string playerName in playersNames) {
			if(playerName == createName){
				return;
			}
		}
		
		if(playersNames.Count < maxPlayerCount){
			// Highlights the row the new name is about to fill.
			setActiveIndex(playersNames.Count);
			playersNames.Add(createName);
			fillPlayersName();
			// The name list is saved before the profile is created. last_player_name is set so
			// selectActivePlayer loads the new profile.
			CProfileManager.createProfile(createName);
			CProfileManager.SetString("last_player_name",createName);
			selectActivePlayer(false);
		}
		// Runs even when the list is full and nothing was added.
		activateCreatePanel(false);

		var createButton = transform.Find("Buttons").Find("Create_button").GetComponent<Button>();
		createButton.interactable = playersNames.Count < maxPlayerCount;

		inputField.text = string.Empty;
		
	}
	public void deleteActivePlayer(){
		if(activeIndex >= playersNames.Count){
			return;
		}

		string deleteName = playersNames[activeIndex];
		playersNames.RemoveAt(activeIndex);

		// Removing the last row moves the highlight up one.
		if(activeIndex >= playersNames.Count && activeIndex > 0){
			setActiveIndex(activeIndex-1);
		}
		fillPlayersName();
		CProfileManager.deleteProfile(deleteName);
		if(playersNames.Count>0){
			selectActivePlayer(false);
			var createButton = transform.Find("Buttons").Find("Create_button").GetComponent<Button>();
			createButton.interactable = playersNames.Count < maxPlayerCount;
		}else{
			// Storing defaultValue marks that no profile exists.
			CProfileManager.SetString("last_player_name",defaultValue);
			playerNameOnButton.text = string.Empty;
			activateCreatePanel(true);
		}

	}
	public void selectActivePlayer(bool need_close_panel = true){
		if(activeIndex >= playersNames.Count){
			return;
		}

		string selectName = playersNames[activeIndex];
		// A profile that fails to load is removed. deleteActivePlayer then tries the next
		// highlighted one, so the two methods repeat until one loads or the list is empty.
		if(!safetyLoadProfile(selectName)){
			deleteActivePlayer();
		}


		if(need_close_panel){
			GetComponent<Panel>().Close();
		}

		//reload name on title screen button
		reloadPlayerName();
	}

	public void closePanel(){
		GetComponent<Panel>().Close();
	}

	public void activateMessagePanel(string mesage,string param = ""){
		mesagePanel.Open();
		if(param == string.Empty)
			messageField.text = game.TextReplaceController.getTextByKey(mesage);
		else
			messageField.text = game.TextReplaceController.getTextWithParameter(mesage,param);
	}




	bool tryLoadProfile(string name){
		// A missing file or a hash mismatch deletes the profile and forgets the last name.
		// Success, or any other result, saves the profile and remembers it.
		switch (CProfileManager.loadProfile(name)) {
		case READ_PROFILE_RESULT.FILE_NOT_FOUND:
		case READ_PROFILE_RESULT.HASH_DOES_NOT_MATCH:
			CProfileManager.deleteProfile (name);
			CProfileManager.DeleteKey ("last_player_name");
			return false;
		case READ_PROFILE_RESULT.READ_SUCCESS:
		default:
			CProfileManager.saveProfile ();
			CProfileManager.SetString ("last_player_name", name);
			return true;
		}


	}

	/// <summary>
	/// While true, both difficulty setters return at once, so toggle changes made inside
	/// setActivModeButtons cannot write difficulty back through them.
	/// </summary>
	bool flagNotReSetDifficulty = false;

	public void SetActivModeButttonsCurentDifficulty(){
		setActivModeButtons((int)CProfileManager.CurrentProfileDifficulty);

	}


	void setActivModeButtons(int index){
		flagNotReSetDifficulty = true;
		// index must be within modeButtons. The chosen toggle turns on before the others turn off.
		modeButtons[index].isOn = true;
		for(int i =0; i<modeButtons.Count;i++){
			if(index == i){
				continue;
			}
			modeButtons[i].isOn = false;
		}
		flagNotReSetDifficulty = false;


	}
	public void reSetDifficulty(int difficulty){
		if(flagNotReSetDifficulty){
			return;
		}
			
		// The int is cast straight to DIFFICULTY_NAMES and saved at once.
		CProfileManager.CurrentProfileDifficulty = (DIFFICULTY_NAMES)difficulty;
		CProfileManager.saveProfile ();
	}



	public void reSetDifficultyByButtons(){
		if(flagNotReSetDifficulty){
			return;
		}

		// Uses the first toggle that is on, or 0 if none is.
		int index = 0;
		for(int i =0; i<modeButtons.Count;i++){
			if(!modeButtons[i].isOn){
				continue;
			}
			index = i;
			break;
		}
		CProfileManager.CurrentProfileDifficulty = (DIFFICULTY_NAMES)index;
		CProfileManager.saveProfile ();


	}
}

}

/*
 * Handles main-menu buttons. The campaign buttons set GameController.Current_level_number to the
 * campaign's first level number, 1 for standard and 1001 for collection, then load MapScene. The
 * collection stays locked, and shows a closed panel instead, until the profile's level61_medal
 * property is positive or gameplay cheats are on. The diary button records MainMenuScene as the
 * scene to return to before loading AllCartoon. Escape closes the current panel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
	public class CMainMenuScene : MonoBehaviour
	{
		public Text playerName;

		bool first_play_press = false;

		[SerializeField]
		private Panel collection_close_panel;

		[SerializeField]
		private Panel game_mode_panel;

		void Start()
		{
		}

		void reloadPlayerName()
		{
			string name = CProfileManager.getCurrentProfileName();
			playerName.text = TextReplaceController.getTextWithParameter<string>("MainMenu_WelcomeTxt", name);
		}

		private void Update()
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				Panel.CloseCurentPanel();
			}
		}

		public void quitGame()                       // нажатие на кпонопку выхода из игры  
		{
			Application.Quit();
		}

		public void moveToMapSceneCollection()
		{
			// A medal value of 0 or below means locked; the level number is left unchanged and no
			// scene loads.
			int medal = CProfileManager.getProperty("level61_medal");
			if (medal <= 0 && !GameController.isGamePlayCheats)
			{
				collection_close_panel.Open();
				return;
			}

			// 1001 falls in CLevelsConfig's collector range, where it reads slot 1 of the
			// collector table.
			GameController.Current_level_number = 1001;
			moveToMapScene();
		}

		public void moveToMapSceneStandart()       // нажатие на кнопку StandartCampaing переход на стандатный карту
		{
			GameController.Current_level_number = 1;
			moveToMapScene();
		}

		public void moveToMapScene()
		{
			CSceneManager.Instance.moveToScene("MapScene", false);
		}

		public void moveToAllCartoonScene()       // нажатие на кнопку  RIAD THE DIARY переход на сцену с комиксом
		{
			// Stored in the profile before the scene change so the cartoon scene knows where to go
			// back to.
			CProfileManager.SetString("AfterCartooneScene", "MainMenuScene");
			CSceneManager.Instance.moveToScene("AllCartoon", false);
		}
	}
}

/*
 * Per-level settings component: upgrade caps per resource, start resources, objectives, skills,
 * music, dialog art and the starting worker count. Awake publishes the component as the static
 * Instance, which other scripts read for upgrade caps. The static Gold_time and diaryPage
 * properties do not use this component's own fields. They pass the current level number to the
 * persistent CLevelsConfig, and they fall back to 550 seconds or an empty page when that object is
 * absent.
 */
using UnityEngine;
using UnityEngine.Events;

namespace game
{

	public class CLevelConfig : MonoBehaviour
	{
		[Header ("Upgrade")]
		public int food_upgrade_count;

		public int stone_upgrade_count;
		public int wood_upgrade_count;
		public int gold_upgrade_count;
		public int mana_upgrade_count;


		[Header ("Resource")]
		public ResourceList start_resorce;

		[Header ("Objectives")]
		public System.Collections.Generic.List<CObective> objectives;

		[HideInInspector]
		public System.Collections.Generic.List<CCraftConfig> craft_objects;

		[Header ("Skills")]
		public System.Collections.Generic.List<Skill> skills;

		[Header ("MUSIC")]
		public LEVEL_MUSIC_TYPE music;


		public bool dialog_left_first = true;
		[Header ("Level Timing")]
		float gold_time = 180; // Колличество секунд на 3 звездочку

		[Header ("Worker count")]
		public int max_worker_count = 2; // Колличество рабочих людей при запуске

		[Header ("Dialog")]
		public Sprite[] DialogSprites;

		public Sprite[] DialogImage;

		public string dialog_key;

		[Header ("CARTOON")]
		public string next_cartoon = string.Empty;

        [Header("End Level")]
        public UnityEvent EndLevelEvent;

		/// <summary>
		/// Assigned in Awake with no duplicate check, so it refers to whichever CLevelConfig awoke
		/// last.
		/// </summary>
		public static CLevelConfig Instance { get; private set; }

		public static float Gold_time {
			get {
				
				// Unity's Object bool test is false when the singleton was never created or has
				// been destroyed.
				if (!CLevelsConfig.Instance) {
					return 550f;
				}

				DIFFICULTY_NAMES currentDifferm = CProfileManager.CurrentProfileDifficulty;
				// The profile difficulty chooses between the normal and HARD tables, and the level
				// number chooses the table and the index inside it.
				return CLevelsConfig.Instance.getGoldTime(GameController.Current_level_number, currentDifferm);
			}
		}

		public static DiaryPage diaryPage {
			get {

				if (!CLevelsConfig.Instance) {
					return new DiaryPage ();
				}

				return CLevelsConfig.Instance.getDiaryPage (GameController.Current_level_number);
			}
		}

		void Awake() {
			Instance = this;
		}

		/// <summary>
		/// The worker cap is derived rather than stored: with the default max_worker_count of 2 it
		/// reports 1 upgrade. Any type not listed returns 0.
		/// </summary>
		public int GetUprgadeCountByType(E_UPGRADE_TYPE type) {
			switch (type) {
			case E_UPGRADE_TYPE.E_FOOD_UPGRADE:
				return food_upgrade_count;
			case E_UPGRADE_TYPE.E_STONE_UPGRADE:
				return stone_upgrade_count;
			case E_UPGRADE_TYPE.E_WOOD_UPGRADE:
				return wood_upgrade_count;
			case E_UPGRADE_TYPE.E_GOLD_UPGRADE:
				return gold_upgrade_count;
			case E_UPGRADE_TYPE.E_MANA_UPGRADE:
				return mana_upgrade_count;
			case E_UPGRADE_TYPE.E_WORKER_UPGRADE:
				return max_worker_count - 1;
			}

			return 0;
		}

		/// <summary>
		/// Only the five resource counts can be written; E_WORKER_UPGRADE and any other type fall
		/// through, and max_worker_count is left unchanged.
		/// </summary>
		public void SetUprgadeCountByType(E_UPGRADE_TYPE type, int value) {
			switch (type) {
			case E_UPGRADE_TYPE.E_FOOD_UPGRADE:
				food_upgrade_count = value;
				break;
			case E_UPGRADE_TYPE.E_STONE_UPGRADE:
				stone_upgrade_count = value;
				break;
			case E_UPGRADE_TYPE.E_WOOD_UPGRADE:
				wood_upgrade_count = value;
				break;
			case E_UPGRADE_TYPE.E_GOLD_UPGRADE:
				gold_upgrade_count = value;
				break;
			case E_UPGRADE_TYPE.E_MANA_UPGRADE:
				mana_upgrade_count = value;
				break;
			}
		}

		[System.Serializable]
		public class Skill
		{
			public E_SKILL_TYPE skill;
			public int needTime = 40;

			public Skill()
			{
			}

			public Skill(E_SKILL_TYPE _skill, int _needTime)
			{
				skill = _skill;
				needTime = _needTime;
			}
		}
	}
}

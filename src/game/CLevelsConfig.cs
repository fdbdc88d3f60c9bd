/*
 * Persistent singleton holding the star-time tables per campaign kind and difficulty, plus hero
 * sprites for diary pages. Awake keeps the first instance across scene loads and destroys later
 * copies. It then refills the two main-campaign tables from hardcoded values, while the extra and
 * collector tables keep their inspector contents. getGoldTime maps a level number to a table and
 * an index, and getDiaryPage builds a page from the sprite at the level's index. CLevelConfig's
 * static properties call both methods.
 */
using System.Collections.Generic;
using UnityEngine;

namespace game
{

	public class CLevelsConfig : MonoBehaviour
	{

		/// <summary>
		/// A public static field rather than a property, so it can be written from outside as well
		/// as from Awake.
		/// </summary>
		static public CLevelsConfig Instance;

		/// <summary>
		/// Each gold-time list is indexed by level % 100, so slot n serves the level whose number
		/// ends in n.
		/// </summary>
		public List<float> LevelsGoldTime;
		public List<float> ExtraLevelsGoldTime;
		public List<float> CollectorGoldTime;

		/// <summary>
		/// These HARD tables are used only when the difficulty is HARD, and every other difficulty
		/// reads the lists above.
		/// </summary>
		public List<float> HardLevelsGoldTime;
		public List<float> HardExtraLevelsGoldTime;
		public List<float> HardCollectorGoldTime;


		/// <summary>
		/// Indexed by the full level number, not by level % 100, so a level such as 1001 needs at
		/// least 1002 sprites to get a page.
		/// </summary>
		public List<Sprite> HeroSprites;


		void Awake()
		{
			// Return after Destroy so that the copy does not overwrite Instance or rebuild the
			// tables before it is removed.
			if (Instance != null && Instance != this)
			{
				Destroy(gameObject);
				return;
			}

			Instance = this;
			// The original survives scene loads, while copies that arrive with later scenes are
			// destroyed by the check above.
			DontDestroyOnLoad(gameObject);

			addAll();
		}


		/// <summary>
		/// Clear runs first so each level's value lands at the index equal to its level number,
		/// whatever the inspector held. Only the normal and hard main lists are rebuilt here.
		/// </summary>
		private void addAll()
		{
			LevelsGoldTime.Clear();
			// Slot 0 is filled with 0 so that level n reads entry n directly.
			LevelsGoldTime.Add(0);                    // 0
			LevelsGoldTime.Add(240);                    // 1
			LevelsGoldTime.Add(240);                    // 2
			LevelsGoldTime.Add(290);                    // 3
			LevelsGoldTime.Add(280);                    // 4
			LevelsGoldTime.Add(310);                    // 5
			LevelsGoldTime.Add(320);                    // 6
			LevelsGoldTime.Add(490);                    // 7
			LevelsGoldTime.Add(310);                    // 8
			LevelsGoldTime.Add(370);                    // 9
			LevelsGoldTime.Add(440);                    // 10
			LevelsGoldTime.Add(390);                    // 11
			LevelsGoldTime.Add(360);                    // 12
			LevelsGoldTime.Add(380);                    // 13
			LevelsGoldTime.Add(350);                    // 14
			LevelsGoldTime.Add(355);                    // 15
			LevelsGoldTime.Add(320);                    // 16
			LevelsGoldTime.Add(410);                    // 17
			LevelsGoldTime.Add(355);                    // 18
			LevelsGoldTime.Add(430);                    // 19
			LevelsGoldTime.Add(510);                    // 20
			LevelsGoldTime.Add(365);                    // 21
			LevelsGoldTime.Add(355);                    // 22
			LevelsGoldTime.Add(340);                    // 23
			LevelsGoldTime.Add(460);                    // 24
			LevelsGoldTime.Add(470);                    // 25
			LevelsGoldTime.Add(390);                    // 26
			LevelsGoldTime.Add(480);                    // 27
			LevelsGoldTime.Add(540);                    // 28
			LevelsGoldTime.Add(520);                    // 29
			LevelsGoldTime.Add(540);                    // 30
			LevelsGoldTime.Add(530);                    // 31
			LevelsGoldTime.Add(420);                    // 32
			LevelsGoldTime.Add(480);                    // 33
			LevelsGoldTime.Add(400);                    // 34
			LevelsGoldTime.Add(410);                    // 35
			LevelsGoldTime.Add(400);                    // 36
			LevelsGoldTime.Add(490);                    // 37
			LevelsGoldTime.Add(560);                    // 38
			LevelsGoldTime.Add(345);                    // 39
			LevelsGoldTime.Add(470);                    // 40
			LevelsGoldTime.Add(540);                    // 41
			LevelsGoldTime.Add(540);                    // 42
			LevelsGoldTime.Add(410);                    // 43
			LevelsGoldTime.Add(490);                    // 44
			LevelsGoldTime.Add(540);                    // 45
			LevelsGoldTime.Add(540);                    // 46
			LevelsGoldTime.Add(540);                    // 47
			LevelsGoldTime.Add(490);                    // 48
			LevelsGoldTime.Add(440);                    // 49
			LevelsGoldTime.Add(420);                    // 50
			LevelsGoldTime.Add(510);                    // 51
			LevelsGoldTime.Add(610);                    // 52



			// Apart from the 0 in slot 0, each hard entry is 40 below the normal entry at the same
			// index: level 7 is 490 normal and 450 hard.
			HardLevelsGoldTime.Clear();
			HardLevelsGoldTime.Add(0);                  // 0
			HardLevelsGoldTime.Add(200);                  // 1
			HardLevelsGoldTime.Add(200);                  // 2
			HardLevelsGoldTime.Add(250);                  // 3
			HardLevelsGoldTime.Add(240);                  // 4
			HardLevelsGoldTime.Add(270);                  // 5
			HardLevelsGoldTime.Add(280);                  // 6
			HardLevelsGoldTime.Add(450);                  // 7
			HardLevelsGoldTime.Add(270);                  // 8
			HardLevelsGoldTime.Add(330);                  // 9
			HardLevelsGoldTime.Add(400);                  // 10
			HardLevelsGoldTime.Add(350);                  // 11
			HardLevelsGoldTime.Add(320);                  // 12
			HardLevelsGoldTime.Add(340);                  // 13
			HardLevelsGoldTime.Add(310);                  // 14
			HardLevelsGoldTime.Add(315);                  // 15
			HardLevelsGoldTime.Add(280);                  // 16
			HardLevelsGoldTime.Add(370);                  // 17
			HardLevelsGoldTime.Add(315);                  // 18
			HardLevelsGoldTime.Add(390);                  // 19
			HardLevelsGoldTime.Add(470);                  // 20
			HardLevelsGoldTime.Add(325);                  // 21
			HardLevelsGoldTime.Add(315);                  // 22
			HardLevelsGoldTime.Add(300);                  // 23
			HardLevelsGoldTime.Add(420);                  // 24
			HardLevelsGoldTime.Add(430);                  // 25
			HardLevelsGoldTime.Add(350);                  // 26
			HardLevelsGoldTime.Add(440);                  // 27
			HardLevelsGoldTime.Add(500);                  // 28
			HardLevelsGoldTime.Add(480);                  // 29
			HardLevelsGoldTime.Add(500);                  // 30
			HardLevelsGoldTime.Add(490);                  // 31
			HardLevelsGoldTime.Add(380);                  // 32
			HardLevelsGoldTime.Add(440);                  // 33
			HardLevelsGoldTime.Add(360);                  // 34
			HardLevelsGoldTime.Add(370);                  // 35
			HardLevelsGoldTime.Add(360);                  // 36
			HardLevelsGoldTime.Add(450);                  // 37
			HardLevelsGoldTime.Add(520);                  // 38
			HardLevelsGoldTime.Add(305);                  // 39
			HardLevelsGoldTime.Add(430);                  // 40
			HardLevelsGoldTime.Add(500);                  // 41
			HardLevelsGoldTime.Add(500);                  // 42
			HardLevelsGoldTime.Add(370);                  // 43
			HardLevelsGoldTime.Add(450);                  // 44
			HardLevelsGoldTime.Add(500);                  // 45
			HardLevelsGoldTime.Add(500);                  // 46
			HardLevelsGoldTime.Add(500);                  // 47
			HardLevelsGoldTime.Add(450);                  // 48
			HardLevelsGoldTime.Add(400);                  // 49
			HardLevelsGoldTime.Add(380);                  // 50
			HardLevelsGoldTime.Add(470);                  // 51
			HardLevelsGoldTime.Add(570);                  // 52
		}

		/// <summary>
		/// The range picks the table and the last two digits pick the slot. Level 7 reads
		/// LevelsGoldTime[7] = 490, level 105 reads ExtraLevelsGoldTime[5], and level 1001 reads
		/// CollectorGoldTime[1]. Levels 105 and 205 therefore share a slot.
		/// </summary>
		public float getGoldTime(int level, DIFFICULTY_NAMES difficulty)
		{
			int index = level % 100;

			if (difficulty == DIFFICULTY_NAMES.HARD)
			{
				if (level < 100)
				{
					return getElementByIndex(HardLevelsGoldTime, index);
				}
				else if (level < 1000)
				{
					return getElementByIndex(HardExtraLevelsGoldTime, index);
				}
				else
				{
					return getElementByIndex(HardCollectorGoldTime, index);
				}
			}
			else
			{
				if (level < 100)
				{
					return getElementByIndex(LevelsGoldTime, index);
				}
				else if (level < 1000)
				{
					return getElementByIndex(ExtraLevelsGoldTime, index);
				}
				else
				{
					return getElementByIndex(CollectorGoldTime, index);
				}
			}
		}

		/// <summary>
		/// A level at or beyond the sprite count gets a page with default fields. Otherwise both
		/// strings come from the sprite name: a sprite named Hero gives Hero_text and Hero_name.
		/// </summary>
		internal DiaryPage getDiaryPage(int current_level_number)
		{
			DiaryPage page = new DiaryPage();

			if (current_level_number >= HeroSprites.Count)
			{
				return page;
			}

			page.Photo = HeroSprites[current_level_number];

			page.MainText = page.Photo.name + "_text";
			page.Name = page.Photo.name + "_name";

			return page;
		}

		/// <summary>
		/// An index past the end yields 0 instead of throwing, so a level with no entry gets a gold
		/// time of 0.
		/// </summary>
		private float getElementByIndex(List<float> list, int i)
		{
			if (i >= list.Count)
			{
				return 0;
			}

			return list[i];
		}
	}
}

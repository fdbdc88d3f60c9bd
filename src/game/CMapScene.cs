/*
 * Sets up the level map and handles its buttons. Start first enables or disables the cartoon
 * buttons. It then lays out the standard levels (from 1) and the extra levels (from 101), giving
 * each button a sprite and medal marks from its saved medal. A level without a medal is playable
 * only when the level named in its activator table has one. Along the way, Start counts completed
 * levels and gold medals, saves the star and extra-level totals when they grow, toggles door
 * images and scrolls to the last playable standard level. The public methods are UI callbacks that
 * start a level, switch scenes or show and hide the info bubble.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class CMapScene : MonoBehaviour
    {
        public AudioClip bonusLevelMove;

        public GameObject bubble;

        public int debug_levels_count = 13;
        public int extra_levels_count = 18;
        public int collections_levels_count = 15;

        public Sprite[] extraSprites = new Sprite[5];
        public Sprite[] starSprites = new Sprite[5];
        int gold_star_count;

        /// <summary>
        /// Scrolled content that holds all level groups. It is found by name in Awake, so an object
        /// named Move must exist in the scene.
        /// </summary>
        RectTransform Move;

        /// <summary>
        /// Last playable level per section (0 standard, 1 extra, 2 collections), holding each
        /// section's count until instantiateButtons finds a playable level.
        /// </summary>
        int[] lastLevels;

        int[] gold_star_for_cap_counts = new int[]{0, 10, 15, 20, 25, 30, 35};
        int[] open_collections_level_map_parts = new int[]{ 0, 0, 1004, 1008, 1012};


        /// <summary>
        /// Entry i is the level whose medal unlocks level i, and index 0 is unused. Entry 1 is 1
        /// itself, so level 1 is always playable; level 5, for example, opens once level 4 has a
        /// medal.
        /// </summary>
        public int[] standartLevelActivators = new int[]{0,
             1,  1,  2,  3,  4,  5,  6,  7,  8,  9, 10,
             11, 12, 13, 14, 15, 16, 17, 18, 19, 20,
            21, 22, 23, 24, 25, 26, 27, 28, 29, 30,
            31, 32, 33, 34, 35, 36, 37, 38, 39, 40,
            41, 42, 43, 44};

        /// <summary>
        /// Same scheme for levels from 101, read at index level - 100: level 101 is always open,
        /// and level 105 needs 104.
        /// </summary>
        public int[] extraLevelActivators = new int[]{0,
            101, 101, 102, 103, 104, 105, 106, 107, 108, 109, 
            110, 111, 112, 113, 114};

        /// <summary>
        /// Same scheme for levels from 1001, read at index level % 100.
        /// </summary>
        public int[] collectionsLevelActivators = new int[]{0,
            1001, 1001, 1002, 1003, 1004, 1005, 1006, 1007, 1008, 1009, 
            1010, 1011, 1012, 1013, 1014};

        void Awake()
        {
            lastLevels = new int[]{debug_levels_count, extra_levels_count, collections_levels_count};
            Move = GameObject.Find("Move").GetComponent<RectTransform>();
        }

        void SetCartoons()
        {
            if(GameController.isMapCheats)
                return;
            int[] cartoonActivators = new int[]{-1, 2, 7, 52};
            // The group is switched on for the lookups because GameObject.Find skips inactive
            // objects, then switched off again.
            GameObject Cartoons = Move.Find("ColectionsLevels").gameObject;
            Cartoons.SetActive(true);
            int i = 1;
            // i is raised between reading the medal and finding the button, so Cartoon (2) follows
            // level 2, Cartoon (3) level 7 and Cartoon (4) level 52; entry 0 is skipped.
            while(i < cartoonActivators.Length)
            {
                int medal = CProfileManager.getProperty("level" + cartoonActivators[i] + "_medal");
                i++;

                GameObject button = GameObject.Find("Cartoon ("+i+")");
                if(button)
                    button.GetComponent<Button>().interactable = (medal > 0);
            }
            Cartoons.SetActive(false);
        }

        void Start()
        {
            Debug.Log("CMapScene Start()");
            gold_star_count = 0;
            bool isCheats = GameController.isMapCheats;
            bool isCollection = GameController.isCollectorMode;

            SetCartoons();

            Transform extraLevelsHolder = Move.Find("ExtraLevels");
            Transform standartLevelsHolder = Move.Find("StandartLevels");
            int done_all_levels_count = instantiateButtons(standartLevelsHolder, debug_levels_count, 0, isCheats, isCollection, starSprites);

            // Only a gain over the stored total is saved, and the award check queues none, so stars
            // are not counted twice on later visits nor at the next level end.
            int added_gold_stars = gold_star_count - CProfileManager.getProperty("ach_stars");
            if(added_gold_stars > 0)
            {
                CProfileManager.setProperty("ach_stars", gold_star_count);
                CInGameAwards.Instance.addProgress("ach_stars", 0);
            }
            // The shift of 100 numbers these buttons from 101, and three-medal levels here still
            // raise gold_star_count after the star total above was saved.
            int done_colections_levels_count = instantiateButtons(extraLevelsHolder, extra_levels_count, 100, isCheats, isCollection, extraSprites);

            GameObject all_done = GameObject.Find("done_all_levels");
            if(all_done)
                all_done.GetComponent<Text>().text = done_all_levels_count + "/" + debug_levels_count;
            
            GameObject all_colections_done = GameObject.Find("done_colections_levels");
            if(all_colections_done)
                all_colections_done.GetComponent<Text>().text = done_colections_levels_count + "/" + extra_levels_count;

            // The collection marker appears in collector mode once the last standard level has a
            // medal and level 1001 has none yet.
            if (CProfileManager.getProperty("level" + debug_levels_count + "_medal") > 0 && CProfileManager.getProperty("level1001_medal") <= 0 && isCollection)
            {
                if(GameObject.Find("collection_mark"))
                    GameObject.Find("collection_mark").GetComponent<Image>().enabled = true;
                if(GameObject.Find("collection_bubble"))
                    GameObject.Find("collection_bubble").SetActive(true);
            }

            int sum_colection_medals = 0;
            // Counts levels 101 to 115 that have any medal; the range follows the activator
            // table's length, not extra_levels_count.
            for(int i = 1; i< extraLevelActivators.Length; i++)
                if(CProfileManager.getProperty("level"+(100 + i)+"_medal")>0) sum_colection_medals++;

            int added_beer = sum_colection_medals - CProfileManager.getProperty("ach_beer");
            if(added_beer > 0)
            {
                CProfileManager.setProperty("ach_beer", sum_colection_medals);
                CInGameAwards.Instance.addProgress("ach_beer", 0);
            }

            // Crack (1) depends on level 17 and Crack (2) on level 46; a medal flips the image's
            // enabled state from its scene setting.
            int[] doors_lvl = { 17, 46};
            for (int k = 0; k < doors_lvl.Length; k++)
            {                
                GameObject door = GameObject.Find("Crack ("+(k+1)+")");
                if(!door)
                    continue;

                Image image = door.GetComponent<Image>();
                if (CProfileManager.getProperty("level" + doors_lvl[k] + "_medal") > 0)
                    image.enabled = !image.enabled;
            }

            //kostyl
            int last_level = lastLevels[0];
            string level_name = "level (" + last_level + ")";
            // Places the map so the last playable standard level sits at the world origin, then
            // clamps the scroll position into 0..1 so the view does not rest past the content
            // edge.
            Vector3 levelPosition = GameObject.Find(level_name).transform.position;
            levelPosition.z = 0;
            Move.position = -levelPosition;

            ScrollRect scrollRect = Move.parent.parent.GetComponent<ScrollRect>();
            Vector2 position = scrollRect.normalizedPosition;
            position = Vector2.Min(Vector2.Max(position, Vector2.zero), Vector2.one);
            scrollRect.normalizedPosition = position;
        }

        int instantiateButtons(Transform LevelsHolder, int level_count, int shift, bool isCheats, bool isCollection, Sprite[] sprites)
        {            
            int done_levels_count = 0;
            int lastLevelToPlay = 0;
            Transform pointer = LevelsHolder.Find("pointer");
            bool isPointed = !pointer;
            for (int i = shift + 1; i <= level_count + shift; i++)
            {
                Transform levelHolder = LevelsHolder.Find("level (" + i + ")");
                if(!levelHolder)
                    continue;

                Button levelButton = levelHolder.GetComponent<Button>();
                if(!levelButton)
                    continue;

                int medal = CProfileManager.getProperty("level" + i + "_medal");
                if(medal > 0)
                    done_levels_count++;
                // An unearned level becomes playable (medal -1) when its activator has a medal or
                // it is its own activator, as level 1 is, and the pointer moves to it. Levels run
                // upward, so lastLevelToPlay ends as the highest playable level.
                if(medal == 0)
                {
                    int previous_level = getPreviousIndex(i);
                    int previous_level_status = CProfileManager.getProperty("level" + previous_level + "_medal");
                    if(previous_level_status > 0 || previous_level == i)
                    {
                        medal = -1;
                        lastLevelToPlay = i;
                        if(pointer)
                        {
                            pointer.position = levelButton.transform.position;
                            isPointed = true;
                        }
                    }
                }
                if(medal == 3)
                    gold_star_count++;

                // A medal still at 0 here means the level is locked: its button is disabled and
                // its dop_ object hidden, unless map cheats are on.
                if(medal == 0 && !isCheats)
                {   
                    GameObject dop = GameObject.Find("dop_" + i);
                    if(dop)
                        dop.SetActive(false);

                    levelButton.interactable = false;
                }

                // Child 0 is skipped. Children 1..3 are the medal marks, and mark z is shown when
                // z <= medal.
                for(int z = 1; z < levelButton.transform.childCount; z++)
                    levelButton.transform.GetChild(z).gameObject.SetActive(z <= medal);
                
                // The sprite index is medal + 1: 0 for playable, 1 for locked, and 2..4 for one to
                // three medals.
                levelButton.GetComponent<Image>().sprite = sprites[medal + 1];
                levelButton.GetComponent<Image>().SetNativeSize();             
                // Sprite.pivot is in pixels, and dividing by the sprite size gives the normalized
                // pivot a RectTransform uses; for example, (50, 0) in a 100×80 sprite becomes
                // (0.5, 0). localPosition is read before and written back after the pivot change
                // so the button stays where it was.
                RectTransform rect = levelButton.GetComponent<RectTransform>();
                Vector3 localPosition = rect.localPosition;
                Vector2 pivot = sprites[medal + 1].pivot;
                pivot.x /= sprites[medal + 1].rect.width;
                pivot.y /= sprites[medal + 1].rect.height;
                rect.pivot = pivot;
                rect.localPosition = localPosition;

                Text numText = levelHolder.GetComponentInChildren<Text>();
                if(!numText)
                    continue;

                numText.text = i.ToString();
                // The number is hidden only on locked buttons.
                numText.gameObject.SetActive(medal != 0);
            }

            if(lastLevelToPlay > 0)
            {
                // Maps a level to its lastLevels section: 7 gives 0, 105 gives 1, and 1003 gives
                // 10, which is clamped to 2.
                int section = lastLevelToPlay / 100;
                section = section > 2 ? 2 : section;
                lastLevels[section] = lastLevelToPlay;
                Debug.Log(section + "  " + lastLevelToPlay);
            }

            return done_levels_count;
        }

        int getPreviousIndex(int i)
        {
            // Picks the activator table by hundreds: 42 reads standartLevelActivators[42], 105
            // reads extraLevelActivators[5], and 1003 reads collectionsLevelActivators[3].
            int hundreds = i/100;
            i %= 100;
            if (hundreds <= 0) return standartLevelActivators[i];
            if (hundreds <= 1) return extraLevelActivators[i];
            return collectionsLevelActivators[i];
        }

        public void moveToGame(Button _button)
        {
            // A button named "level (12)" makes 12 the current level and loads the scene "level_12".
            string sceneName = _button.name.Replace(")", string.Empty).Replace(" (", "_");
            GameController.Current_level_number = int.Parse(sceneName.Substring(sceneName.LastIndexOf('_') + 1));

            CSoundManager.StartButtonSound(bonusLevelMove);
            CSceneManager.Instance.moveToScene(sceneName);
        }
        public void setAfterCartooneScene(string sceneName)
        {
            CProfileManager.SetString("AfterCartooneScene", sceneName);
        }
        public void moveBackToMenu()
        {
            CSceneManager.Instance.moveToScene("MainMenuScene");
        }

        public void showBubble(Button _button)
        {
            // Removes the seven characters "level (" and the closing parenthesis, so "level (105)"
            // gives 105.
            int levelNumber = int.Parse(_button.gameObject.name.Remove(0,7).Replace(")",string.Empty));
            // Locked standard levels get no bubble, while locked levels from 100 up still get one
            // with an unlock hint.
            if(!_button.interactable && levelNumber <100)
                return;
            // No bubble is shown while the left mouse button is held.
            if(Input.GetMouseButton(0))
                return;

            bubble.SetActive(true);

            // Level 7 shows "7" and level 65 shows "5 (A)". Level 105 also shows "5 (A)", because
            // only the suffix test uses the full number.
            string text = levelNumber % 100 > 60 ? (levelNumber - 60).ToString() : (levelNumber %100).ToString();
            if(levelNumber > 60)
                text += " (A)";
            // The unlock hint names the activator from extraLevelActivators, for example 104 for
            // level 105.
            if(!_button.interactable)
                text += TextReplaceController.getTextWithParameter<int>("openAfterLevel",extraLevelActivators[levelNumber % 100]);
            

            Transform bubbleTransform = bubble.transform;
            bubbleTransform.position = _button.GetComponent<Transform>().position;
            Text bubbleText = bubble.GetComponentInChildren<Text>();
            Image bubbleImage = bubble.transform.GetChild(0).GetChild(1).GetComponent<Image>();
            bubbleText.text = text;
            // Below world y 0 the bubble keeps its normal scale. Otherwise it is mirrored
            // vertically, and its text and image get the same -1 scale, which combines with the
            // parent's so they show upright.
            if(bubbleTransform.position.y < 0)
            { 
                bubble.transform.localScale = new Vector3(1f, 1f, 1f);
                bubbleText.transform.localScale = new Vector3(1f, 1f, 1f);
                bubbleImage.transform.localScale = new Vector3(1f, 1f, 1f);
            }
            else
            {
                bubble.transform.localScale = new Vector3(1f, -1f, 1f);
                bubbleText.transform.localScale = new Vector3(1f, -1f, 1f);
                bubbleImage.transform.localScale = new Vector3(1f, -1f, 1f);
            }
            // The puzzle image is shown for levels 4 to 50 that are not multiples of 3. It is gray
            // if that puzzle part is saved and almost invisible otherwise.
            bool isSrcVisible = (levelNumber > 3 && levelNumber < 51 && levelNumber % 3 != 0);
            bubbleImage.gameObject.SetActive(isSrcVisible);

            bubbleImage.color = CProfileManager.getProperty("puzzle_part"+levelNumber) > 0 ? Color.gray:new Color(0.5f, 0.5f, 0.5f, 0.01f);
        }

        public void showNamedBubble(Button _button)
        {
            if(!_button.interactable)
                return;

            bubble.SetActive(true);

            Transform bubbleTransform = bubble.transform;
            Text bubbleText = bubble.GetComponentInChildren<Text>();
            Transform bubbleImage = bubble.GetComponentInChildren<Image>().transform;

            bubbleTransform.position = _button.GetComponent<Transform>().position;
            // Hides the puzzle image slot, which showBubble may have left on.
            bubbleTransform.GetChild(0).GetChild(1).gameObject.SetActive(false);

            // A button named "cartoon (3)" becomes "cartoon_3", giving text key "cartoon" and
            // parameter "3"; the split is at the last underscore.
            string button_name = _button.name.Replace(")", string.Empty).Replace(" (", "_");
            int nameSplitter = button_name.LastIndexOf('_');
            string textName = button_name.Remove(nameSplitter);
            string key = button_name.Remove(0, textName.Length + 1);
            bubbleText.text = TextReplaceController.getTextWithParameter<string>(textName, key);
            bubble.transform.localScale = new Vector3(1f, 1f, 1f);
            bubbleText.transform.localScale = new Vector3(1f, 1f, 1f);
        }

        public void showBubble(string key)
        {
            bubble.SetActive(true);
            // The bubble is centered at the world origin.
            bubble.transform.position = Vector2.zero;

            bubble.GetComponentInChildren<Text>().text = TextReplaceController.getText(key);
        }
        public void showBubbleNamedButton(Button _button)
        {
            if(!_button.interactable)
                return;

            bubble.SetActive(true);

            // Moves the bubble and resets its scale without changing its text.
            bubble.transform.position = _button.GetComponent<Transform>().position;
            Text bubbleText = bubble.GetComponentInChildren<Text>();
            bubble.transform.localScale = new Vector3(1f, 1f, 1f);
            bubbleText.transform.localScale = new Vector3(1f, 1f, 1f);
        }

        public void HideGoldStarBubble()
        {
            var goldStarBubble = GameObject.Find("gold_star_buble");
            goldStarBubble.SetActive(false);
        }

        public void PlayLastLevel()
        {
            int last_level = lastLevels[0];
            string level_name = "level (" + last_level + ")";
            Debug.Log(level_name);

            GameObject level = GameObject.Find(level_name);
            Button levelButton = level.GetComponent<Button>();
            // Invokes the button's click listeners as a real click would, for the level held in
            // lastLevels[0].
            levelButton.onClick.Invoke();
        }

        public void Quit()
        {
            Application.Quit();
        }

        public void hideBubble()
        {
            if(bubble)
                bubble.SetActive(false);
        }
    }
}

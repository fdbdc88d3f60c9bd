/*
 * Runs a mahjong-style matching game. Awake gathers the active chips in each layer, links their
 * grid neighbours, and counts chips per layer, with the last layer playable first. A first click
 * selects a chip, and a second chip of the same type completes both. After each match the board is
 * reshuffled if no open pair is left, play moves down a layer once the current one empties, and
 * the level finishes when every chip is done. Shuffling swaps chip types rather than positions,
 * and tries to give open chips a partner taken from the blocked ones. The controller also handles
 * the pause menu and scene changes.
 */
using System.Collections.Generic;
using UnityEngine;
using game;
using UnityEngine.SceneManagement;
using System.Linq;

namespace Majong
{
    public class MajongController : MonoBehaviour
    {
        public List<GameObject> Layers;
        public int LayerFullWidth;
        public int DifferentChipTypes;

        public GameObject Fireworks;
        public CLevelResult LevelResultPanel;
        public GameObject InGameMenuPanel;

        public bool Pause { get; set; }
        public bool LevelCompleted { get; private set; }

        MajongChip currentChip;

        /// <summary>
        /// All playable chips. ShuffleLayers can retire one and put in a spare from layer 0 in its
        /// place.
        /// </summary>
        List<MajongChip> allChips = new List<MajongChip>(100);

        int chipCount = 0;
        int completeChipCount = 0;
        /// <summary>
        /// Uncompleted chips per layer, indexed the same way as Layers. The current layer moves
        /// down when its entry reaches 0.
        /// </summary>
        int[] layersSize;
        int currentLayer;

        void Awake()
        {
            // Starts paused, so the timer does not count until Pause is cleared.
            Pause = true;
            audioSorce = gameObject.AddComponent<AudioSource>();
            layersSize = new int[Layers.Count];

            // The last layer in the list is played first, and this index only ever decreases.
            currentLayer = Layers.Count - 1;

            for (int layerIndex = 0; layerIndex < Layers.Count; ++layerIndex)
            {
                // Inactive chips are fetched too, which keeps list positions aligned with the
                // grid, but they are skipped as players. Those in layer 0 can later serve as
                // spares.
                var currentChipList = Layers[layerIndex].GetComponentsInChildren<MajongChip>(true);
                for (int indexChip = 0; indexChip < currentChipList.Length; indexChip++)
                {
                    if (!currentChipList[indexChip].transform.gameObject.activeSelf)
                        continue;
                    allChips.Add(currentChipList[indexChip]);
                    layersSize[layerIndex]++;
                    chipCount++;
                    currentChipList[indexChip].Layer = layerIndex;
                    currentChipList[indexChip].Controller = this;
 

                    // Chips are stored row by row, LayerFullWidth to a row. With width 5, index 7
                    // gets left 6, right 8, top 2 and bottom 12. Column 0 gets no left neighbour
                    // and the last column gets no right one.
                    if (indexChip % LayerFullWidth != 0 && currentChipList[indexChip - 1].transform.gameObject.activeSelf)
                    {
                        currentChipList[indexChip].AddNearChip(currentChipList[indexChip - 1], SIDE.LEFT);
                    }
                    if ((indexChip + 1) % LayerFullWidth != 0 && currentChipList[indexChip + 1].transform.gameObject.activeSelf)
                    {
                        currentChipList[indexChip].AddNearChip(currentChipList[indexChip + 1], SIDE.RIGHT);
                    }
                    if (indexChip >= LayerFullWidth && currentChipList[indexChip - LayerFullWidth].transform.gameObject.activeSelf)
                    {
                        currentChipList[indexChip].AddNearChip(currentChipList[indexChip - LayerFullWidth], SIDE.TOP);
                    }
                    if ((indexChip + LayerFullWidth < currentChipList.Length) && currentChipList[indexChip + LayerFullWidth].transform.gameObject.activeSelf)
                    {
                        currentChipList[indexChip].AddNearChip(currentChipList[indexChip + LayerFullWidth], SIDE.BOTTOM);
                    }

                }
            }

            // Each chip is coloured by its layer's position relative to the current layer.
            allChips.ForEach(c => c.UpdateLayerColor(currentLayer, Layers.Count));
        }

        public void ClickOnChip(MajongChip chip)
        {
            // Clicking the selected chip again changes nothing, and it stays selected.
            if (chip == currentChip)
                return;

            if (currentChip == null)
            {
                currentChip = chip;
                currentChip.SetSelected(true);
                return;
            }

            // The click sound plays only on a second chip, whether or not it matches.
            CSoundManager.StartSound(this, audioSorce, ChipClick);

            if (currentChip.Type == chip.Type)
            {
                currentChip.SetCompleted();
                chip.SetCompleted();
                layersSize[currentChip.Layer]--;
                layersSize[chip.Layer]--;
                currentChip = null;
                completeChipCount += 2;

                // If no two open chips share a type after a pair is removed, the board is
                // reshuffled at once.
                if (!CheckResolvability())
                {
                    ShuffleLayers();
                }

                // Only the current layer is checked. When it empties, play moves one layer toward
                // index 0, stopping at 0, and all colours are refreshed.
                if (layersSize[currentLayer] <= 0)
                {
                    currentLayer = currentLayer > 0 ? --currentLayer : 0;
                    allChips.ForEach(c => c.UpdateLayerColor(currentLayer, Layers.Count));
                }

                // chipCount is fixed in Awake. The swap in ShuffleLayers completes one chip
                // without counting it and adds one spare, so the total still matches.
                if (completeChipCount >= chipCount)
                {
                    FinishGame();
                }
            }
            else
            {
                currentChip.SetSelected(false);
                currentChip = chip;
                currentChip.SetSelected(true);
            }
        }
  
        /// <summary>
        /// Returns an index after from_index whose value is 0 or -1. It first tries one random
        /// index in range and, if that one fails, scans upward for the first that qualifies. It
        /// returns -1 when from_index is out of range or nothing qualifies.
        /// </summary>
        int getNextRandonIndex(int[] arr, int from_index)
        {
            if(from_index < 0 || from_index >= arr.Length - 1)
            {
                return -1;
            }

            int last = arr.Length - 1;
            int test_index = Random.Range(from_index + 1, last);
            if (arr[test_index] <= 0 && arr[test_index] > -2)
                return test_index;
            test_index = from_index + 1;
            for (; test_index < arr.Length; test_index++)
            {
                if (arr[test_index] <= 0 && arr[test_index] > -2)
                    return test_index;
            }

            return -1;
        }

        void FinishGame()
        {
            LevelCompleted = true;
            Pause = true;
            // Pause stops the timer immediately, and the result panel appears one second later.
            StartCoroutine(CommonIncludes.doAfterSeconds(1, delegate()
            {
                LevelResultPanel.show();
            }));
        }

        public void ShowInGameMenu(bool show)
        {
            if (LevelCompleted)
                return;
            InGameMenuPanel.SetActive(show);
            // A time scale of 0 freezes the game while the menu is open. Completed levels ignore
            // the call.
            Time.timeScale = show ? 0 : 1;
            Pause = show;
        }

        void Update()
        {
            // Escape only opens the menu; closing it is left to ShowInGameMenu(false).
            if (Input.GetKeyDown(KeyCode.Escape))
                ShowInGameMenu(true);
        }

        public AudioClip ChipClick;
        AudioSource audioSorce;

        //################ TEST ################
        bool buttonLocked = false;
        /// <summary>
        /// Presses within one second of a shuffle are ignored.
        /// </summary>
        public void RearrangeTest()
        {
            if(!buttonLocked)
            {
                buttonLocked = true;
                StartCoroutine(CommonIncludes.doAfterSeconds(1, delegate() { buttonLocked = false; }));
                ShuffleLayers();
            }
        }

        public void ShuffleLayers()
        {
            // Any selection is cleared because chip types are about to change.
            if (currentChip)
            {
                currentChip.SetSelected(false);
            }
            currentChip = null;

            // The uncompleted chips are split into open (IsActive) and blocked lists.
            var chips = allChips.FindAll(c => !c.IsCompleted);

  
            var activeChips = new List<MajongChip>(chips.Count);
            var blockedChips = new List<MajongChip>(chips.Count);

            foreach(var c in chips)
            {
                if(c.IsActive)
                {
                    activeChips.Add(c);
                }else
                {
                    blockedChips.Add(c);
                }
            }

 
            // With a single open chip no pair can form among the open chips, so that chip is
            // retired and its type moves to an unused inactive chip in layer 0.
            if (activeChips.Count == 1)
            {
                activeChips[0].SetCompleted();
                var addChips = new List<MajongChip>(Layers[0].transform.GetComponentsInChildren<MajongChip>(true));
                var addChip = addChips.Find(c => !c.gameObject.activeSelf && !c.IsCompleted);
                // The spare has not started yet: its Start takes the type from this sprite.
                addChip.GetComponent<SpriteRenderer>().sprite = activeChips[0].GetTypeS();
                addChip.gameObject.SetActive(true);
                addChip.Controller = this;
                allChips.Remove(activeChips[0]);
                allChips.Add(addChip);
                // Layer counts follow the move: the retired chip's layer loses one and the spare's
                // layer gains one.
                layersSize[activeChips[0].Layer]--;
                layersSize[addChip.Layer]++;
                chips.Remove(activeChips[0]);

                activeChips.Clear();
                blockedChips.Clear();

                allChips.ForEach(c => c.UpdateLayerColor(currentLayer, Layers.Count));

                // The open and blocked lists are rebuilt from the snapshot less the completed chip,
                // since completing it can change which chips are open; the spare keeps the moved
                // type, having none to swap before its Start.
                foreach (var c in chips)
                {
                    if (c.IsActive)
                    {
                        activeChips.Add(c);
                    }
                    else
                    {
                        blockedChips.Add(c);
                    }
                }
            }

            // Each pass takes two open chips out of the list. If some blocked chip has the
            // partner's type, it trades types with the other open chip so the two now match.
            // Otherwise the two open chips just swap types.
            while (activeChips.Count > 1)
            {
    
                int indexOne = 0;
                // The integer Random.Range excludes its upper bound, so indexTo is between 1 and
                // Count-1 and never 0. The coin flip decides whether chip 0 or the random chip is
                // the one that changes.
                int indexTo = Random.Range(1, activeChips.Count);
                if(Random.Range(0,2) == 0)
                {
                    indexOne = indexTo;
                    indexTo = 0;
                }

                bool swaped = false;
                for (int indexBlock = 0; indexBlock < blockedChips.Count; indexBlock++)
                {
                    if (blockedChips[indexBlock].Type == activeChips[indexTo].Type)
                    {
 
                        SwapChips(blockedChips[indexBlock], activeChips[indexOne], true);
                        swaped = true;
                        break;
                    }
                }
                if (!swaped)
                {
                    SwapChips(activeChips[indexOne], activeChips[indexTo]);
                }

                // The partner is kept first because removing indexOne can shift the position of
                // indexTo.
                var chip = activeChips[indexTo];
                activeChips.Remove(activeChips[indexOne]);
                activeChips.Remove(chip);
            }

            // Any leftover open chip (0 or 1 of them) joins the blocked chips for the random swaps
            // below.
            blockedChips.AddRange(activeChips);

            // Removing two chips per pass; with an odd count the last chip is left as it is.
            while (blockedChips.Count > 1) {

                int indexOne = 0;
                int indexTo =  Random.Range(1, blockedChips.Count);
                SwapChips(blockedChips[indexOne], blockedChips[indexTo],false);
                var chip =  blockedChips[indexTo];
                blockedChips.Remove(blockedChips[indexOne]);
                blockedChips.Remove(chip);

            }

        }

        void SwapChips(MajongChip chip1, MajongChip chip2, bool instant = false)
        {
            // Only the type sprites are exchanged; each chip keeps its place and completed state.
            Sprite cs1 = chip1.GetTypeS(), cs2 = chip2.GetTypeS();

            chip1.ChangeTypeS(cs2);
            chip2.ChangeTypeS(cs1);
        }
 

        /// <summary>
        /// Returns true as soon as any two open, uncompleted chips share a type, checking every
        /// pair.
        /// </summary>
        bool CheckResolvability()
        {
            var chips = allChips.FindAll(c => (!c.IsCompleted) && c.IsActive);

            for (int first = 0; first < chips.Count; first++)
            {
                for (int second = first + 1; second < chips.Count; second++)
                {
                    
                    if (chips[first].Type == chips[second].Type)
                    {
                        return true;
                    }
                }
            }
            return false;

        }

        public void moveToScene(string button_name)
        {
            // Whichever button is pressed, the scene to show after a cartoon is first set to
            // MapScene.
            CProfileManager.SetString("AfterCartooneScene", "MapScene");
            if (button_name == "continue_button")
            {
                // "continue_button" goes to the level's next cartoon if one is set, or to MapScene
                // otherwise. "Restart" reloads the active scene. Any other name is used directly
                // as a scene name.
                if (CLevelConfig.Instance.next_cartoon != string.Empty)
                {
                    CSceneManager.Instance.moveToScene(CLevelConfig.Instance.next_cartoon);
                }
                else
                {
                    CSceneManager.Instance.moveToScene("MapScene");
                }
            }
            else  if (button_name ==  "Restart")
            {
                CSceneManager.Instance.moveToScene(SceneManager.GetActiveScene().name);
            }
            else
            {
                CSceneManager.Instance.moveToScene(button_name);
            }
        }

    }
}

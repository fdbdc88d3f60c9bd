/*
 * Plays a cutscene as a sequence of slides: each translated string is paired with the child object
 * of the same index, and a slide advances after single_string_time seconds or on a mouse release.
 * Music softness is set per slide from isSoftMusic. After the last slide it either activates
 * NextCartoon and hides itself, or moves to the scene whose name the profile stores under
 * "AfterCartooneScene".
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
namespace game
{
    public class CCartoonScene : MonoBehaviour
    {
        private string next_scene;
        public float single_string_time = 10.0f;
        public List<bool> isSoftMusic = new List<bool>();
        public List<string> strings;
        public CCartoonScene NextCartoon;

        private List<GameObject> scenes = new List<GameObject>();
        private Text outText;
        private int current_string;
        private float timer;

        private bool isNextSceneActive;

        // Use this for initialization
        void Start()
        {
            next_scene = CProfileManager.GetString("AfterCartooneScene", string.Empty);

            translateStrings();

            outText = transform.parent.Find("Text").GetComponent<Text>();
            // Needs at least as many children as strings; child i is the picture for string i.
            for (int i = 0; i < strings.Count; i++)
            {
                scenes.Add(transform.GetChild(i).gameObject);
                scenes[i].SetActive(false);
            }

            // With no strings nothing is shown; after single_string_time seconds Update still
            // calls nextScene, which goes straight on to showNextScene.
            if (strings.Count <= 0)
                return;

            current_string = 0;
            outText.text = strings[current_string];
            scenes[current_string].SetActive(true);

            timer = 0;

            Debug.Log("Start music");


            if (isSoftMusic.Count > 0)
                CSoundManager.startCartuneSoftPlay(isSoftMusic[0]);
        }


        private void translateStrings()
        {
            // Replaces each key in place with its translated text, so strings holds display text
            // from here on.
            for (int i = 0; i < strings.Count; i++)
                strings[i] = TextReplaceController.getTextByKey(strings[i]);
        }

        // Update is called once per frame
        void Update()
        {
            // авто проигрывание
            timer += Time.deltaTime;
            if (timer >= single_string_time)
                nextScene();

            // по клику на экран
            else if (Input.GetMouseButtonUp(0))
                nextScene();
        }

        public void showNextScene()
        {
            outText.text = string.Empty;
            // если уже запрошенно синхронное отображение 
            if (isNextSceneActive) return;
            // если обьект не в хаерархии - выходим			
            if (!this.gameObject.activeSelf) return;

            // Запрошено выдачу следующей сцены
            isNextSceneActive = true;

            // после закрытия сцены
            if (NextCartoon)
                showNextCartoon();
            else
                CSceneManager.Instance.moveToScene(next_scene);

        }

        private void showNextCartoon()
        {
            if (!NextCartoon)
                return;
            // The next cutscene's Start runs when it becomes active if it has not run before;
            // hiding this object stops its own Update.
            NextCartoon.gameObject.SetActive(true);
            this.gameObject.SetActive(false);
        }

        public void nextScene()
        {
            // No slide left (none at all, or the last one ended while the scene is still here).
            if (current_string >= strings.Count)
            {
                showNextScene();
                return;
            }
            // отключает предыдущую музыку
            bool isSoft = true;
            // Uses the entry of the slide being closed; a missing entry counts as soft.
            if (current_string < isSoftMusic.Count)
                isSoft = isSoftMusic[current_string];
            CSoundManager.setCartuneSoftPlay(isSoft);
            scenes[current_string].SetActive(false);
            current_string++;
            // если все сцены отыграны - закрываем комстцену выдаем следующую
            if (current_string >= strings.Count)
            {
                showNextScene();
                return;
            }
            // если сцены еще есть
            scenes[current_string].SetActive(true);
            outText.text = strings[current_string];
            timer = 0;
        }
    }
}

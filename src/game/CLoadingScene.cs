/*
 * Shows the loading screen for the next scene and drives its progress bar. A target scene whose
 * name contains "evel" gets that level's photo, name and quote; any other scene gets the heroine
 * picture and hides the name. The bar fills at the loader's average rate so far, and the scene is
 * activated once the bar is full.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace game
{
    public class CLoadingScene : MonoBehaviour
    {
        public Image progress;
        public Sprite HeroineSprite;

        public Image Photo;
        public Text Name;
        public Text QuoteText;

        public float max_timer = 3.0f;

        float amountSpeed = 1.0f;

        void Start()
        {
            bool isLevel = CSceneManager.Instance.next_scene.Contains("evel");
            ChooseCurentImage(isLevel);

            // This is reset first because the bar advances by Time.deltaTime, which stays 0 while
            // the time scale is 0.
            Time.timeScale = 1;
            StartCoroutine(Load(isLevel));
        }
        IEnumerator Load(bool isLevel)
        {
            progress.transform.GetChild(0).gameObject.SetActive(false);
            CSceneManager.Instance.StartLoading();

            // Set back 0.2 s so the first division below has a non-zero elapsed time.
            float startTime = Time.time - 0.2f;

            progress.fillAmount = 0;
            while (progress.fillAmount < 1.0f)
            {
                yield return null;

                // Average progress per second so far; for example, progress 0.5 after 2 s gives
                // 0.25 per second.
                amountSpeed = CSceneManager.Instance.getLoadProgress() / (Time.time - startTime);
                progress.fillAmount += amountSpeed * Time.deltaTime;
            }

            progress.fillAmount = 1.0f;
            CSceneManager.Instance.ActivateScene();
        }

        void ChooseCurentImage(bool isLevel)
        {
            if(isLevel)
            {
                transform.Find("Line").gameObject.SetActive(false);
                Photo.sprite = CLevelConfig.diaryPage.Photo;
                Name.text = TextReplaceController.getLevelName(GameController.Current_level_number);
                QuoteText.text = TextReplaceController.getTextThroughParametr<int>("ToLevelString", GameController.Current_level_number);
            }
            else
            {
                Photo.sprite = HeroineSprite;
                Name.transform.parent.gameObject.SetActive(false);
            }
        }
    }
}

/*
 * Shows a two-sided conversation: lines are fetched by key as strings_key followed by 1, 2, 3 and
 * so on, and alternate between a right and a left panel, each with a character portrait. MainStart
 * sets the portraits and shows the first line; Next shows the rest of an overlong line or else the
 * next line; the dialog ends at the first key with no translation. The game is paused with
 * Time.timeScale 0 while a line is shown, and hidePanel resumes it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace game
{
    public class CDialog : MonoBehaviour
    {
        public GameObject DialogPanel;
        public GameObject LeftPanel;
        public GameObject RightPanel;
        private Image PersLeft;
        private Image PersRight;
        private Text TextLeft;
        private Text TextRight;
        private int maxLength = 150;

        private Sprite[] persSprites;
        private string strings_key;
        private int current_string;
        private bool isLeftActiv = true;
        private bool notAllText;
        private string textPart;

        AudioSource audioSource;
        public AudioClip WriteClip;

        private Sprite[] itemSprites;

        bool isClicked;

        // Use this for initialization
        void Awake()
        {
            // These lookups replace any panels set in the inspector with the children of
            // DialogPanel named "left_panel" and "right_panel".
            LeftPanel = DialogPanel.transform.Find("left_panel").gameObject;
            RightPanel = DialogPanel.transform.Find("right_panel").gameObject;
            PersLeft = LeftPanel.transform.Find("pers").GetComponent<Image>();
            PersRight = RightPanel.transform.Find("pers").GetComponent<Image>();
            TextLeft = LeftPanel.transform.Find("Text").GetComponent<Text>();
            TextRight = RightPanel.transform.Find("Text").GetComponent<Text>();
        }

        public void MainStart(Sprite[] _persSprites, Sprite[] _itemSprites, string _strings_key, bool _isLeftActiv)
        {
            // добавляем AudioSource
            if (!audioSource)
                audioSource = this.gameObject.AddComponent<AudioSource>();

            persSprites = _persSprites;
            if (persSprites == null)
                persSprites = new Sprite[0];

            itemSprites = _itemSprites;
            if (itemSprites == null)
                itemSprites = new Sprite[0];

            strings_key = _strings_key;
            if (strings_key == null)
                strings_key = string.Empty;

            isLeftActiv = _isLeftActiv;

            // Without the translation controller, a key, or at least one portrait there is nothing
            // to show, so the panel is hidden instead.
            if (!TextReplaceController.isInstance || strings_key == string.Empty || persSprites.Length <= 0)
            {
                hidePanel();
                return;
            }

            // выключаем все панели
            RightPanel.SetActive(false);
            LeftPanel.SetActive(false);

            // включаем нашу
            DialogPanel.SetActive(true);
            current_string = 0;
            // половину панелей выключаем сразу
            isLeftActiv |= persSprites.Length <= 1;
            // The flag is flipped again at the start of showNextString, so with isLeftActiv true
            // here the first line goes to the left panel.
            PersLeft.sprite = persSprites[isLeftActiv ? 0 : 1];
            bool isRightOn = persSprites.Length > 1;
            PersRight.gameObject.SetActive(isRightOn);
            if (isRightOn)
                PersRight.sprite = persSprites[isLeftActiv ? 1 : 0];

            showNextString();
        }

        private string getNameByKey(string _name)
        {
            string _nameMark = "_name";
            Debug.Log(_name + _nameMark);
            string ret = TextReplaceController.getTextByKey(_name + _nameMark);
            // getTextByKey returns the key itself when it has no text; then the last "_" part is
            // dropped and the lookup retried, so "cat_2" tries "cat_2_name" and then "cat_name".
            if (ret != _name + _nameMark)
                return ret;
            else
            {
                _name = _name.Substring(0, _name.LastIndexOf('_'));
                Debug.Log(_name + _nameMark);
                return TextReplaceController.getTextByKey(_name + _nameMark);
            }
        }

        void Update()
        {
            // сюда же - чтобы не переключались для одного клика
            if (Input.anyKeyDown && isClicked)
                Next();

        }

        public void Next()
        {
            if (!DialogPanel.activeSelf)
                return;

            // The rest of a cut line comes before the next key's line.
            if (notAllText)
            {
                showNextStringPart();
                return;
            }

            showNextString();
        }

        private void showNextString()
        {
            // звук отрисовки
            CSoundManager.StartSound(this, audioSource, WriteClip);

            // выбор стороны
            isLeftActiv = !isLeftActiv;

            // текст без обрезания
            current_string++;
            // current_string is incremented first, so the first key read is strings_key followed
            // by "1".
            string key = strings_key + current_string;
            string line_text = key;
            if (TextReplaceController.isInstance)
                line_text = TextReplaceController.getTextByKey(key);
            // если текст вообще кончился
            if (line_text == key)
            {
                hidePanel();
                return;
            }

            //показываем игрока
            Text tContainer = isLeftActiv ? TextRight : TextLeft;
            tContainer.text = TextCuter(line_text);

            // показываем следующие персонажи
            if (current_string <= persSprites.Length)
            {
                Image imgContainer = isLeftActiv ? PersRight : PersLeft;
                imgContainer.sprite = persSprites[current_string - 1];
            }

            // оключаем ненужные панели
            RightPanel.SetActive(isLeftActiv);
            LeftPanel.SetActive(!isLeftActiv);

            // скипуем пустые фразы
            if (line_text == "-")
            {
                showNextString();
                return;
            }

            // когда все удачно вывели - ставим паузу			
            Time.timeScale = 0;

        }

        /// <summary>
        /// Text over maxLength (150) is cut at the last '.', '!', '?' or ';' at or before index
        /// 150. Failing that it cuts at a comma, or else at a space with "...". For example, a cut
        /// at cutIndex = 120 returns chars 0-119 plus the mark and keeps text from index 121 in textPart.
        /// </summary>
        private string TextCuter(string text)
        {
            // проверяем длину фразы
            notAllText = text.Length > maxLength;
            if (!notAllText)
                return text;

            // определяем последний знак окончания
            string suffix;
            // Searches backward from index maxLength, so a mark at index 150 itself still counts.
            int cutIndex = text.LastIndexOfAny(new char[] { '.', '!', '?', ';' }, maxLength);
            if (cutIndex < 0)
            {
                cutIndex = text.LastIndexOf(',', maxLength);
                if (cutIndex < 0)
                {
                    // если вообще нет точек - ищем хотябы пробел - точточ
                    suffix = "...";
                    cutIndex = text.LastIndexOf(' ', maxLength);
                }
                else
                    suffix = ",";
            }
            else
                suffix = text[cutIndex].ToString();


            // сохраняем остаток
            textPart = text.Remove(0, cutIndex + 1);
            return text.Substring(0, cutIndex) + suffix;
        }

        private void showNextStringPart()
        {
            // задаем следующую часть
            string text = TextCuter(textPart);
            // Both fields get the text, since only one panel is visible and the speaker does not
            // change for a remainder.
            TextLeft.text = text;
            TextRight.text = text;
        }

        public void hidePanel()
        {
            StopAllCoroutines();
            // Restoring the time scale here is what unpauses the game, whether the dialog ended or
            // never started.
            Time.timeScale = 1;
            DialogPanel.SetActive(false);
        }

        IEnumerator showBubble(float _timer, Image _bubble)
        {
            float elapsed_time = 0;
            while (elapsed_time < _timer)
            {
                elapsed_time += Time.deltaTime;
                // Scale grows linearly from zero to full over _timer seconds: with _timer 0.5 it
                // is half size after 0.25 seconds.
                _bubble.rectTransform.localScale = Vector3.Lerp(new Vector3(0, 0, 1), new Vector3(1, 1, 1), elapsed_time / _timer);

                yield return new WaitForEndOfFrame();
            }
        }
    }
}

/*
 * A rotating-stones puzzle that stops game time while open. Open takes up to three buttons and
 * splits a full turn into steps given by the negated WorkTime of the activating object's stage. It
 * then scrambles each button to a random step. Clicks turn one button a step with wrap-around, and
 * once every button is at step 0 finishAnimation fades the panel. It then restores time, hides the
 * panel and calls finishWorking. All timing uses real time because timeScale is 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class ObjectsMiniGameCircle : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so the last instance to wake is the one reachable here.
        /// </summary>
        public static ObjectsMiniGameCircle Instance;

        private List<Button> Buttons = new List<Button>();
        private List<int> ButtonsStages = new List<int>();

        private List<RectTransform> finalStone = new List<RectTransform>();

        private List<Quaternion> rotationStages = new List<Quaternion>(10);
        private int rotationStageCount;

        private CUniversalObject activateObj;

        private Sprite firstImage;
        private Sprite secondImage;

        private Coroutine lightRoutine;

        public AudioClip ClickSound;
        public AudioClip EndGameSound;

        AudioSource audioSource;

        void Awake()
        {
            Instance = this;

            audioSource = gameObject.AddComponent<AudioSource>();

            for (int i = 0; i < transform.childCount; i++)
                transform.GetChild(i).gameObject.SetActive(true);

            // Children are activated before the panel hides itself, so the first Open shows them
            // all.
            gameObject.SetActive(false);
        }

        public void Open(CUniversalObject _activateObj)
        {
            gameObject.SetActive(true);
            Time.timeScale = 0;
            GetComponent<Collider2D>().enabled = true;

            activateObj = _activateObj;

            // Undoes an inherited mirror only when the overall x scale is negative.
            if (transform.lossyScale.x < 0)
            {
                var scale = transform.localScale;
                scale.x *= -1;
                transform.localScale = scale;
            }

            // A finished puzzle hid its buttons and faded its images: as in Awake every child is
            // shown again, opaque, and the light clear.
            for (int i = 0; i < transform.childCount; i++)
                transform.GetChild(i).gameObject.SetActive(true);
            foreach (Image image in GetComponentsInChildren<Image>())
                image.color = Color.white;
            transform.Find("Light").GetComponent<Image>().color = new Color(1, 1, 1, 0);

            Buttons.Clear();
            for (int i = 0; i < transform.childCount; i++)
            {
                var b = transform.GetChild(i).GetComponent<Button>();
                if (b)
                {
                    Buttons.Add(b);
                    // Buttons beyond the third are ignored.
                    if (Buttons.Count >= 3)
                        break;
                }
            }

            // Read at the first Open only: afterwards the stones show whichever sprite their step
            // gave.
            if (!secondImage)
            {
                // At least two buttons are needed to read both sprites.
                firstImage = Buttons[0].image.sprite;
                secondImage = Buttons[1].image.sprite;
            }

            var animation = transform.Find("Animation");
            finalStone.Clear();
            for (int i = 0; i < animation.childCount; i++)
                finalStone.Add(animation.GetChild(i).GetComponent<RectTransform>());

            // A WorkTime of -6 gives 6 steps of 60 degrees.
            rotationStageCount = (int)(-activateObj.config.getCurrentStage().WorkTime);

            ButtonsStages.Clear();
            // The first button starts between step 1 and count-1, so the puzzle never opens
            // solved; the others may start at 0.
            ButtonsStages.Add(Random.Range(1, rotationStageCount));
            for (int i = 1; i < Buttons.Count; i++)
            {
                ButtonsStages.Add(Random.Range(0, rotationStageCount));
            }

            rotationStages.Clear();
            for (int i = 0; i < rotationStageCount; i++)
            {
                // Six steps give 0, 60, ..., 300 degrees about Vector3.back.
                rotationStages.Add(Quaternion.AngleAxis((i * 360f / rotationStageCount), Vector3.back));
            }

            for (int i = 0; i < Buttons.Count; i++)
            {
                Buttons[i].transform.rotation = rotationStages[ButtonsStages[i]];
                Buttons[i].image.sprite = firstImage;
            }
        }

        public void ClickOn(int index)
        {
            Click(index, 1);
        }

        public void RightClickOn(int index)
        {
            Click(index, -1);
        }

        public void Skip()
        {
            // Setting button 0 off zero keeps the all-solved check failing until the loop reaches
            // it last. The check clears ButtonsStages, and the loop still indexes it.
            ButtonsStages[0] = 1;
            for(int i = ButtonsStages.Count - 1; i >= 0; i--)
            {
                ButtonsStages[i] = 0;
                Click(i, 0);
            }
        }

        private void Click(int index, int direction)
        {
            // Once the finish clears ButtonsStages, every further click is ignored here.
            if (index >= ButtonsStages.Count)
                return;

            // Restarts the flash instead of running two at once.
            if (lightRoutine != null)
                StopCoroutine(lightRoutine);

            lightRoutine = StartCoroutine(lightUp());

            if(direction != 0)
                CSoundManager.StartSound(this, audioSource, ClickSound, 0f);

            int curRot = ButtonsStages[index];

            // Wraps within 0..count-1: with 6 steps, 0 minus 1 gives 5 and 5 plus 1 gives 0.
            curRot += direction;
            if (curRot < 0)
                curRot += rotationStageCount;
            if (curRot >= rotationStageCount)
                curRot -= rotationStageCount;

            ButtonsStages[index] = curRot;
            Buttons[index].transform.rotation = rotationStages[curRot];
            // A solved stone gets a different pivot and the second sprite.
            finalStone[index].pivot = new Vector2(0.5f, (curRot == 0) ? -2.7f : -3f);
            Buttons[index].image.sprite = (curRot == 0) ? secondImage : firstImage;

            //do final animation
            for (int i = 0; i < ButtonsStages.Count; i++)
                if (ButtonsStages[i] != 0)
                    return;

            ButtonsStages.Clear();
            StartCoroutine(finishAnimation());
        }

        IEnumerator lightUp()
        {
            float halfTime = 0.1f;
            Color transparent = new Color(1,1,1,0);
            Image light = transform.Find("Light").GetComponent<Image>();

            // Progress runs from 0.1 to -0.1 real seconds; alpha follows |progress|/0.1, so the
            // light peaks mid-flash and ends clear.
            for(float progress = halfTime; progress > -halfTime; progress -= Time.unscaledDeltaTime)
            {
                light.color = Color.Lerp(Color.white, transparent, Mathf.Abs(progress) / halfTime);
                // Waits in real time, resuming on a later frame while scaled time is frozen.
                yield return new WaitForSecondsRealtime(0.0000001f);
            }

            light.color = transparent;
        }

        IEnumerator finishAnimation()
        {
            CSoundManager.StartSound(this, audioSource, EndGameSound, 0f);
            Color transparent = new Color(1, 1, 1, 0);

            transform.Find("BG").GetComponent<Image>().sprite = transform.Find("Light").GetComponent<Image>().sprite;

            // GetComponentsInChildren skips inactive objects, so hiding the buttons first keeps
            // them out of the fade.
            foreach (Button child in GetComponentsInChildren<Button>())
            {
                child.gameObject.SetActive(false);
            }

            Image[] allImage = GetComponentsInChildren<Image>();
            // Lerp clamps its t to 1, so images stay opaque for the first 2 s and fade over the
            // last one.
            for (float progress = 3f; progress > 0; progress -= Time.unscaledDeltaTime)
            {
                foreach (Image child in allImage)
                {
                    child.color = Color.Lerp(transparent, Color.white, progress);
                }
                yield return new WaitForSecondsRealtime(0.0000001f);
            }

            // Game time resumes before the panel hides and the object finishes working.
            Time.timeScale = 1.0f;

            gameObject.SetActive(false);
            activateObj.finishWorking(null);
        }
    }
}

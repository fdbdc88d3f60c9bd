/*
 * Runs the level's medal countdown. Each frame, elapsed time drains the fill of the current medal
 * image. When its time runs out, the medal is lost: its image is hidden, its animator is started,
 * and the next lower medal's countdown begins from zero. The medal starts at 3 and steps down to
 * 0, where the countdown stops. In easy difficulty, or after StopTimer, only the total play time
 * keeps counting and the medal stays as it is. ChangeCurentTimer lets other code shift the current
 * countdown, and a negative shift also plays a frost overlay.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace game
{
    public class CLevelTiming : MonoBehaviour
    {
        /// <summary>
        /// Total time since updates began, counted even in relax mode.
        /// </summary>
        public float game_main_timer { get; private set; }
        public float externalChangedTime { get; private set; }
        public int medal { get; private set; }

        public static CLevelTiming Instance { get; private set; }

        /// <summary>
        /// Time spent in the current medal's countdown; reset to 0 when that medal is lost.
        /// </summary>
        float gameCurrentTimer;
        float[] timers = new float[3];

        public Image[] medalImages;
        public Image freezeImage;
        public Animator snowParticle;
        public Animator[] medalAnimator;

        private bool isRelaxMode;
        public AudioClip Timeout;
        AudioSource audioSource;

        void OnEnable()
        {
            CLevelTiming.Instance = this;
            medal = 3;
            audioSource = gameObject.AddComponent<AudioSource>();
        }

        void Start()
        {
            externalChangedTime = 0.0f;
            // Indexed by medal - 1, so the gold time is counted first, then 80 s for medal 2 and
            // 60 s for medal 1.
            timers = new float[]{ 60.0f, 80.0f, CLevelConfig.Gold_time };
            isRelaxMode = CProfileManager.isExist() ? CProfileManager.CurrentProfileDifficulty == DIFFICULTY_NAMES.EASY : false;
            if (isRelaxMode)
            {
                for (int i = 0; i < transform.childCount; ++i)
                {
                    transform.GetChild(i).gameObject.SetActive(false);
                }
            }
        }
        public void StopTimer()
        {
            isRelaxMode = true;
        }
        void Update()
        {
            game_main_timer += Time.deltaTime;
            if (isRelaxMode)
                return;

            gameCurrentTimer += Time.deltaTime;

            int index = medal - 1;
            if (index < 0)
                return;
            
            float timer = timers[index];
            // Fraction of the current medal's time that is left; for example, 20 s into the 80 s
            // phase gives (80 - 20) / 80 = 0.75.
            float amount = (timer - gameCurrentTimer) / timer;
            // The fill only ever shrinks, so a negative shift from ChangeCurentTimer delays the
            // loss but does not refill the image.
            if (medalImages[index].fillAmount > amount)
                medalImages[index].fillAmount = amount;
            
            if (amount <= 0)
            {
                CSoundManager.StartSound(this, audioSource, Timeout);
                medalImages[index].gameObject.SetActive(false);
                if (medalAnimator[index])
                    medalAnimator[index].enabled = true;
                
                medal--;
                // Time past the limit is dropped, and the next medal starts its count from zero.
                gameCurrentTimer = 0;
            }
        }

        public void ChangeCurentTimer(float delta)
        {
            gameCurrentTimer += delta;
            externalChangedTime += delta;

            if ( delta < 0)
            {
                StartCoroutine(setFreezePause(10f));
            }
        }

        /// <summary>
        /// Fades in over about 1 s, holds for duration - 2 s, then fades out over about 1 s, so the
        /// whole effect lasts about duration seconds.
        /// </summary>
        IEnumerator setFreezePause(float duration)
        {
            Color _color = freezeImage.color;

            snowParticle.SetBool("isWorking", true);
            for (float i = 0; i <= 1; i += Time.deltaTime)
            {
                _color.a = i;
                freezeImage.color = _color;
                yield return null;
            }

            yield return new WaitForSeconds(duration - 2);

            snowParticle.SetBool("isWorking", false);
            for (float i = 1; i >= 0; i -= Time.deltaTime)
            {
                _color.a = i;
                freezeImage.color = _color;
                yield return null;
            }
        }
    }
}

/*
 * Worker unit built on People that drives an Animator on its "image" child through hashed
 * triggers, bools and floats. Layer 1 holds the movement states tested here and layer 2 plays work
 * animations. addTarget sends the worker to the target's place; Arrived then calls
 * target.startWorking. StopWorking moves the target's income into the bag and heads home, where
 * Arrived deposits the bag with CLevelController. Enemies and road problems divert the worker
 * through ScareMe, freeze and moveBackPanic, which drop the target and send it home scared.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game
{

    public class CWorker : People, IUniversalWorker
    {
        /// <summary>
        /// Hashes are computed once; each name must match a parameter or state in the worker's
        /// Animator.
        /// </summary>
        public static readonly int
    trigerGoToWork = Animator.StringToHash("GoToWork"),
    trigerResetTask = Animator.StringToHash("ResetTask"),
    trigerFinishWork = Animator.StringToHash("FinishWork"),
    trigerEnemyHit = Animator.StringToHash("EnemyHit"),
    trigerEnemyMagick = Animator.StringToHash("EnemyMagick"),
    trigerArived = Animator.StringToHash("Arived"),
    trigerArivedHome = Animator.StringToHash("ArivedHome"),
    trigerKill = Animator.StringToHash("Kill"),
    trigerEnemyFree = Animator.StringToHash("EnemyFree"),
    trigerWin = Animator.StringToHash("Win"),
    trigerSadWin = Animator.StringToHash("SadWin"),
    trigerFight = Animator.StringToHash("Fight");

        public static readonly int
    boolLadderUp = Animator.StringToHash("isLadderUp"),
    boolLadderDown = Animator.StringToHash("isLadderDown");


        public static readonly int
    floatSpeed = Animator.StringToHash("Speed"),
    floatBag = Animator.StringToHash("isBag"),
    floatDirection = Animator.StringToHash("Direction"),
    boolPortal = Animator.StringToHash("isPortal");

        int lastPropertyHash = int.MinValue;
        /// <summary>
        /// Turns a road property name into the Animator bool of the same name, so a point marked
        /// isLadderUp sets boolLadderUp. The hash is kept in lastPropertyHash.
        /// </summary>
        protected override void setRoadProperty(string property, bool isOn)
        {
            lastPropertyHash = Animator.StringToHash(property);
            StateMashine.SetBool(lastPropertyHash, isOn);
        }

        public static readonly int
    idleFree = Animator.StringToHash("IdleFree"),
    stateGoBack = Animator.StringToHash("GoBack"),
    stateGoBackWithBag = Animator.StringToHash("GoBackWithBag"),
    stateRunTo = Animator.StringToHash("RunTo"),
    stateInHome = Animator.StringToHash("InHome");

        /// <summary>
        /// Example: work started at 10 s and lasting 3 s gives false at 12 s. Before any work both
        /// timer fields are 0, so the timer check passes.
        /// </summary>
        public bool isDefenseless()
        {
            var cur = StateMashine.GetCurrentAnimatorStateInfo(1);
            return !isInactiv && Time.time - startWorkTime >= workTime &&
                (cur.shortNameHash == stateGoBack
                || cur.shortNameHash == idleFree
                || cur.shortNameHash == stateGoBackWithBag
                || cur.shortNameHash == stateRunTo
                );
        }

        /// <summary>
        /// Not carrying means the bag float is below 1.
        /// </summary>
        public bool isFreeState()
        {
            var cur = StateMashine.GetCurrentAnimatorStateInfo(1);
            return      !isInactiv
                    && !isWorkerInPanic()
                    && target == null
                    && (cur.shortNameHash == stateGoBack
                        || cur.shortNameHash == stateInHome
                        || cur.shortNameHash == idleFree)
                    && StateMashine.GetFloat(floatBag) < 1f;
        }

        public bool isWorkerInPanic()
        {
            // Reaching InHome clears the scare flag, so this query also resets the panic state.
            isScary &= !isWorkerInSave();
            return isScary;
        }

        public bool isWorkerInSave()
        {
            // InHome is a state of the movement layer, named by its short-name hash.
            return StateMashine.GetCurrentAnimatorStateInfo(1).shortNameHash == stateInHome;
        }

        public AnimatorStateInfo getCurrentStateInfo()
        {
            return StateMashine.GetCurrentAnimatorStateInfo(1);
        }
        /// <summary>
        /// Every trigger in this class goes through here and readies the tools first.
        /// toolsActivator is assigned in Start.
        /// </summary>
        public void setStateTrigger(int trigger)
        {
            toolsActivator.SetReady();
            StateMashine.SetTrigger(trigger);
        }

        public bool starActive
        {
            get
            {
                // Reads false and ignores writes when the worker has no "star" child.
                return starObject ? starObject.activeSelf : false;
            }

            set
            {
                if (starObject)
                {
                    starObject.SetActive(value);
                }
            }
        }

        E_PEOPLE_TYPE IUniversalWorker.worker_type
        {
            get { return hero_type; }
        }

        /// <summary>
        /// When true, an idle worker wanders to random free waypoints at walk_speed instead of
        /// waiting.
        /// </summary>
        public bool walking_wait_state = false;
        /// <summary>
        /// When true, the worker is hidden while waiting at home; addTarget shows it again.
        /// </summary>
        public bool invisible_wait_state = true;
        /// <summary>
        /// Taken from speed in Start and changed by ChangeRunSpeed. speed itself switches between
        /// this value and walk_speed.
        /// </summary>
        float run_speed;
        [SerializeField] float walk_speed;

        public float idle_after_work_time;
        /// <summary>
        /// Always true, so a target's income goes into the bag and reaches the level only when the
        /// worker gets home.
        /// </summary>
        public readonly bool is_bag = true;
        public E_PEOPLE_TYPE hero_type;
        CUniversalObject target;
        public bool isInactiv = true;
        /// <summary>
        /// Resources being carried home; null when the worker carries nothing.
        /// </summary>
        ResourceList bag = null;
        Slider timing_slider;

        float workTime;
        float startWorkTime;

        GameObject starObject;
        CUniversalObject freezObj;
        Quaternion starDirection;
        Animator StateMashine;
        protected ToolsActivator toolsActivator;

        /// <summary>
        /// The new run speed is always stored, but a wandering idle worker keeps its walk speed
        /// applied. Example: run speed 3 with delta 0.5 gives a working worker 3.5 at once.
        /// </summary>
        public void ChangeRunSpeed(float delta)
        {
            run_speed += delta;
            if (walking_wait_state && isFreeState())
            {
                return;
            }
            StateMashine.SetFloat(floatSpeed, run_speed);
            speed = run_speed;
        }

        private void Awake()
        {
            // Without a star child the star fields stay null, and starActive and setVisible skip
            // them.
            var star = gameObject.transform.Find("star");
            if (!star)
            {
                return;
            }
            starObject = star.gameObject;

            starDirection = starObject.transform.rotation;
        }

        // Use this for initialization
        protected new void Start()
        {
            StateMashine = transform.Find("image").GetComponent<Animator>();
            base.Start();
            if (gameObject.transform.Find("timing"))
            {
                timing_slider = gameObject.transform.Find("timing").GetComponent<Slider>();
                timing_slider.gameObject.SetActive(false);
            }
            if (invisible_wait_state)
            {
                setVisible(false);
            }

            // Turns the worker toward the point one unit below its position.
            nextDirection(transform.position - new Vector3(0, 1), true);

            // The inspector speed becomes the run speed before wandering can swap in walk_speed.
            run_speed = speed;
            StateMashine.SetFloat(floatSpeed, speed);

            if (walking_wait_state)
            {
                speed = walk_speed;
                StateMashine.SetFloat(floatSpeed, speed);
                moveTo(CWaypoins.Instance.getRandomFreePoint());
            }
            toolsActivator = gameObject.GetComponentInChildren<ToolsActivator>();
            setStateTrigger(trigerArived);
        }

        private void Update()
        {
            if (timing_slider && timing_slider.IsActive())
            {
                // Fraction of work time elapsed: work started at 10 s and lasting 4 s reads 0.5 at
                // 12 s.
                timing_slider.value = (Time.time - startWorkTime)/workTime;
            }
            base.Update();
        }

        protected bool isScary = false;
        bool isDance = false;
        /// <summary>
        /// Sets isDance, which nothing in this class clears, so goHome does nothing afterwards.
        /// ResetTask fires before Win or SadWin.
        /// </summary>
        public void setDanceState(bool isHappy)
        {
            ForceStop(true);
            isDance = true;
            pauseMove(true);
            nextDirection(transform.position - new Vector3(0, 1), false);
            setStateTrigger(trigerResetTask);
            if (isHappy)
            {
                setStateTrigger(trigerWin);
            }
            else
            {
                setStateTrigger(trigerSadWin);
            }

        }

        public void addTarget(CUniversalObject _target)
        {
            // GoToWork fires only when the worker carries nothing; a worker with a bag is
            // redirected without it.
            if (bag == null)
            {
                setStateTrigger(trigerGoToWork);
            }
            target = _target;
            speed = run_speed;
            StateMashine.SetFloat(floatSpeed, speed);
            // Moves to the place the target gives for this hero type and makes the worker visible.
            moveTo(target.getPlacePos(hero_type));
            setVisible(true);
        }

        public CUniversalObject getTarget()
        {
            return target;
        }

        /// <summary>
        /// Unlike StopWorking, drops the task and goes home without collecting income. Calls for
        /// another target are ignored.
        /// </summary>
        public void removeTarget(CUniversalObject _target)
        {
            if (target != _target)
            {
                return;
            }
            if (timing_slider)
            {
                timing_slider.gameObject.SetActive(false);
            }

            setStateTrigger(trigerResetTask);
            target = null;
            goHome();
        }

        /// <summary>
        /// Ignores calls for other targets and calls while the object is inactive. The bag float is
        /// set before goHome, so the carry pose starts with the walk and a worker already at home
        /// hands the bag in at once.
        /// </summary>
        public void StopWorking(CUniversalObject _target)
        {
            if (!gameObject.activeSelf)
            {
                return;
            }

            if (_target != target)
            {
                return;
            }
            if (timing_slider != null)
            {
                timing_slider.gameObject.SetActive(false);
            }

            // Must run before target is cleared, because it reads the target's current stage
            // income.
            bool gotResources = GetResoursesFromTarget();

            target = null;
            if (gotResources)
            {
                StateMashine.SetFloat(floatBag, 1f);
            }
            goHome();
            setStateTrigger(trigerFinishWork);
        }

        IEnumerator IdleWate(float second)
        {
            // After the delay, sends the worker home at walk speed only if it still has no target
            // and is in IdleFree.
            yield return new WaitForSeconds(second);
            var info = StateMashine.GetCurrentAnimatorStateInfo(1);
            if (target != null || info.shortNameHash != idleFree)
            {
                yield break;
            }

            setStateTrigger(trigerResetTask);
            speed = walk_speed;
            StateMashine.SetFloat(floatSpeed, speed);
            goHome();
        }

        /// <summary>
        /// Ignored when the worker is already scared, at home, or a warrior, druid or one of their
        /// POW variants. Otherwise the target goes back to CUnitController. A boss freezes the
        /// worker; any other cause makes it run home.
        /// </summary>
        public virtual void ScareMe(CEnemy _enemy = null)
        {
            if (isScary)
            {
                return;
            }
            if (isInHome())
            {
                return;
            }
            if (hero_type == E_PEOPLE_TYPE.E_HERO_WARRIOR)
            {
                return;
            }
            if (hero_type == E_PEOPLE_TYPE.E_HERO_WARRIOR_POW)
            {
                return;
            }
            if (hero_type == E_PEOPLE_TYPE.E_HERO_DRUID)
            {
                return;
            }
            if (hero_type == E_PEOPLE_TYPE.E_HERO_DRUID_POW)
            {
                return;
            }


            isScary = true;
            CUnitController.Instance.removeWorkerTarget(target, false);
            if (_enemy != null && _enemy.enemy_type == E_ENEMY_TYPES.ENEMY_BOSS)
            {
                freeze();
            }
            else
            {
                moveBackPanic();
            }
        }
        protected void freeze()
        {
            setStateTrigger(trigerEnemyMagick);
            CUnitController.Instance.removeWorkerTarget(target, false);
            // One freeze object per worker is created on first use and reused. FreeMe is
            // subscribed only at creation, so repeated freezes add no extra listeners.
            if (!freezObj)
            {
                freezObj = Instantiate(CUnitController.Instance.WorkerFreezObj);
                freezObj.LevelStart();
                freezObj.config.arr_stage[0].interaction.EndInteraction.AddListener(FreeMe);
            }

            // Each freeze moves the object onto the worker, ties it to the nearest waypoint, sets
            // stage 1 and enables its collider.
            freezObj.transform.position = transform.position;
            freezObj.gameObject.SetActive(true);
            freezObj.placePos = CWaypoins.Instance.getNearPoint(transform.position);
            freezObj.setCurentDanger(false);
            freezObj.config.current_stage = 1;
            freezObj.GetComponent<Collider2D>().enabled = true;


            pauseMove(true);
        }

        /// <summary>
        /// Called when the freeze object's interaction ends; the worker then flees home.
        /// </summary>
        public virtual void FreeMe()
        {
            setStateTrigger(trigerFinishWork);
            moveBackPanic();
        }
        /// <summary>
        /// Arrived at home clears the scare flag and the particle effect set here.
        /// </summary>
        protected void moveBackPanic()
        {
            speed = run_speed;
            StateMashine.SetFloat(floatSpeed, speed);
            isScary = true;
            setEffectByName("scary_particle", true);
            goHome();
        }
        protected void putToSleep()
        {
            setStateTrigger(trigerEnemyMagick);
            pauseMove(true);
        }

        public override void setVisible(bool visible)
        {
            base.setVisible(visible);
            if (starObject)
            {
                starObject.GetComponent<Renderer>().enabled = visible;
            }
        }

        bool GetResoursesFromTarget()
        {
            if (!target)
            {
                return false;
            }
            // AddHidenResources receives the stage income even when it is null or empty. Only
            // non-empty income gets the bonus and goes into the bag.
            var resFromTargetAndBonus = target.config.getCurrentStage().Incom.Resources;
            CLevelController.Instance.AddHidenResources(resFromTargetAndBonus);
            if (resFromTargetAndBonus == null || resFromTargetAndBonus.isEmpy())
            {
                return false;
            }
            resFromTargetAndBonus = CLevelController.Instance.UseAllIncomeResourcesBonus(resFromTargetAndBonus);
            if (!is_bag)
            {
                CLevelController.Instance.AddResource(resFromTargetAndBonus);
            }
            else
            {
                bag = resFromTargetAndBonus;
            }

            return is_bag;
        }

        /// <summary>
        /// Plays the named state on layer 2 and starts the timer that Update and isDefenseless
        /// read.
        /// </summary>
        public void SetWorkAnimation(string animationName, float animationTime)
        {
            toolsActivator.SetReady();
            StateMashine.Play(animationName, 2);
            startWorkTime = Time.time;
            workTime = animationTime;
        }

        public AudioClip AddResSound;
        protected override void Arrived()
        {
            Debug.Log("Arrived");
            // With a target, the worker starts work and turns to the target's FinalDirection.
            if (target)
            {
                target.startWorking(this);
                setStateTrigger(trigerArived);
                nextDirection(target.FinalDirection, false);
            }
            else
            {
                // At home, the bag is added to the level with a sound, and the carry and scare
                // states are cleared. Visibility then follows invisible_wait_state.
                if (isInHome())
                {
                    
                    StateMashine.SetFloat(floatBag, 0f);
                    setEffectByName("scary_particle", false);
                    setVisible(!invisible_wait_state);
                    if (bag != null)
                    {
                        CLevelController.Instance.AddResource(bag);
                        CSoundManager.StartSound(this, GetComponentInChildren<AudioSource>(), AddResSound);
                    }
                    bag = null;
                    isScary = false;
                    nextDirection(transform.position - new Vector3(0, 1), false);
                    // Fires ArivedHome only when the layer is not already in InHome, so a worker
                    // at home is not sent through the transition again.
                    if (!getCurrentStateInfo().IsName("InHome"))
                    {
                        setStateTrigger(trigerArivedHome);
                    }
                }

                // Wandering workers head for another random free point, whether or not they are at
                // home.
                if (walking_wait_state)
                {
                    speed = walk_speed;
                    StateMashine.SetFloat(floatSpeed, speed);
                    moveTo(CWaypoins.Instance.getRandomFreePoint());
                }
            }
        }

        /// <summary>
        /// With a target, the task goes back to CUnitController. Without one, the worker panics
        /// home and the base handling runs.
        /// </summary>
        protected override void problemOnRoad(CUniversalObject problem)
        {
            if (target)
            {                
                CUnitController.Instance.removeWorkerTarget(target, false);
            }
            else
            {
                moveBackPanic();
                base.problemOnRoad(problem);
            }
        }

        public bool bagContainsKey(Sprite key)
        {
            return bag != null ? bag.ContainsKey(key) : false;
        }

        public void resetBag()
        {
            bag = null;
        }

        /// <summary>
        /// Returns 0 when there is no bag or the key is missing.
        /// </summary>
        public int getBagProductCount(Sprite key)
        {
            int count = 0;
            if (bag != null)
            {
                bag.TryGetValue(key, out count);
            }
            return count;
        }

        public void goHome()
        {
            if (isDance)
            {
                return;
            }
            // A worker already at home goes straight to Arrived instead of pathing.
            if (isInHome())
            {
                Arrived();
                return;
            }
            base.goHome();
        }

        /// <summary>
        /// Sends the worker home while isInactiv is still true, then fires GoToWork and ResetTask
        /// in that order before activating it.
        /// </summary>
        public void AddThisWorker()
        {
            CUnitController.Instance.AddWorker(this);
            goHome();
            setStateTrigger(trigerGoToWork);
            setStateTrigger(trigerResetTask);
            isInactiv = false;
            invisible_wait_state = true;
        }
    }
}

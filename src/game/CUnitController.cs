/*
 * Manages the pool of worker units that live in a home building: it spawns them at level start,
 * queues requests from objects that need a worker, and each frame sends a matching free worker to
 * each queued request. instantiateWorkers creates every instance up front, and only the first
 * workersCount slots plus the special slot at index inGameMaxWorkers are switched on; purchases,
 * artefacts and road workers fill further slots in order. addWorkerTarget fills the worker_targets
 * queue, Update drains it, and removeWorkerTarget and endLevelDance prune it. A price list indexed
 * by upgrade_stage drives the upgrade button and its tooltip. refreshWorkerIcons indexes workers,
 * so the pool from LevelStart must exist by the time Update runs.
 */
using UnityEngine;
using QPath;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;


namespace game {

    [System.Serializable] public class BubbleInfoEvent : UnityEvent<BubbleInfo> {}

    /// <summary>
    /// Scene singleton that owns the worker slots and dispatches them to requests.
    /// </summary>
    public class CUnitController : MonoBehaviour {

        /// <summary>
        /// Minimum gap in seconds between two workers leaving home; Update pushes
        /// nextWorkerCanLeaveHomeAt this far ahead after each dispatch.
        /// </summary>
        private const float workersTimeSpace = 0.1f;

        /// <summary>
        /// Set in OnEnable, so the last enabled controller becomes the instance.
        /// </summary>
        public static CUnitController Instance { get; private set; }
        /// <summary>
        /// Waypoint nearest the door, found in LevelStart; road workers added later get it as their
        /// home point.
        /// </summary>
        public Point place_pos;

        [SerializeField] private CWorker WorkerPrefrab;

        [SerializeField] private bool IsSadEnd;

        /// <summary>
        /// Index inGameMaxWorkers holds the special worker; indices below workersCount hold the
        /// activated regular workers.
        /// </summary>
        private List<CWorker> workers = new List<CWorker>(10);
        /// <summary>
        /// Count of activated regular slots, which is also the index of the next slot to fill.
        /// </summary>
        [SerializeField] private int workersCount = 1;
        /// <summary>
        /// With 4 here, instantiateWorkers creates 5 instances: indices 0 to 3 are regular and
        /// index 4 is special.
        /// </summary>
        [SerializeField] private int inGameMaxWorkers = 4;

        /// <summary>
        /// Pending requests, served oldest first because Update scans from index 0.
        /// </summary>
        private List<WorkerTarget> worker_targets;
        /// <summary>
        /// One price per purchase; upgrade_stage picks the current one.
        /// </summary>
        [SerializeField] private List<ResourceList> upgrade_price;
        /// <summary>
        /// Advanced only by AddWorker() and never beyond the last price.
        /// </summary>
        private int upgrade_stage = 0;

        public float default_speed = 0.04f;
        public float slow_speed = 0.02f;
        public float debug_default_speed = 0.08f;

        private List<CImageHolder> workerIcons = new List<CImageHolder>();

        /// <summary>
        /// Overwritten from the level config in LevelStart and compared with start_worker_count to
        /// decide when purchases stop.
        /// </summary>
        private int max_worker_count = 1;
        private int start_worker_count = 1;

        //  UI
        private Button upgrade_button;

        // звуки
        public AudioClip add_worker_sound;
        public AudioClip scary_sound;
        public AudioClip fairy_sound;

        public Vector3 door_position { get; private set; }

        public CUniversalObject WorkerFreezObj;

        /// <summary>
        /// A worker standing at home may be picked only after this time; workers already out are
        /// not held back.
        /// </summary>
        private float nextWorkerCanLeaveHomeAt;

        private void OnEnable() {
            Instance = this;
        }

        void Awake() {

            worker_targets = new List<WorkerTarget>(10);

            // Collects icons from children named "1", "2", "3" and so on, stopping at the first
            // missing number; children 1 to 3 give three icons.
            Transform workers_icons_container = transform.Find("workers");
            Transform worker_icon = workers_icons_container.Find("1");
            int i = 2;
            while(worker_icon != null) {
                workerIcons.Add(worker_icon.GetComponent<CImageHolder>());
                worker_icon = workers_icons_container.Find( i.ToString() );
                i++;
            }

            // Plays the add-worker sound through AudioSource added at runtime.
            audio = gameObject.AddComponent<AudioSource>();
            audio.loop = false;
            audio.clip = add_worker_sound;

            nextWorkerCanLeaveHomeAt = Time.time;
        }
        
        public void LevelStart() {
            // The worker prices come from the scene, one per purchase; the last one repeats.
            if (upgrade_price == null) upgrade_price = new List<ResourceList>();

            // The door is the "waypoint" child's position when one exists, else the building's own
            // position.
            Vector3 _pos = transform.position;
            Transform waypoint = transform.Find("waypoint");
            if (waypoint) {
                _pos = waypoint.position;
            }
            door_position = _pos;
            place_pos = CWaypoins.Instance.getNearPoint(_pos);
            instantiateWorkers();

            if (CLevelConfig.Instance)
                max_worker_count = CLevelConfig.Instance.max_worker_count;

            // Without a profile manager the faster debug speed is used for every worker.
            if (!CProfileManager.isExist()) {
                default_speed = debug_default_speed;
            }

            foreach(CWorker worker in workers) {
                worker.speed = default_speed;
            }

            // Re-evaluates the upgrade button whenever the level's resource counts change.
            CLevelController.Instance.OnResourceCountChange.AddListener( updateButtonState );

            var canvas = transform.Find("ControllerCanvas");
            if (canvas) {
                upgrade_button = canvas.Find("upgrade_button").GetComponent<Button>();
                // Shows the canvas only when a purchase is possible, e.g. max 3 against start 1.
                canvas.gameObject.SetActive(max_worker_count > start_worker_count);
            }

            updateButtonState();
        }
        /// <summary>
        /// создаются юниты, из них активными становижться те, что вычисляються из профайла игрока.
        /// </summary>
        private void instantiateWorkers() {
            Vector3 _pos = place_pos.position;
            // Uses <= so the loop makes inGameMaxWorkers + 1 instances, the extra one being the
            // special slot.
            for (int i = 0; i <= inGameMaxWorkers; i++) {
                // Each home spot comes from a "worker{i}_pos" child, falling back to the building
                // position.
                _pos = getCastleWorkerOffset(i);
                CWorker _worker = Instantiate(WorkerPrefrab);
                _worker.transform.position = _pos;
                _worker.setHomePoint(_pos, true);
                _worker.starActive = false;
                workers.Add(_worker);
            }

            // Clears isInactiv only on the first workersCount instances; the rest wait for a
            // purchase or artefact.
            for (int i = 0; i < workersCount; i++) {
                workers[i].isInactiv = false;
            }

            workers[inGameMaxWorkers].starActive = true;

            // Reused buffer for getFreeHero, sized to the pool so it need not grow.
            freeWorkers = new List<CWorker>(workers.Count);
        }

        /// <summary>
        /// этот метод вызываеться из бафа - артефакт
        /// прирешении уровня данный юнит исчезает!
        /// </summary>
        public void AddArtefactWorker() {
            // Activates the next slot and counts it; AddWorker() also goes through here.
            CSoundManager.StartSound(this, audio, add_worker_sound, 0);
            workers[ workersCount ].isInactiv = false;
            workersCount++;
        }

        /// <summary>
        /// Toggles only the special slot, leaving workersCount untouched.
        /// </summary>
        public void MagickWorkerSetActiv(bool activ) {
            workers[inGameMaxWorkers].isInactiv = !activ;
        }

        /// <summary>
        /// Read-only view over the live list, so callers see later slot replacements.
        /// </summary>
        public IList<CWorker> getWorkers() {
            return workers.AsReadOnly();
        }
        /// <summary>
        /// УСТАНАВЛИВАЕТ нового юнита по достижению нужного объема ресурсов
        /// </summary>
        public void AddWorker() {

            //  check enogues resources
            if ( !CLevelController.Instance.EnoughAndConsiderPrice( upgrade_price[upgrade_stage] ) )
                 return;

            // Reached only after the level controller accepts the current price.
            CInGameAwards.Instance.addProgress("workers_ready", 1);

            //отмечем что в этом месте ресурсы кончились!
            Transform castle = transform.Find("castle");
            // Advances the castle picture one sprite per purchase.
            if (castle)
                castle.GetComponentInChildren<CImageHolder>().NextSprite();

            //  устанавливаем нового бегуна
            AddArtefactWorker();

            // Stops purchases at the cap: with start 1 and max 3, stage 0 gives 0+1+1=2 so the
            // stage advances, and stage 1 gives 1+1+1=3 so the button is hidden.
            if ( max_worker_count <= (upgrade_stage + start_worker_count +1) ) {

                //  кнопка работника становиться недоступна - макс уровень
                upgrade_button.gameObject.SetActive(false);
                mouseExitButton();

            }else {

                // следующая цена работника
                if (upgrade_stage < (upgrade_price.Count-1))
                    upgrade_stage++;

                // Refreshes the button and tooltip so they show the next price.
                updateButtonState();
                mouseEnterUpgradeButton();
            }

            CSoundManager.StartSound(this, audio, add_worker_sound, 0);
        }

        private void updateButtonState() {
            if (! upgrade_button) return;

            // Enables the button only if the current price is affordable.
            upgrade_button.interactable = CLevelController.Instance.EnoughResources(upgrade_price[upgrade_stage], false);
        }

        /// <summary>
        /// добавляем юнита, который вышел из башни команды, чтобы занять место из массива
        /// </summary>
        /// <param name="_road_worker">Road worker.</param>
        public void AddWorker (CWorker _road_worker) {

            CInGameAwards.Instance.addProgress("workers_ready", 1);

            Vector3 _pos = place_pos.position;
            _road_worker.setHomePoint(_pos, false);
            workers[workersCount] = _road_worker;
            _road_worker.speed = default_speed;
            workersCount++;
        }

        /// <summary>
        /// запускается артефактом, что ускоряет юнитов
        /// </summary>
        public void speedUp(float delta_speed, bool isChangeEffect = false) {
            // Adds the delta to every worker's run speed; unless isChangeEffect is set, the fast
            // effect turns on for a positive delta and off otherwise.
            foreach (CWorker worker in workers) {
                if ( !isChangeEffect )
                        worker.setEffectByName("fast_particle", delta_speed > 0);
                worker.ChangeRunSpeed(delta_speed);
            }
        }

        /// <summary>
        /// На этом этой метод определяет координату юнита по замку
        /// </summary>
        /// <returns>The castle worker offset.</returns>
        public Vector3 getCastleWorkerOffset(int workerIndex=-1) {
            // Without an index it looks one past the activated count: with workersCount 2 it finds
            // "worker3_pos".
            if (workerIndex < 0) workerIndex = workersCount + 1;
            Vector3 _pos = transform.position;
            Transform worker_pos = transform.Find("worker"+ workerIndex +"_pos");
            if (worker_pos) _pos = worker_pos.position;
            return _pos;
        }

        /// <summary>
        /// Обработчки событий UI
        /// показывает подсказку "добавить одного рабочего"
        /// </summary>
        public void mouseEnterUpgradeButton () {
            Vector3 pos = transform.Find("ControllerCanvas").position;
            // The tooltip sits at the canvas and shows the current price.
            CLevelController.Instance.Bubble.ShowBubble( new BubbleInfo("worker_inc_building", pos, this.upgrade_price[ upgrade_stage ], null, 2, null) );
        }
        /// <summary>
        /// обработчик событий UI
        /// скрывает подсказку "добавить одного рабочего"
        /// </summary>
        public void mouseExitButton() {
            CLevelController.Instance.Bubble.hideBubble();
        }

        void Update() {
            if (worker_targets == null) return;

            // For each request it tries the preferred type, then the fallback type, and leaves the
            // request queued if neither has a free worker.
            for (int i = 0; i < worker_targets.Count; i++) {
                Point targetPoint = worker_targets[i].target.getPlacePos();
                CWorker _worker = getFreeHero( worker_targets[i].firstWorkerType, targetPoint );
                if (_worker == null) {
                    _worker = getFreeHero( worker_targets[i].secondWorkerType, targetPoint );
                }
                if (_worker == null) continue;

                _worker.addTarget ( worker_targets[i].target );
                // Removing the request and stepping i back keeps the next request from being
                // skipped.
                worker_targets.RemoveAt(i);
                // Throttles the next worker that would leave home, so workers walk out one at a
                // time.
                nextWorkerCanLeaveHomeAt = Time.time + workersTimeSpace;
                i--;
            }

            refreshWorkerIcons();
        }

        private List<CWorker> freeWorkers;
        static System.Predicate<CWorker> reachableDestinationCheck;

        /// <summary>
        /// берем 1 рабочего из массива, если массив пуст то NULL
        /// </summary>
        /// <returns>The free hero.</returns>
        CWorker getFreeHero(E_PEOPLE_TYPE type, Point targetPoint) {

            // Candidates must be free, match the type, and either be out already or be allowed to
            // leave home now.
            freeWorkers.Clear();
            // ищим свободных рабочих
            foreach (CWorker worker in workers) {
                if (worker.isFreeState() &&
                    CommonIncludes.IncludePeopleType( type, worker.hero_type ) ) {
                    if ( !worker.isInHome() || nextWorkerCanLeaveHomeAt < Time.time )
                        freeWorkers.Add(worker);
                }
            }

            if (freeWorkers.Count <= 0) return null;
            // A lone candidate is returned without any path search.
            if (freeWorkers.Count == 1) return freeWorkers[0];

            // выбираем куда идти
                CWaypoins.Instance.MarkAllReachablePointFrom( targetPoint );
                CWorker nearest = null;
                int nearestHops = int.MaxValue;
                foreach (var worker in freeWorkers) {
                    var searchCost = worker.getLastRoadPoint().search_cost;
                    // Lowest cost wins, ties keep the earlier worker, and null comes back when no
                    // candidate can reach the target.
                    if (searchCost >= 0 && searchCost < nearestHops) {
                        nearestHops = searchCost;
                        nearest = worker;
                    }
                }
                return nearest;
        }

        void refreshWorkerIcons() {
            int count = 0;
            int freeCount = 0;

            // freeCount counts active workers (special slot plus the first workersCount) and count
            // counts those of them at home.
            if (!workers[inGameMaxWorkers].isInactiv) {
                freeCount++;
                if (workers[inGameMaxWorkers].isInHome()) {
                    count++;
                }
            }

            for ( var i = 0; i < workersCount; i++ ) {
                if (!workers[i].isInactiv) {
                    freeCount++;
                    if (workers[i].isInHome()) {
                        count++;
                    }
                }
            }

            //  меняем иконки над башней тех, что собрались
            for (var i = 0; i < workerIcons.Count; i++) {
                // Icon i shows when i < freeCount and uses sprite 1 when i < count: with 3 active
                // and 1 at home, icons 0 to 2 show and only icon 0 uses sprite 1.
                workerIcons[i].SetSpriteByIndex( i < count ? 1 : 0);
                workerIcons[i].gameObject.SetActive( i < freeCount );
            }
        }
  
        /// <summary>
        /// этот метод вызывается из обьекта, которому нужен юнит.
        /// </summary>
        /// <param name="_target">Target.</param>
        public void addWorkerTarget(CUniversalObject _target, E_PEOPLE_TYPE type, E_PEOPLE_TYPE secondType = E_PEOPLE_TYPE.E_TIME) {
            Debug.Log("addWorkerTarget " + _target);
            // The fallback type defaults to E_TIME when the caller gives none.
            worker_targets.Add( new WorkerTarget(_target, type, secondType ) );
            // The award advances only when an add makes the queue exactly 5 long.
            if ( CInGameAwards.Instance && worker_targets.Count == 5 ) CInGameAwards.Instance.addProgress("ach_wreath", 1);
        }

        /// <summary>
        /// этот метод вызывается из обьекта, которому не нужен узнит 
        /// вызывается принудительно объектом для того чтобы отменить выбор работника
        /// </summary>
        /// <param name="_target">Target.</param>
        public void removeWorkerTarget(CUniversalObject _target, bool all_targets=false) {
            if (_target == null) return;
            if ( CInGameAwards.Instance ) CInGameAwards.Instance.addProgress("ach_heand", 1);
            // The target resets before any queue entry or assignment is removed.
            _target.resetObject(all_targets);
            // Walks backwards so RemoveAt does not shift entries still to be checked.
            for (int i = worker_targets.Count-1; i >= 0; i--) {
                if (worker_targets[i].target == _target) {
                    worker_targets.RemoveAt(i);
                    // For a single removal, a queued match ends the call, so assigned workers are
                    // checked only when nothing was queued.
                    if (!all_targets) return;
                }
            }
            for(int i = 0; i < workers.Count; i++) {
                if (workers[i].getTarget() == _target) {
                    workers[i].removeTarget(_target);
                    if (!all_targets) return;

                }
            }
        }

        public bool GetIsSad() {
            return IsSadEnd;
        }

        public bool endLevelDance() {
            // Clearing the queue stops Update from sending more workers after the level ends.
            worker_targets.Clear();
            foreach (CWorker worker in workers) {
                // Workers dance unless the ending is the sad one, which is also returned.
                worker.setDanceState(!IsSadEnd);
            }
            Debug.Log("dance");
            return IsSadEnd;
        }

        public CWorker getWorkerByType( E_PEOPLE_TYPE type) {
            for(int i = 0; i < workers.Count; i++) {
                // Returns the first match in slot order, inactive workers included.
                if ( CommonIncludes.IncludePeopleType(type, workers[i].hero_type) ) {
                    return workers[i];
                }
            }
            return null;
        }

        /// <summary>
        /// проверяет есть ли такой герои, запущен он из стартового положения, или заспавнен потом
        /// в том случае если герой заспавнен - выпускать его наружу рано
        /// </summary>
        public bool HeroExist(E_PEOPLE_TYPE type) {
            // E_TIME requests need no worker, so they always count as present.
            if (type == E_PEOPLE_TYPE.E_TIME) return true;
            CWorker worker = getWorkerByType(type);
            if (worker != null)
                return !worker.isInactiv;
            return false;
        }

        /// <summary>
        /// даная функция запускаеться для того чтобы проверить не блокируюет ли дорогу смерть, какашка или другой юнит
        /// </summary>
        public bool HeroCanCame (E_PEOPLE_TYPE type, Point to, bool isAlarm = false) {
            // E_TIME and E_CLICK requests never need a path check.
            if (type == E_PEOPLE_TYPE.E_TIME) return true;
            if (type == E_PEOPLE_TYPE.E_CLICK) return true;
            CWorker hero = getWorkerByType(type);
            if (hero == null) {
                // With no worker of that type, the alarm goes to the level's hero of that type if
                // one is registered.
                if ( isAlarm && CLevelController.Instance.hero_list.ContainsKey(type) ) CLevelController.Instance.hero_list[type].StartAlarm();
                return false;
            }
            // Checks the road from the hero's home to the target; a null danger point means the
            // road is clear.
            Point dangerPoint = CWaypoins.Instance.isRoadDanger(hero.homePoint, to, isAlarm);
            if (isAlarm)
                CLevelController.Instance.showDanger(dangerPoint);
            return dangerPoint == null;
        }

        /// <summary>
        /// используеться для тестовых целей - чтобы добавить особенного героя
        /// </summary>
        public void AddHero(CWorker hero) {
            // Appends past the special slot, outside the numbered slot scheme.
            workers.Add (hero);
        }

        /// <summary>
        /// по типу проверяет есть ли герой такого типа в башне. если есть - его можно активировать!
        /// </summary>
        public CHero GetHero(E_PEOPLE_TYPE type) {
            foreach (CWorker worker in workers) {
                if (CommonIncludes.IncludePeopleType( type, worker.hero_type )) {
                    // The first matching worker is cast to CHero, which throws
                    // InvalidCastException if it is another kind.
                    return (CHero)worker;
                }
            }
            return null;
        }

        /// <summary>
        /// заменяем героя на рядового
        /// </summary>
        public void ReplaceHero(CWorker hero, CWorker to) {
            // Matches by reference; an unknown hero leaves the list unchanged.
            var index = workers.FindIndex( (CWorker h) => {
                    return hero == h;
                });
            if (index < 0) return;
            workers[index] = to;
        }

        public void ScareAllWorkers() {
            foreach (CWorker worker in workers) {
            }
        }

        /// <summary>
        /// возвращает список юнитов, находящихся в данной зоне
        /// </summary>
        public List<CWorker> getWorkersInZone(Bounds zone, bool only_workers=true) {
            List<CWorker> res = new List<CWorker>();
            foreach(var worker in workers) {
                Vector3 _pos = worker.gameObject.transform.position;
                // The z is set to the zone's centre, so only x and y decide membership.
                _pos.z = zone.center.z;
                if (zone.Contains(_pos) && worker.isVisible())
                    res.Add(worker);
            }

            // By default keeps only plain E_WORKER units.
            if (only_workers)
                res.RemoveAll( worker => {
                    return worker.hero_type != E_PEOPLE_TYPE.E_WORKER;
                });
            return res;
        }

        AudioSource audio;

    }

    /// <summary>
    /// Queued request: the object needing a worker, the preferred type and the fallback type Update
    /// tries second.
    /// </summary>
    struct WorkerTarget {
        public CUniversalObject target;
        public E_PEOPLE_TYPE firstWorkerType;
        public E_PEOPLE_TYPE secondWorkerType;

        public WorkerTarget (CUniversalObject _target, E_PEOPLE_TYPE _firstType, E_PEOPLE_TYPE _secondType) {
            target = _target;
            firstWorkerType = _firstType;
            secondWorkerType = _secondType;
        }
        public void setSecondWorkerType(E_PEOPLE_TYPE _secondType) {
            secondWorkerType = _secondType;
        }
    }

}

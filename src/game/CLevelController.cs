/*
 * Runs one game level. It holds the resource stock, updates the on-screen counters, registers
 * every CUniversalObject in the scene, checks and spends costs, applies income bonuses, and
 * handles the menu, scroll and pause panels and the end-of-level sequence. Awake creates the
 * collections and sets Instance. Start adds the starting resource, registers the objects and finds
 * the child panels, so methods that read those panels depend on Start having run. Other components
 * reach the controller through Instance. The Escape key and setLevelComplete drive the state
 * changes, and the level ends when CLevelResult.show is called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine.UI;

#pragma warning disable 0618

namespace game
{
    public class CLevelController : MonoBehaviour, ISerializationCallbackReceiver
    {
        public static CLevelController Instance { get; private set; }

        public List<CUniversalObject> objects_list { get; private set; }

        /// <summary>
        /// Keyed by hero type. Dictionary.Add throws if two objects register the same type.
        /// </summary>
        public Dictionary<E_PEOPLE_TYPE, CUniversalObject> hero_list { get; private set; }

        public UnityEvent OnResourceCountChange;
        public CBubble Bubble;

        public List<UnityEngine.UI.Text> resource_text;

        public int resource_collected { get; private set; }
        public int buildings_built { get; private set; }

        public CIncomeText IncomeTextPrefrab;
        public Transform incomParent;   //родитель для всех прилетающих текстов с ресурсами(чтобы небыло ломания кнопок)

        /// <summary>
        /// Holds the whole stock, including hidden entries for which ResourceList.isNeedShow is
        /// false. Those are added through AddHidenResources.
        /// </summary>
        private ResourceList resource;

        //бонусы полученные героями или встречающиеся по ходу уровня, дают какое-то кол-во ресурсов поступающих при сборе
        private ResourceList bonus_income_resource;
        /// <summary>
        /// Holds extra income per resource as a percentage. UseAllIncomeResourcesBonus applies it
        /// before the flat bonus.
        /// </summary>
        private ResourceList bonus_income_resource_percent;

        private GameObject level_results_panel;
        private GameObject in_game_menu_panel;
        private GameObject scroll_panel;
        private Transform fireworks;

        /// <summary>
        /// Set once by setLevelComplete. It makes later calls do nothing and counts as an open
        /// panel in isUIPanelVisible.
        /// </summary>
        private bool is_level_complete;

        /// <summary>
        /// OnAfterDeserialize copies this array into the static ResourceList.BaseResources.
        /// </summary>
        public Sprite[] BaseResources;  //ресурсы минимального набора

        public AudioClip end_level_clip;
        public AudioClip end_level_sad_clip;
        AudioSource audioSource;

        private CObjectivesController objectivesController;

        private float firework_timer = -1;

        private CLevelResult levelResultPanel;

        void Awake()
        {
            this.GetComponent<Canvas>().worldCamera = Camera.main;
            resource = new ResourceList(new int[0]);
            objects_list = new List<CUniversalObject>();
            hero_list = new Dictionary<E_PEOPLE_TYPE, CUniversalObject>();
            Instance = this;
            bonus_income_resource = new ResourceList();
            bonus_income_resource_percent = new ResourceList();
            // The added AudioSource plays the end-of-level clips.
            audioSource = gameObject.AddComponent<AudioSource>();
            Bubble = gameObject.GetComponent<CBubble>();
            // The craft panel fills its recipe list and hides itself before its own OnEnable runs.
            foreach (CCraftController craft in GetComponentsInChildren<CCraftController>())
                craft.LevelControlAwake();
        }

        // Use this for initialization
        void Start()
        {
            objectivesController = gameObject.GetComponentInChildren<CObjectivesController>();

            // Starts the unit controller before any resources or objects are registered.
            CUnitController.Instance.LevelStart();

            // On easy difficulty the background with the timer is hidden and the one without it is
            // shown.
            bool isEasy = CProfileManager.CurrentProfileDifficulty == DIFFICULTY_NAMES.EASY;
            GameObject.Find("bg_top_timer").SetActive(!isEasy);
            GameObject.Find("bg_top_no_timer").SetActive(isEasy);

            //добавляем стартовый ресурс
            AddResource(CLevelConfig.Instance.start_resorce, new Vector3(-10, -10, -10));

            updateResourceStrings();

            // Registers objects before the panels are looked up. Panel checks therefore work only
            // after Start returns.
            addAllObjects();

            if (this.transform.Find("fireworks"))
            {
                fireworks = this.transform.Find("fireworks");
                fireworks.gameObject.SetActive(false);
            }

            if (this.transform.Find("level_number_text") && TextReplaceController.isInstance)
            {
                Text level_number = this.transform.Find("level_number_text").GetComponent<Text>();
                level_number.text = TextReplaceController.getLevelName(GameController.Current_level_number);
            }

            level_results_panel = this.transform.Find("level_result_panel").gameObject;
            in_game_menu_panel = this.transform.Find("in_game_menu").gameObject;
            scroll_panel = this.transform.Find("scroll_panel").gameObject;

            // Includes inactive children and takes the first match. It throws if there is none.
            levelResultPanel = gameObject.GetComponentsInChildren<CLevelResult>(true)[0];

            CSoundManager.SetAllSoundVolume();

            this.transform.Find("start_panel").gameObject.SetActive(true);
        }

        /// <summary>
        /// Counts of zero or less show no text.
        /// </summary>
        public void showIncomeText(Sprite resSprite, int count, Vector3 pos, bool isDoorPosition)
        {
            if (count <= 0)
                return;
            var incomeText = Instantiate(IncomeTextPrefrab);
            incomeText.transform.SetParent(incomParent);
            StartCoroutine(incomeText.show(count, resSprite, pos, isDoorPosition));
        }

        /// <summary>
        /// Adds one of the four base resources at random without the isNeedShow filter.
        /// Random.Range(0, 6) gives 0 to 5, so the count is 20, 25, … or 45.
        /// </summary>
        public void AddRandomRes(Vector3 pos)
        {
            int[] res_arr = { 0, 1, 2, 3 };
            int res_index = UnityEngine.Random.Range(0, res_arr.Length);
            Sprite sprite = ResourceList.BaseResources[res_arr[res_index]];
            int count = UnityEngine.Random.Range(0, 6) * 5 + 20;
            resource.AddResource(sprite, count);
            updateResourceStrings();

            CIncomeText incomeText = Instantiate(IncomeTextPrefrab);
            incomeText.transform.SetParent(incomParent);
            StartCoroutine(incomeText.show(count, sprite, pos, false));
        }

        public void AddResource(ResourceList res)
        {
            // A NaN x in the position means none was given, and the income texts then start at the
            // unit controller's door position.
            AddResource(res, CommonIncludes.NanVector3);
        }

        //добавляет ресурс
        public void AddResource(ResourceList res, Vector3 pos)
        {
            // Only shown kinds are added to the stock here. Hidden kinds go through
            // AddHidenResources.
            foreach (var pair in res)
            {
                if (ResourceList.isNeedShow(pair.Key))
                    resource.AddResource(pair.Key, pair.Value);
            }

            updateResourceStrings();

            bool is_door_pos = float.IsNaN(pos.x);
            if (is_door_pos)
                pos = CUnitController.Instance.door_position;

            foreach (var pair in res)
            {
                if (ResourceList.isNeedShow(pair.Key))
                {
                    showIncomeText(pair.Key, pair.Value, pos, is_door_pos);
                    // Shown kinds that are not base resources are also added to the inventory UI.
                    if (!ResourceList.isBase(pair.Key))
                        CUIinventory.ChangeInventoryObject(pair.Key, pair.Value);
                }
            }
        }

        /// <summary> Показывает затраченные на постройку объекты </summary>
        public void AddHidenResources(ResourceList res)
        {
            // Every entry counts toward awards, but only hidden kinds are added to the stock.
            CInGameAwards.Instance.addProgress(res);

            foreach (var pair in res)
            {
                if (!ResourceList.isNeedShow(pair.Key))
                    resource.AddResource(pair.Key, pair.Value);
            }
            OnResourceCountChange.Invoke();
        }
        
        //обновляет строки количества ресурсов на экране
        private void updateResourceStrings()
        {
            // resource_text must run parallel to BaseResources and hold at least as many entries,
            // or the loop throws.
            for (int i = 0; i < ResourceList.BaseResources.Length; i++)
                resource_text[i].text = resource[ResourceList.BaseResources[i]].ToString();

            OnResourceCountChange.Invoke();
        }

        //добавляет все объекты
        public void addAllObjects()
        {
            objects_list.AddRange(FindObjectsOfType<CUniversalObject>());

            foreach (var obj in objects_list)
            {
                // The altars are matched by GameObject name. Objects under a CHero parent are
                // keyed by that hero's type.
                if (obj.name == "WarriorAltar")
                    hero_list.Add(E_PEOPLE_TYPE.E_HERO_WARRIOR_POW, obj);
                if (obj.name == "DruidAltar")
                    hero_list.Add(E_PEOPLE_TYPE.E_HERO_DRUID_POW, obj);

                if (obj.transform.parent 
                    && obj.transform.parent.GetComponent<CHero>())
                    hero_list.Add(obj.transform.parent.GetComponent<CHero>().hero_type, obj);

                // Each object is started only after it is registered. ChangeDanger then runs once
                // for all of them.
                obj.LevelStart();
            }
            ChangeDanger();
        }

        //говорит объектам что изменилась карта опасностей
        public void ChangeDanger()
        {
            // Marks the waypoints reachable from the unit's position first. Each object then reads
            // the search cost of its own place.
            CWaypoins.Instance.MarkAllReachablePointFrom(CUnitController.Instance.place_pos);

            foreach (var item in objects_list)
            {
                int search_cost = item.getPlacePos().search_cost;
                // A negative search_cost marks a place that can't be reached from the unit
                // position.
                item.SetReachableMarkActiv(search_cost >= 0);
            }
        }

        public void changeStage(CUniversalObject _obj)
        {
            objectivesController.UpdateReadyInfo(_obj.Name);
        }

        /// <summary>
        /// Counts the objects that match both the name and the current stage.
        /// </summary>
        public int getObjectCount(string _name, int _stage)
        {
            int count = 0;
            foreach(var item in objects_list)
            {
                if (item.Name == _name && item.config.current_stage == _stage)
                    count++;
            }
            return count;
        }

        public CUniversalObject getObjectByPlacePos(Point place_pos)
        {
            // Returns null when no object is at that place.
            return objects_list.Find(item => item.getPlacePos() == place_pos);
        }

        public int getInventoryObjectCount(Sprite _sprite)
        {
            if (!resource.ContainsKey(_sprite))
                return 0;
            return resource[_sprite];
        }

        public bool isUIPanelVisible()
        {
            bool isCraftPanelVisible = false;
            if (CCraftController.Instance != null)
                isCraftPanelVisible = CCraftController.Instance.panel_visible;

            // The non-short-circuit | always calls isBaseUIPanelVisible, which needs the panels
            // found in Start.
            return isCraftPanelVisible | is_level_complete 
                | isBaseUIPanelVisible();
        }

        public bool isBaseUIPanelVisible()
        {
            bool isDialogPanelVisible = false;
            bool isGuidePanelVisible = false;

            if (this.gameObject.GetComponent<CDialog>())
                isDialogPanelVisible = this.gameObject.GetComponent<CDialog>().DialogPanel.activeSelf;

            if (this.transform.Find("Guide_panel"))
                isGuidePanelVisible = this.transform.Find("Guide_panel").gameObject.activeSelf;

            // The scroll_panel and Circle_minigame_panel children must exist, or these lookups
            // throw.
            var isScrollPanelActive = this.transform.Find("scroll_panel").gameObject.activeSelf;
            var isCircleGamePanelActive = this.transform.Find("Circle_minigame_panel").gameObject.activeSelf;

            return level_results_panel.activeSelf
                | in_game_menu_panel.activeSelf
                | isDialogPanelVisible
                | levelResultPanel.gameObject.activeSelf
                | isGuidePanelVisible
                | isScrollPanelActive
                | isCircleGamePanelActive;
        }

        void Update()
        {
            // Escape only opens the menu. Closing it is left to showInGameMenu(false).
            if (Input.GetKeyDown(KeyCode.Escape))
                showInGameMenu(true);
        }

        public void showInGameMenu(bool b)
        {
            // Opening is blocked while another panel is open; closing is not, as the open menu
            // itself counts as one.
            if (b && isUIPanelVisible())
                return;

            in_game_menu_panel.SetActive(b);
            // Pauses the sound and sets the time scale to 0. Coroutines that use unscaled time
            // keep running.
            CSoundManager.SetAllSoundPause(b);
            if (b)
                Time.timeScale = 0;
            else
                Time.timeScale = 1;
        }


        public void setLevelComplete()
        {
            if (is_level_complete)
                return;

            CLevelTiming.Instance.StopTimer();

            Debug.Log("setLevelComplete");
            foreach (var item in objects_list)
            {
                // Exit objects are skipped so that the exit door can still act.
                if (item.name.ToLower().Contains("exit"))
                    continue;

                item.StopAllCoroutines();
                if (item.getVMarkerState() > 0)
                    item.resetObject(true);
                // Colliders are turned off, so the other objects no longer react to clicks.
                item.GetComponent<Collider2D>().enabled = false;
            }

            float waitTime = 3f;
            // A door tagged Finish is clicked through code, and the result panel then waits 5 s
            // instead of 3 s.
            var exitDoor = GameObject.FindGameObjectWithTag("Finish");
            if (exitDoor)
            {
                exitDoor.GetComponent<CUniversalObject>().OnMouseUp();
                waitTime = 5f;
            }

            // fireworks is only set in Start when a child of that name exists.
            if (fireworks)
                fireworks.gameObject.SetActive(true);
            is_level_complete = true;

            CTutorialControl tutorial = FindObjectOfType<CTutorialControl>();
            if (tutorial)
                tutorial.gameObject.SetActive(false);

            InGameDialog inGamedialog = gameObject.GetComponent<InGameDialog>();
            if (inGamedialog)
                inGamedialog.StartInGameDialog(GetComponent<CDialog>());

            // The sad state is read before EndLevelEvent listeners run, so they cannot change
            // which clip plays.
            bool isSad = CUnitController.Instance.GetIsSad();
            CLevelConfig.Instance.EndLevelEvent.Invoke();
            if (isSad)
                CSoundManager.StartSound(this, audioSource, end_level_sad_clip, 0);
            else
                CSoundManager.StartSound(this, audioSource, end_level_clip, 0);

            Bubble.hideBubble();
            // Counts in scaled seconds, so the wait stops while timeScale is 0.
            StartCoroutine(showLevelResultPanel(waitTime));
        }

        IEnumerator showLevelResultPanel(float time)
        {
            if (time > 0)
                yield return new WaitForSeconds(time);

            levelResultPanel.show();
            yield break;
        }

        /// <summary>
        /// Returns false at the first resource that falls short. With isAlarm set, it first alarms
        /// every object whose current stage income contains that resource.
        /// </summary>
        public bool EnoughResources(ResourceList need, bool isAlarm = false)
        {
            foreach (var key in need.Keys)
            {
                int availableRes = resource.ContainsKey(key) ? resource[key] : 0;
                if (availableRes < need[key])
                {
                    if (!isAlarm)
                        return false;
                    var blockedObjects = objects_list.FindAll(o => o.config.getCurrentStage() != null
                        && o.config.getCurrentStage().Incom.Resources.ContainsKey(key));
                    foreach (var blockedObject in blockedObjects)
                    {
                        blockedObject.StartAlarm();
                    }
                    return false;
                }
            }
            return true;
        }

        public bool EnoughResource(Sprite sprite, int count)
        {
            if (!resource.ContainsKey(sprite))
                return false;

            return resource[sprite] >= count;
        }

        //используется при начислении поступлений
        public bool EnoughAndConsiderPrice(ResourceList need)
        {
            bool isEnough = EnoughResources(need, false);

            if (!isEnough)
                return isEnough;

            resource.RemResourceList(need);
            foreach (var pair in need)
            {
                if (ResourceList.isNeedShow(pair.Key)
                    && !ResourceList.isBase(pair.Key))
                    CUIinventory.ChangeInventoryObject(pair.Key, -pair.Value);
            }
            updateResourceStrings();
            
            return isEnough;
        }

        //использует все бонусы для поступлений ресурсов
        public ResourceList UseAllIncomeResourcesBonus(ResourceList incom)
        {
            // A null income is returned unchanged.
            if (incom == null)
                return incom;
            ResourceList new_incom = incom.Copy();

            //сначалаа % до вычета стоимости
            foreach (Sprite s in bonus_income_resource_percent.Keys)
            {
                if (new_incom.ContainsKey(s))
                {
                    // Integer math applies the percentage first. Example: 30 at 25 % gives 30 ×
                    // 125 / 100 = 37, and a flat bonus of 5 then makes 42. The flat bonus only
                    // adds to positive amounts.
                    new_incom[s] = new_incom[s] * (bonus_income_resource_percent[s] + 100) / 100;
                }
            }

            foreach (Sprite s in bonus_income_resource.Keys)
            {
                if (new_incom.ContainsKey(s) && new_incom[s] > 0)
                {
                    new_incom[s] += bonus_income_resource[s];
                }
            }
            return new_incom;
        }

        public int UseAllIncomeResourcesBonus(Sprite res, int count)
        {
            if (res == null)
                return count;
            // Same formula for a single resource: 30 at 25 % with a flat bonus of 5 gives 42.
            return count * (bonus_income_resource_percent[res] + 100) / 100 + bonus_income_resource[res];
        }

        //добавляет бонусный ресурс к выработке
        public void addBonusIncomeResource(Sprite sprite, int count)
        {
            bonus_income_resource.AddResource(sprite, count);
        }

        //добавляет бонусный процент ресурсов к выработке
        public void addBonusIncomeResourcePercent(Sprite sprite, int count)
        {
            bonus_income_resource_percent.AddResource(sprite, count);
        }

        public void OnBeforeSerialize()
        {

        }

        public void OnAfterDeserialize()
        {
            ResourceList.BaseResources = BaseResources;
        }


        public void showSimplePanel(string scene_name)
        {
            // Disables the menu buttons while the confirm panel is open. The title comes from the
            // text key scene_name + "_title".
            SetButtonsInteractible(false);
            Transform simple_panel = this.transform.Find("simple_panel");
            simple_panel.Find("title").GetComponent<Text>().text = TextReplaceController.getTextByKey(scene_name + "_title");
            simple_panel.gameObject.SetActive(true);
            UnityEngine.UI.Button.ButtonClickedEvent onClick = simple_panel.Find("yes_button").GetComponent<UnityEngine.UI.Button>().onClick;
            // Old listeners are cleared so that opening the panel again does not stack scene
            // changes.
            onClick.RemoveAllListeners();
            onClick.AddListener(() => moveToScene(scene_name));
        }

        public void SetButtonsInteractible(bool isOn)
        {
            foreach (var item in in_game_menu_panel.transform.Find("buttons").GetComponentsInChildren<Button>())
                item.interactable = isOn;
        }

        public void showScrollPanel(Sprite sprite)
        {
            // A sprite whose name contains "Scroll" opens the panel and pauses the game. Any other
            // sprite closes it and restores time scale 1.
            bool isScroll = sprite.name.Contains("Scroll");
            scroll_panel.SetActive(isScroll);

            CSoundManager.SetAllSoundPause(isScroll);
            if (isScroll)
                Time.timeScale = 0;
            else
                Time.timeScale = 1;

            if (!isScroll)
                return;
            scroll_panel.transform.Find("Text").GetComponent<Text>().text = TextReplaceController.getTextByKey(sprite.name);
            scroll_panel.transform.Find("Image").GetComponent<Image>().sprite = sprite;
        }

        public void moveToScene(string button_name)
        {
            // Sets MapScene as the scene to return to after a cartoon before any move.
            CProfileManager.SetString("AfterCartooneScene", "MapScene");
            if (button_name == "continue_button")
            {
                // Without a next cartoon, continue goes straight to MapScene. Any other button
                // name is used as the scene name.
                if (CLevelConfig.Instance.next_cartoon != string.Empty)
                    CSceneManager.Instance.moveToScene(CLevelConfig.Instance.next_cartoon, false);
                else
                    CSceneManager.Instance.moveToScene("MapScene", false);
            }
            else if (button_name == "Restart")
            {
                CSceneManager.Instance.moveToScene(SceneManager.GetActiveScene().name, false);
            }
            else
                CSceneManager.Instance.moveToScene(button_name, false);
        }

        /// <summary>
        /// Affect the danger point even if he unreachable
        /// </summary>
        /// <param name="dangerPoint">Danger point from CCreatureEventHandler</param>
        public void showDanger(Point dangerPoint)
        {
            // Alarms only the first object at the point with a stage of 0 or more that is
            // dangerous, then returns.
            if (dangerPoint == null)
                return;
            foreach(var dangerObject in dangerPoint.objects)
            {
                if (dangerObject.config.current_stage < 0)
                    continue;
                if (!dangerObject.isDanger)
                    continue;
                dangerObject.StartAlarm();
                return;
            }
        }
    }
}

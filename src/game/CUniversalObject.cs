/*
 * Runs one clickable level object through the numbered stages in config. LevelStart must run
 * first: it finds the named child transforms, fills placePoses, registers the object on waypoint
 * Points and starts any stage that needs no worker. A click checks reachability and resources,
 * charges the price, shows a V marker and asks CUnitController for workers. Each arriving worker
 * calls startWorking, which starts a timer or the mini-game. finishWorking then moves
 * config.current_stage on, and may start the next stage at once. The state shared across these
 * calls is the marker count, current_workers, arrivedWorkers and endWorkCount.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace game {
	public class CUniversalObject : MonoBehaviour {
		public string Name;
		[SerializeField]
		private string nameTitle;			
		public int NextStage { get; set; }
		[SerializeField]
		private int dangerWeight = 1;
		public bool isDanger { get; private set; }

		public CObjectConfig config;
		private Renderer rend = null;
		private AudioSource stage_sound;
		/// <summary>
		/// Set by LevelStart, and can be replaced through setMainImage. The hover tint, the click
		/// jump and the colour pulses all act on it.
		/// </summary>
		private HitImage main_image = null;
		private Transform ReachableMarkTransform;
		private Collider2D uniCollider;
		private bool IsReachable;
		[HideInInspector]
		public BubbleInfoEvent OnBubbleInfoApdate = new BubbleInfoEvent();

		public bool isClickRedirect;
		/// <summary>
		/// Spots where workers stand. There is one per "offset"/"offsetN" child, or else one
		/// nearest waypoint. Everything that reads placePos needs LevelStart to have filled this
		/// list.
		/// </summary>
		private System.Collections.Generic.List<Point> placePoses = new System.Collections.Generic.List<Point>(1);
		private int placePosIndex = 0;
		private Vector3 finalDirection;
		public bool isStaticPosition = true;
		private System.Collections.Generic.List<Renderer> V_Markers = new System.Collections.Generic.List<Renderer>(1);
		/// <summary>
		/// One slot per stage worker index, filled by startWorking in arrival order.
		/// </summary>
		private IUniversalWorker[] arrivedWorkers = new IUniversalWorker[5];
		/// <summary>
		/// Counts the workers requested by clicks, and so the V markers shown. It is kept between 0
		/// and V_Markers.Count by showMarker_V.
		/// </summary>
		private int current_V_marker_visible = 0;
		private float current_work_time = 0;
		/// <summary>
		/// Counts workers that have arrived. finishWorking lowers it, and resetSound sets it back
		/// to zero.
		/// </summary>
		private int current_workers;
		/// <summary>
		/// Counts finished parallel workers. The stage moves on once this reaches Workers.Length.
		/// </summary>
		private int endWorkCount;
        private EventTrigger selfEventTrigger;

		private Slider timing_slider;
		private Vector3 startLocalScale;
        private bool isRednesOn;
        private Coroutine curentColorEnum;
        private bool isWhitenOn;

        public Point placePos {
			get {
				return placePoses[placePosIndex];
			}
			set {
				placePoses[placePosIndex] = value;
			}
		}

		public int GetDangerWeight(){
			return dangerWeight;
		}

		public void setPlacePosIndex(int i) {
			placePosIndex = i;
		}

		public void setMainImage(HitImage _mainImage) {
			main_image = _mainImage;
		}

		public string NameTitle {
			get {
				return nameTitle;
			}
			set {
				nameTitle = TextReplaceController.getTextByKey(value);
			}
		}

		public Vector3 FinalDirection {
			get {
				// A moving object, where isStaticPosition is false, reports the "final_direction"
				// child position captured in LevelStart. A static object reports its live
				// position.
				return isStaticPosition
					? transform.position
						: finalDirection;
			} private set {
				finalDirection = value; 
			}
		}

		public int getVMarkerState() {
			return current_V_marker_visible;
		}

        /// <summary>
        /// When the object is mirrored, the child Canvas has a negative world x scale. Negating its
        /// local x makes the world x positive again, so the UI is not drawn mirrored.
        /// </summary>
        private void Awake() {
            var Canvas = GetComponentInChildren<Canvas>();
			if (Canvas) {
				if (Canvas.transform.lossyScale.x < 0) {
					Canvas.transform.localScale = new Vector3(-Canvas.transform.localScale.x, Canvas.transform.localScale.y, Canvas.transform.localScale.z);
				}
			}
        }

        public void LevelStart() {
			ReachableMarkTransform = transform.Find("reachable_mark");
			uniCollider = GetComponent<Collider2D>();
            rend = GetComponent<Renderer>();
			stage_sound = gameObject.AddComponent<AudioSource>();
			main_image = gameObject.GetComponentInChildren<HitImage>(true);

			startLocalScale = main_image.transform.localScale;

			FinalDirection = transform.position;
			if (transform.Find("final_direction")) {
                FinalDirection = transform.Find("final_direction").position;
            }
			if (transform.Find("timing")) {
				timing_slider = transform.Find("timing").GetComponent<Slider>();
				timing_slider.gameObject.SetActive(false);
            }
			
			// Markers are found as "marker_V", "marker_V1", "marker_V2" and so on. The loop stops
			// at the first missing name, so with marker_V and marker_V2 only one marker is
			// collected.
			Transform V_marker = transform.Find("marker_V");
			int v_index = 1;
			while (V_marker) {
				V_Markers.Add(V_marker.GetComponent<Renderer>());
				V_marker.GetComponent<SpriteRenderer>().flipX = (V_marker.transform.lossyScale.x < 0);
				V_marker = transform.Find("marker_V" + v_index);
				v_index++;
			}

            // Resource changes re-evaluate the reachable mark's bright/dim children.
            CLevelController.Instance.OnResourceCountChange.AddListener(SetReachableMarkBright);
			// Every object starts dangerous. The flag is cleared only when finishWorking reaches
			// stage 0 or below.
			isDanger = true;

			Vector3 placePosition = transform.position;
			if (transform.Find("offset_point")) {
				placePosition = transform.Find("offset_point").position;
			}
			Point placePoint = CWaypoins.Instance.getNearPoint(placePosition);

			Transform offset_transform = transform.Find("offset");
			int offset_index = 1;
			// Each "offset"/"offsetN" child adds a leaf point beside its nearest waypoint. Those
			// leaves become the worker spots in child order, and getPlacePos(type) relies on that
			// order.
			while (offset_transform) {
				placePoses.Add(CWaypoins.Instance.AddLeaf(
					CWaypoins.Instance.getNearPoint(offset_transform.position), 
					(Vector2)offset_transform.position
				));
				offset_transform = transform.Find("offset" + offset_index);
				offset_index++;
			}
			
			if (placePoses.Count == 0) {
				placePoses.Add(placePoint);
			}

			// Only static objects count toward the danger of their nearest Point. The optional
			// "block" child registers the object on a second Point.
			if (isStaticPosition) {
				placePoint.AddObject(this);
			}

			Transform blockTransform = transform.Find("block");

            if (blockTransform) {

                Point block_point = CWaypoins.Instance.getNearPoint(blockTransform.position);
                block_point.AddObject(this);
            }

			// Timed and click-only first stages start right away, once the danger flag and
			// waypoints are set, since they may advance the stage at once.
			startIfTimingWork();
			startIfOnlyClickWork();

            StartCoroutine(LateStart());
            selfEventTrigger = GetComponent<EventTrigger>();

        }

		/// <summary>
		/// Yields one frame, then invokes the default interaction. This runs it after the calls of
		/// the current frame have finished.
		/// </summary>
		System.Collections.IEnumerator LateStart() {
			yield return null;
			config.DefaultInteraction.Invoke();
		}

		void OnMouseOver() {
			if (config.current_stage == -1) return;

			if (Input.GetMouseButtonUp(1) && !isClickRedirect) {
				// More markers than arrived workers means a request is still pending; a right
				// click cancels it (only one when the stage is parallel).
				if (current_V_marker_visible > current_workers) {
					CLevelController.Instance.Bubble.NeedResourcesSound();
					bool all_targets = !config.getCurrentStage().isPapallelWorks;
					CUnitController.Instance.removeWorkerTarget(this, all_targets);
                    return;
				}
				// With no request pending, a right click only refreshes the reachable mark.
				ReSetReachableMarkActiv();
			}
		}

		void OnMouseEnter() {
            if (selfEventTrigger) {
                selfEventTrigger.OnPointerEnter(new PointerEventData(EventSystem.current));
            }
            // The pointer-enter event is forwarded before this check, so the EventTrigger still
            // fires while a UI panel hides the bubble.
            if (CLevelController.Instance.isUIPanelVisible()) {
                return;
            }

            if (config.current_stage == -1) return;

			GameController.setCursor(CURSOR_TYPE.HIT_CURSOR);
			if (main_image) {
				Color hit_color = main_image.GetNormalColor() * 1.2f;
				main_image.SetBaseColor(hit_color);
			}
			Stage stage = config.getCurrentStage();

			// The bubble describes the next unrequested slot. Once every slot is requested, or
			// there is no stage, it falls to the resource-free info of type 2 below.
			if (stage != null && stage.Workers.Length > current_V_marker_visible) {
				int object_type = 0;
				if (stage.isPapallelWorks) {
					object_type = (int)stage.Workers[current_V_marker_visible].workerType;
				}
				else {
					// Sequential stages pack two worker types into one number: the first type plus
					// 256 times the second, with E_WORKER when only one worker exists. For
					// example, types 3 and 5 give 3 + 256*5 = 1283.
					object_type = (int)stage.Workers[0].workerType + 256 *
						((int)(stage.Workers.Length > 1 ? stage.Workers[1].workerType : E_PEOPLE_TYPE.E_WORKER));
				}

				BubbleInfo info = new BubbleInfo(nameTitle, transform.position, stage.Need.Resources, stage.Incom.Resources, 
					object_type, stage.Need.NeedShow);
				OnBubbleInfoApdate.Invoke(info);
				CLevelController.Instance.Bubble.ShowBubble(info);
			}
			else {
				BubbleInfo info = new BubbleInfo(nameTitle, transform.position, null, null, 2, null);
				OnBubbleInfoApdate.Invoke(info);
				// These fields are zeroed after the listeners run, so listener values for them do
				// not reach the idle bubble.
				info.afterCount = 0;
				info.timesLeft = 0;
				CLevelController.Instance.Bubble.ShowBubble(info);
            }
		}

		void OnMouseExit() {
            if (selfEventTrigger) {
                selfEventTrigger.OnPointerExit(new PointerEventData(EventSystem.current));
            }

            CLevelController.Instance.Bubble.hideBubble();
			if (main_image) {
				main_image.SetNormalColor();
			}
		}

		public void OnMouseUp() {
			if (isClickRedirect) return;
			if (!isActiv()) return;

			// Stage 0 is never clickable. Stage -1 is already rejected by isActiv.
			if (config.current_stage == 0) return;

			Stage stage = config.getCurrentStage();

			// Ignores clicks once every worker slot is requested. The marker count > 0 test lets a
			// stage with zero workers fall through and finish on the click.
			if (current_V_marker_visible > 0 && current_V_marker_visible >= stage.Workers.Length) return;

			if (stage.Workers.Length <= 0) {
				finishWorking(null);
				return;
			}

			if (stage.Workers[0].workerType == E_PEOPLE_TYPE.E_TIME) return;

			foreach (var worker in stage.Workers) {
				// Every required worker type must be able to reach placePos. Otherwise the click
				// fails with a red flash and nothing is charged.
				if (!CUnitController.Instance.HeroCanCame(worker.workerType, placePos, true)) {
					CLevelController.Instance.Bubble.BadClickSound();
					startColorEnum(redness());
					return;
				}
			}

			if (stage.Need.NeedShow || !CLevelController.Instance.EnoughResources(stage.Need.Resources, true)) {
				CLevelController.Instance.Bubble.NeedResourcesSound();
				startColorEnum(redness());
				return;
			}

			int marker_V = current_V_marker_visible;

			// Two-type stages send one request naming both types. Parallel stages send one request
			// per click, for the next slot. Other stages request every non-click worker on the
			// first click only.
			if (stage.isTwoWorkerTypes) {
				if (marker_V > 0) return;
				E_PEOPLE_TYPE worker_type_1 = stage.Workers[0].workerType;
				E_PEOPLE_TYPE worker_type_2 = stage.Workers[1].workerType;
				CUnitController.Instance.addWorkerTarget(this, worker_type_1, worker_type_2);
			}

			else if (stage.isPapallelWorks) {
				if (marker_V >= stage.Workers.Length) return;
				CUnitController.Instance.addWorkerTarget(this, stage.Workers[marker_V].workerType, E_PEOPLE_TYPE.E_TIME);
			}

			else {
				if (marker_V > 0) return;
				
				for (int worker_index = 0; worker_index < stage.Workers.Length; ++worker_index) {
					StageNeedWorker need_worker = stage.Workers[worker_index];
					if (need_worker.workerType == E_PEOPLE_TYPE.E_CLICK) continue;
					CUnitController.Instance.addWorkerTarget(this, need_worker.workerType, E_PEOPLE_TYPE.E_TIME);
				} 
			}
			// A single marker is shown per click, even when the sequential branch requested
			// several workers.
			showMarker_V(true);
			StartCoroutine(mainImageJump());
			// The price is charged only here, after every check has passed. resetObject refunds it
			// through giveBackPrice.
			CLevelController.Instance.EnoughAndConsiderPrice(config.getCurrentStage().Need.Resources);
			OnMouseExit();
			GameController.setCursor(CURSOR_TYPE.HIT_CURSOR);
			CLevelController.Instance.Bubble.ClickSound();
		}

		/// <summary>
		/// Scales the image by 1 + A·sin(w·t) for half a second, with t running from -0.5 to 0. The
		/// swing stays within about ±2.7% and covers two full sine periods. The loop then restores
		/// the start scale.
		/// </summary>
		System.Collections.IEnumerator mainImageJump() {
			const float A = -0.027283706f;
			const float w = 25.132742f;
			float t = -0.5f;

			while (t < 0) {
				t += Time.deltaTime;
				float k = 1 + A * Mathf.Sin(w * t);
				main_image.transform.localScale = k * startLocalScale;
				yield return null;
			}

			main_image.transform.localScale = startLocalScale;
		}

		private bool isActiv () {
			if (CLevelController.Instance.isUIPanelVisible()) {
				return false;
			}
			
			// A stage index equal to arr_stage.Length still counts as active. Only values below 0
			// or above Length are rejected.
			if (config.current_stage < 0 || config.current_stage > config.arr_stage.Length) {
				return false;
			}

			return true;
		}

		public void showMarker_V(bool b) {
			// Showing enables the next hidden marker, and hiding disables the last shown one. For
			// example, with 2 visible, hiding disables index 1 and leaves 1. An index out of range
			// is a no-op, so the counter cannot run past the list.
			int index = b ? current_V_marker_visible : current_V_marker_visible - 1;

			if (index < 0 || index >= V_Markers.Count) return;

			V_Markers[index].enabled = b;
			if (b) current_V_marker_visible++;
			else current_V_marker_visible--;

			if (current_V_marker_visible < 0) current_V_marker_visible = 0;
			ReSetReachableMarkActiv();
		}

		public void showMarker_X(bool b) {
			Stage stage = config.getCurrentStage();
			// The X marker only toggles while some worker slots are still unrequested.
			if (current_V_marker_visible >= stage.Workers.Length) return;

			Transform marker_X = transform.Find("marker_X");
			if (!marker_X) return;

			marker_X.GetComponent<Renderer>().enabled = b;
		}

		/// <summary>
		/// Cancels a request. It stops every arrived worker, then hides all markers, or only the
		/// last one for a parallel stage unless _all_targets is set. It also stops all coroutines
		/// (timers, jump, colour), refunds the price and clears the counters. The collider is
		/// re-enabled because endWorkAfterTime turns it off.
		/// </summary>
		public void resetObject(bool _all_targets = false) {
			foreach (var worker in arrivedWorkers) {
				if (worker != null) worker.StopWorking(this);
			}
			
			var stage = config.getCurrentStage();

			if (_all_targets || !stage.isPapallelWorks) {
				while (current_V_marker_visible > 0) showMarker_V(false);
			}
			else {
				showMarker_V(false);
			}
			
			StopAllCoroutines();

			resetArrivedWorkers();
			giveBackPrice();
			resetSound();
			uniCollider.enabled = true;
		}

		public void startWorking(IUniversalWorker _worker) {
			current_workers++;
			var stage = config.getCurrentStage();
			NextStage = config.current_stage + 1;

			// The worker takes the first empty slot whose required type includes its own type. It
			// gets a work animation right away only on parallel stages.
			for (int worker_index = 0; worker_index < stage.Workers.Length; ++worker_index) {
				if (arrivedWorkers[worker_index] == null
				    && CommonIncludes.IncludePeopleType(stage.Workers[worker_index].workerType, _worker.worker_type)) {
					arrivedWorkers[worker_index] = _worker;
					if (stage.isPapallelWorks) {
						_worker.SetWorkAnimation(stage.Workers[worker_index].Animation, stage.WorkTime);
					}
					break;
				}
			}

			// A sequential stage waits for all its workers. For example, with two required, the
			// first arrival returns here and the second starts the work for both.
			if (!stage.isPapallelWorks && current_workers < stage.Workers.Length) return;

			current_work_time = stage.WorkTime;
			
			stage.interaction.StartInteraction.Invoke(current_work_time);

			if (!stage.isPapallelWorks) {
				for (int index = 0; index < stage.Workers.Length; ++index) {
					if (arrivedWorkers[index] != null) {
						arrivedWorkers[index].SetWorkAnimation(stage.Workers[index].Animation, stage.WorkTime);
					}
				}
			}

			// A negative WorkTime means there is no timer. The mini-game circle is opened instead,
			// and finishing is left to it.
			if (stage.WorkTime >= 0) {
				StartCoroutine(endWorkAfterTime(_worker, stage.WorkTime));
			}
			else {
				ObjectsMiniGameCircle.Instance.Open(this);
			}
		}

		System.Collections.IEnumerator endWorkAfterTime(IUniversalWorker worker, float workTime) {
			// While the work runs the object cannot be clicked. finishWorking re-enables the
			// collider.
			if (uniCollider) uniCollider.enabled = false;
            yield return new WaitForSeconds(workTime);
            if (ReachableMarkTransform != null)
            {
                // The startIf methods hide the reachable mark by shifting it 1000 units right. An
                // x beyond 100 is taken as that shift and undone here.
                if (ReachableMarkTransform.position.x > 100)
                {
                    ReachableMarkTransform.position -= new Vector3(1000, 0, 0);
                }
            }
			finishWorking(worker);
		}

        /// <summary>
        /// One red pulse of about half a second. With t going from -1 to 1 at 4 per second, k =
        /// 0.3·(1 − t²) peaks at a 30% blend toward red when t = 0.
        /// </summary>
        System.Collections.IEnumerator redness() {
            isRednesOn = true;
            float t = -1;
            Color normal_color = main_image.GetNormalColor();
			while (t <= 1) {
				t += Time.deltaTime * 4;
				float k = (1 - t * t) * 0.3f;
				Color hit_color = Color.Lerp(normal_color, Color.red, k);
				main_image.SetTempColor(hit_color);
				yield return null;
			}
            isRednesOn = false;
			main_image.ResetTempColor();
		}

		public void StartAlarm() {
			Debug.Log(name + " ");
			startColorEnum(whiten());
			StartCoroutine(mainImageJump());
		}

        /// <summary>
        /// Only one colour coroutine runs at a time. Starting a new one stops the previous one.
        /// </summary>
        void startColorEnum(System.Collections.IEnumerator routine) {
            if (curentColorEnum != null) StopCoroutine(curentColorEnum);
            curentColorEnum = StartCoroutine(routine);
        }

        /// <summary>
        /// Three white pulses of about a third of a second each (t from -1 to 1 at 6 per second),
        /// each peaking at a 40% blend. It ends on the normal colour.
        /// </summary>
        System.Collections.IEnumerator whiten() {
            isWhitenOn = true;
            Color normal_color = main_image.GetNormalColor();
            for(int pulse = 0; pulse < 3; pulse++)
            {
                float t = -1;
                while (t <= 1)
                {
                    t += Time.deltaTime * 6;
                    float k = (1 - t * t) * 0.4f;
                    Color hit_color = Color.Lerp(normal_color, Color.white, k);
                    main_image.SetTempColor(hit_color);
                    yield return null;
                }
            }
            isWhitenOn = false;
            main_image.SetNormalColor();
		}

		public void GoToNextStageAfterTime(float time){
			config.getCurrentStage().interaction.StartInteraction.Invoke(time);
			NextStage = config.current_stage + 1;

			StartCoroutine(endWorkAfterTime(null, time));
		}

		public void GoToNextStage() {
			NextStage = config.current_stage + 1;
			finishWorking(null);
		}

		/// <summary>
		/// Can advance several stages in one call: the startIf methods below may call finishWorking
		/// again for the new stage.
		/// </summary>
		public void finishWorking(IUniversalWorker worker) {

			if (config.current_stage < 0) return;

			Stage stage = config.getCurrentStage();
			
			Debug.Log("Object \"" + name + "\" has fineshed stage " +
				"\"" + stage.StageName + "\" №" + config.current_stage);

			if(current_workers > 0) current_workers--;

			// A sequential stage stops all its workers together. Setting endWorkCount to Length,
			// and then incrementing it, always passes the check below. A parallel stage stops only
			// the finishing worker and counts up one by one. For example, with 3 workers it moves
			// on at the third finish.
			if (!stage.isPapallelWorks) {
				for (int index = 0; index < stage.Workers.Length; ++index) {
					if (arrivedWorkers[index] != null) {
						arrivedWorkers[index].StopWorking(this);
					}
				}
				endWorkCount = stage.Workers.Length;
			}
			else {
				if(worker != null) worker.StopWorking(this);
			}
			endWorkCount++;
			showMarker_V(false);
			current_work_time = 0;
			if (uniCollider) uniCollider.enabled = true;

			stage.interaction.EndInteraction.Invoke();

			// Two-type stages always move on. Other stages stop here, after the marker is hidden
			// and EndInteraction has run, until every worker has finished.
			if (!stage.isTwoWorkerTypes && endWorkCount < stage.Workers.Length) return;

			// Going past the last stage sets the stage to -1 and turns the collider off for good.
			if (NextStage > config.arr_stage.Length) {
				NextStage = -1;
				if (uniCollider) uniCollider.enabled = false;
			}

			config.current_stage = NextStage;
			endWorkCount = 0;

			// Stage 0 and stage -1 both clear the danger flag and reveal the "fx-resources-gold"
			// child, if there is one.
			if (NextStage <= 0) {
                
                setCurentDanger(false);

				if (transform.Find("fx-resources-gold"))
				{
					transform.Find("fx-resources-gold").gameObject.SetActive(true);
				}
			}
			else {
				ReSetReachableMarkActiv();
			}

			startIfTimingWork();
			startIfOnlyClickWork();
			resetArrivedWorkers();
			CLevelController.Instance.changeStage(this);
			SetReachableMarkBright();
		}

		/// <summary>
		/// Handles a stage whose only worker is a click. It hides the reachable mark. A WorkTime of
		/// zero or more finishes the stage at once, without waiting. A negative WorkTime starts the
		/// mini-game with the child Clicker as the worker. A stage with any other number of workers
		/// goes to preStartClickWork.
		/// </summary>
		void startIfOnlyClickWork() {
			var stage = config.getCurrentStage();

			if (stage == null) return;
			if (stage.Workers.Length != 1) {
				preStartClickWork();
				return;
			}
			if (stage.Workers[0].workerType != E_PEOPLE_TYPE.E_CLICK) return;
			NextStage = config.current_stage + 1;
			if (ReachableMarkTransform) {
                ReachableMarkTransform.position += new Vector3(1000, 0, 0);
            }

            if (stage.WorkTime >= 0) {
				finishWorking(null);
			}
			else {
				startWorking(GetComponentInChildren<Clicker>(true));
			}
		}

		/// <summary>
		/// Runs only if some worker of the stage is a click. It finishes at once, or starts the
		/// Clicker mini-game, by the same WorkTime rule. Unlike the single-worker case, it leaves
		/// the mark in place.
		/// </summary>
		void preStartClickWork() {
			var stage = config.getCurrentStage();

			bool isClick = false;
			foreach (var worker in stage.Workers) {
				isClick |= worker.workerType == E_PEOPLE_TYPE.E_CLICK;
			}
			if (!isClick) return;

			if (stage.WorkTime >= 0) {
				finishWorking(null);
			}
			else {
				Clicker clicker = GetComponentInChildren<Clicker>(true);
				startWorking(clicker);
				clicker.SetWorkAnimation(stage.WorkTime);
			}
		}

		/// <summary>
		/// A stage whose first worker is E_TIME runs by itself. A WorkTime of zero or less finishes
		/// it at once; otherwise a timer runs, with no worker and no click.
		/// </summary>
		void startIfTimingWork() {
			var stage = config.getCurrentStage();
			if (stage == null) return;
			if (stage.Workers.Length <= 0) return;
			if (stage.Workers[0].workerType != E_PEOPLE_TYPE.E_TIME) return;
            NextStage = config.current_stage + 1;
            if (ReachableMarkTransform) {
                ReachableMarkTransform.position += new Vector3(1000, 0, 0);
            }

			if (stage.WorkTime <= 0) {
				finishWorking(null);
			} else {
                stage.interaction.StartInteraction.Invoke(stage.WorkTime);
				StartCoroutine(endWorkAfterTime(null, stage.WorkTime));
			}
		}

		void resetArrivedWorkers() {
			for (int index = 0; index < arrivedWorkers.Length; ++index) {
				arrivedWorkers[index] = null;
			}
		}

		public IUniversalWorker getFirstWorker() {
			foreach (var worker in arrivedWorkers) {
				if (worker != null) return worker;
			}
			return null;
		}

		public void setCurentDanger (bool danger) {
			isDanger = danger;
			CLevelController.Instance.ChangeDanger();
		}

		public void SetReachableMarkActiv(bool isActiv) {
			IsReachable = isActiv;
			ReSetReachableMarkActiv();
		}

		/// <summary>
		/// The mark shows only when all of these hold: it was set reachable from outside, NeedShow
		/// is null, the stage is above 0, and no request is pending.
		/// </summary>
		private void ReSetReachableMarkActiv() {
			if (!ReachableMarkTransform) return;
			bool isActiv = IsReachable;
			Stage config_stage = config.getCurrentStage();
			if (config_stage != null) {
				isActiv &= config_stage.Need.NeedShow == null;
			}
			isActiv &= config.current_stage > 0;
			isActiv &= current_V_marker_visible <= 0;

			ReachableMarkTransform.gameObject.SetActive(isActiv);
			if (isActiv) SetReachableMarkBright();
		}

		public void SetReachableMarkBright() {
			if (!ReachableMarkTransform) return;
			Stage stage = config.getCurrentStage();
			if (stage == null) return;

			// The dim child (1) means reachable but short of resources. The bright child (0) means
			// both are satisfied. Neither shows when some required worker cannot reach placePos.
			// The mark needs at least two children.
			bool isResourceEnough = CLevelController.Instance.EnoughResources(stage.Need.Resources, false);
            
            bool isHeroCanCome = true;
            foreach (var needWorker in stage.Workers)
            {
                isHeroCanCome &= CUnitController.Instance.HeroCanCame(needWorker.workerType, placePos, false);
            }
            
            ReachableMarkTransform.GetChild(1).gameObject.SetActive(!isResourceEnough && isHeroCanCome);
			ReachableMarkTransform.GetChild(0).gameObject.SetActive(isResourceEnough && isHeroCanCome);
		}

		public Point getPlacePos() {
			return placePos;
		}

		/// <summary>
		/// Multi-worker stages send each worker type to the spot with the same index as its first
		/// matching worker slot. This needs a placePoses entry for that index. Single-worker
		/// stages, and types not listed, use the current placePos.
		/// </summary>
		public Point getPlacePos(E_PEOPLE_TYPE type) {
			StageNeedWorker[] needWorkers = config.getCurrentStage().Workers;
			if (needWorkers.Length <= 1) return placePos;

			for (int index = 0; index < needWorkers.Length; ++index) {
				if (needWorkers[index].workerType == type) {
					return placePoses[index];
				}
			}

			return placePos;
		}

		/// <summary>
		/// Adds back the current stage's Need resources, undoing the charge made in OnMouseUp.
		/// </summary>
		void giveBackPrice() {
			if (config.getCurrentStage() == null) return;
			CLevelController.Instance.AddResource(config.getCurrentStage().Need.Resources);
		}

		public void AddAllIncom() {
			ResourceList AllIncome = config.getCurrentStage().Incom.Resources;
			// The level's bonus may change the stage income before it is added at this object's
			// position.
			AllIncome = CLevelController.Instance.UseAllIncomeResourcesBonus(AllIncome);
			CLevelController.Instance.AddResource(AllIncome, transform.position);
		}

		public void resetSound() {
			// Also clears the arrived-worker count, so resetObject zeroes it through this call.
			current_workers = 0;
			if (stage_sound.isPlaying) stage_sound.Stop();
		}

		public void StartSound(AudioClip clip, float time) {
			// A negative time plays for float.MaxValue, which means the sound lasts until
			// resetSound stops it.
			if (time >= 0) {
				CSoundManager.StartSound(this, stage_sound, clip, time);
			}
			else {
				CSoundManager.StartSound(this, stage_sound, clip, float.MaxValue);
			}
		}

		public void StartSound(AudioClip clip) {
			// current_work_time is negative during mini-game stages. In that case the fixed 10000
			// is used as the duration.
			if (current_work_time >= 0) {
				CSoundManager.StartSound(this, stage_sound, clip, current_work_time);
			}
			else {
				CSoundManager.StartSound(this, stage_sound, clip, 10000);
			}
		}

		public bool pointInObjectColliderZone (Vector3 pos) { 
			Collider2D collider = GetComponent<Collider2D>();
			if (!collider) return false;
			if (!collider.enabled) return false;

			Bounds bounds = collider.bounds;
			// The z value is replaced with the bounds centre, so only x and y decide the hit. A
			// disabled collider, as during timed work, reports no hit.
			pos.z = bounds.center.z;
			if (bounds.Contains(pos)) return true;

			return false;
		}

		public void setSpriteToIncom(SpriteRenderer SR) {
			// When there are several keys the last one enumerated wins. With no keys the sprite
			// stays unchanged.
			foreach (var resource in config.getCurrentStage().Incom.Resources.Keys) {
				SR.sprite = resource;
			}
		}

		public void setSpriteToNeed(SpriteRenderer SR) {
			foreach (var resource in config.getCurrentStage().Need.Resources.Keys) {
				SR.sprite = resource;
			}
		}

		public void ShowScroll(Sprite sprite) {
			CLevelController.Instance.showScrollPanel(sprite);
		}

	}
}

/*
 * Moves a unit along a list of waypoints from CWaypoins, one leg at a time, with at most one move
 * coroutine kept in lastMove. The public planners (moveFromTo, moveTo, moveMaxTo, FollowTo,
 * RandomMove) replace road and restart move. Move asks getNextTarget for each next point from the
 * road, follow or random mode and hands it to moveDirectlyTo, which interpolates over length
 * divided by speed. lastRoadPoint, nextRoadPoint and currentRoadIndex record where the unit is
 * between points and are shared by the planners, pauseMove and the danger checks. Subclasses react
 * through setRoadProperty, Arrived, thisIsProblem, problemOnRoad and problemIsSolved.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

namespace game
{
    public class People : MonoBehaviour
    {
        /// <summary>
        /// Scale applied to y to get the z offset used by setCurrentPosition, getNextTarget and
        /// move, so changing it changes the depth of every positioned unit.
        /// </summary>
        public static float Angle = 1 / Mathf.Tan(0.6230826f);
        float maxUpdateTimer = 0.02f;

        /// <summary>
        /// Planned waypoints; currentRoadIndex is the entry being walked to, and it is -1 before
        /// the first NextTargetRoad call.
        /// </summary>
        private List<Point> road = new List<Point>();
        private int currentRoadIndex = -1;
        /// <summary>
        /// Property of the segment being walked, as set by checkRoadProperty; empty when none
        /// applies.
        /// </summary>
        private string activRoadProperty = string.Empty;

        public float speed = 0.03f;
        float updateTimer = 0;
        /// <summary>
        /// The point the unit last left and the one it heads to; both equal homePoint after a
        /// teleport, and the planners start paths from them.
        /// </summary>
        Point lastRoadPoint;
        Point nextRoadPoint;
        List<Renderer> AllRenderer = new List<Renderer>();
        Quaternion startRotation;

        protected People peopleTarget = null;
        public Point homePoint { protected set; get; }
        protected Transform rotationTransform;

        public bool isMoving { private set; get; }
        public bool isForceStop { private set; get; }
        public bool isArrived { private set; get; }

        [System.NonSerialized]
        protected bool isFlying;

        bool isRandomMove = false;

        /// <summary>
        /// Danger object the unit has met; searchColliders sets it and the leg loop clears it
        /// through problemIsSolved once its point is no longer dangerous.
        /// </summary>
        CUniversalObject currentProblemObject = null;

        Coroutine lastRotationCoroutine;
        Coroutine lastMove;

        /// <summary>
        /// Seconds of the last frame left over when a leg ended, spent at the start of the next leg
        /// so movement stays steady across waypoints.
        /// </summary>
        float startShift = 0;

        protected void Start()
        {
            // A subclass may set rotationTransform before this runs; otherwise the unit turns its
            // own transform, and startRotation is the base that later facings are multiplied onto.
            if (rotationTransform == null)
            {
                rotationTransform = transform;
            }
            startRotation = rotationTransform.rotation;
            isMoving = false;
            isForceStop = false;
            isArrived = true;

            setHomePoint(transform.position, true);

            // A child named image is required; its renderers and those below it are what
            // setVisible toggles and isVisible reads.
            Transform imageTransform = transform.Find("image");
            AllRenderer.AddRange(imageTransform.GetComponentsInChildren<Renderer>());
            Renderer renderer = imageTransform.GetComponent<Renderer>();
            if (renderer)
                AllRenderer.Add(renderer);
        }

        public void setHomePoint(Vector3 _new_home_position, bool isTeleportTo = true)
        {
            // Snaps to the nearest waypoint; without teleporting, only homePoint changes and the
            // current route is kept.
            homePoint = CWaypoins.Instance.getNearPoint(_new_home_position);
            if (!isTeleportTo)
                return;
            lastRoadPoint = homePoint;
            nextRoadPoint = homePoint;
            setCurrentPosition(homePoint.position);
        }

        protected virtual void Update()
        {
        }

        public void setCurrentPosition(Vector3 _position)
        {
            // Replaces z entirely with y times Angle.
            _position.z = _position.y * Angle;
            transform.position = _position;
        }
        public void setCurrentPosition(Point point)
        {
            Vector3 position = point.position;
            // Adds y times Angle to the point's own z, unlike the Vector3 overload, which
            // overwrites it.
            position.z += position.y * Angle;

            transform.position = position;
        }

        IEnumerator move()
        {
            // startMoving runs synchronously inside StartCoroutine, before the caller's next
            // statement, and the first yield then delays the first leg by one frame.
            startMoving();
            yield return null;
            while (true)
            { //Основной цикл передвижения по точкам

                Vector3 nextTarget = getNextTarget();
                // NextTargetRoad returns NaN once the road is used up; isArrived covers an arrival
                // set elsewhere.
                if (isArrived || float.IsNaN(nextTarget.x))
                    yield break;

                if (isMoving)
                    nextDirection(nextTarget);

                checkRoadProperty();
                // A portal leg teleports straight to the target and fetches the next one in the
                // same frame.
                if (activRoadProperty == "isPortal")
                {
                    transform.position = nextTarget;
                    continue;
                }

                Vector3 delta = nextTarget - transform.position;
                // On a ladder the facing is upward, to the left or right by the sign of dx times
                // dy, rather than along the real leg.
                if (activRoadProperty.Contains("isLadder"))
                    nextDirection(transform.position +
                        new Vector3(Mathf.Sign(delta.x * delta.y), 1));

                // The z delta is recomputed from y, so the leg length, and thus its time, includes
                // the depth offset.
                delta.z = delta.y * Angle;

                float length = delta.magnitude;
                if (length <= float.Epsilon)
                    continue;
                // Time is length over speed: a leg of 0.3 at the default 0.03 takes 10 seconds.
                float moveTime = length / speed;
                yield return moveDirectlyTo(nextTarget, moveTime);
            }
        }

        private void checkRoadProperty()
        {
            // Nothing changes unless the unit is leaving a point that carries a property for a
            // different point.
            if (lastRoadPoint == null || lastRoadPoint.property.Length <= 0 || lastRoadPoint == nextRoadPoint)
                return;

            string lastActivProperty = activRoadProperty;

            // A property applies only when both ends of the segment carry one, and it is the start
            // point's: leaving a ladder point for another ladder point keeps isLadder, while
            // leaving it for a point without a property clears it.
            activRoadProperty = (nextRoadPoint.property.Length > 0) ? lastRoadPoint.property : string.Empty;

            if (lastActivProperty == activRoadProperty)
                return;

            // The old property is switched off before the new one is switched on.
            if (lastActivProperty.Length > 0)
                setRoadProperty(lastActivProperty, false);

            if (activRoadProperty.Length > 0)
                setRoadProperty(activRoadProperty, true);
        }

        IEnumerator moveDirectlyTo(Vector3 targetPos, float moveTime)
        {//Передвежение напрямую к лследующей точке на звданное число секунд
            Vector3 startPos = transform.position;

            float allTime = moveTime;
            // If the time left over from the last leg covers this whole leg, the unit jumps to the
            // target and the leftover shrinks.
            if (moveTime <= startShift)
            {
                startShift -= moveTime;
                transform.position = targetPos;
                yield break;
            }
            else
            {
                moveTime -= startShift;
                // Lerp runs from target back to start by the share of time still left: with
                // allTime 1 and startShift 0.2, moveTime 0.8 puts the unit 20% of the way along.
                transform.position = Vector3.Lerp(targetPos, startPos, moveTime / allTime);
                print(startPos + " | " + targetPos);

                yield return null;

                // The leg ends once less than one frame's time remains; the final snap covers that
                // remainder.
                while (moveTime > Time.deltaTime)
                {
                    // Flying units skip the danger checks.
                    if (!isFlying)
                        searchColliders();

                    moveTime -= Time.deltaTime;
                    transform.position = Vector3.Lerp(targetPos, startPos, moveTime / allTime);

                    // While force-stopped or paused the unit stays here frame after frame, and a
                    // problem whose point is no longer dangerous is cleared, which resumes a
                    // paused move.
                    do
                    {
                        if (currentProblemObject &&
                            !currentProblemObject.placePos.isDanger) //check problem solve
                            problemIsSolved();
                        yield return null;
                    } while (isForceStop || !isMoving);
                } //Основной цикл передвижения по точкам
                transform.position = targetPos;
                // Stores how much of the last frame was not needed, so a delta of 0.016 with 0.006
                // remaining gives startShift 0.01 for the next leg.
                startShift = Time.deltaTime - moveTime;
            }
        }

        private void startMoving()
        {
            currentRoadIndex = -1;
            isMoving = true;
            isArrived = false;
            peopleTarget = null;
            isRandomMove = false;
            startShift = 0;

            print("startMoving " + name + " ");

            // With no active road property, the unit skips road[0] when it is already on the first
            // leg or standing on a point: index 0 here makes the first NextTargetRoad return
            // road[1].
            if (activRoadProperty.Length <= 0 && road.Count > 1)
            {
                if ((lastRoadPoint == road[0] && nextRoadPoint == road[1] ||
                    lastRoadPoint == nextRoadPoint))
                {
                    currentRoadIndex++;
                    lastRoadPoint = road[1];
                }
            }
        }

        Vector3 getNextTarget()
        {
            Vector3 nextTarget;
            // A follow target takes precedence over random mode, which takes precedence over the
            // planned road.
            if (peopleTarget != null)
                nextTarget = NextTargetFollow();
            else if (isRandomMove)
                nextTarget = NextTargetRandom();
            else
                nextTarget = NextTargetRoad();


            // NaN stays NaN, so the end-of-road signal survives this step.
            nextTarget.z += nextTarget.y * Angle;

            // A target equal to the current position is skipped by asking again, which also
            // advances the road index.
            if (nextTarget == transform.position) //to prevent identical point
                return getNextTarget();

            return nextTarget;
        }

        protected virtual void setRoadProperty(string property, bool isOn)
        {
        }

        Vector3 NextTargetRoad()
        {
            currentRoadIndex++;
            if (currentRoadIndex >= road.Count)
            {
                // Past the last point the unit becomes arrived, drops its problem and follow
                // target, runs the Arrived hook and returns a NaN vector that ends move.
                isMoving = false;
                isArrived = true;
                currentProblemObject = null;
                peopleTarget = null;
                Arrived();
                if (isInHome())
                    lastRoadPoint = homePoint;
                return new Vector3(float.NaN, float.NaN, float.NaN);
            }
            // For the first two entries the point left is the previous nextRoadPoint, which may
            // lie off the new road when the road was replaced mid-leg.
            if (currentRoadIndex > 1)
            {
                lastRoadPoint = road[currentRoadIndex - 1];
            }
            else
            {
                lastRoadPoint = nextRoadPoint;
            }

            nextRoadPoint = road[currentRoadIndex];

            return road[currentRoadIndex].position;
        }

        Vector3 NextTargetRandom()
        {
            // In random mode road[0] holds the current spot; each step picks a random child that
            // is not dangerous and stores it back in road[0], so this mode sets no arrival itself.
            var loc = road[0];
            if (road[0] != null)
                lastRoadPoint = road[0];

            List<Point> not_danger_childs = new List<Point>();
            for (int i = 0; i < loc.childs.Count; i++)
            {
                if (!loc.childs[i].isDanger)
                    not_danger_childs.Add(loc.childs[i]);
            }

            var target = not_danger_childs[Random.Range(0, not_danger_childs.Count)];

            road[0] = target;
            nextRoadPoint = target;

            return target.position;
        }

        void StartCoroutineMove()
        {
            // Stopping before starting keeps a single move coroutine alive.
            StopCoroutineMove();
            lastMove = StartCoroutine(move());
        }

        void StopCoroutineMove()
        {
            if (lastMove != null)
                StopCoroutine(lastMove);
        }

        public void moveFromTo(Point from, Point to)
        {//Внешний вызов на передвижение
            var path = CWaypoins.Instance.getPath(from, to);

            // An empty path leaves the current road and move untouched.
            if (path.Count == 0)
                return;

            road.Clear();
            road = path;

            if (lastMove != null)
                StopCoroutine(lastMove);
            lastMove = StartCoroutine(move());
        }

        public void moveTo(Point to)
        {//Внешний вызов на передвижение
            List<Point> path;

            // Plans from the next point when it is safe, else the last one, else from the current
            // position; an empty path leaves the current move running.
            if (nextRoadPoint != null && !nextRoadPoint.isDanger)
            {
                path = CWaypoins.Instance.getPath(nextRoadPoint, to);
            }
            else if (!lastRoadPoint.isDanger)
            {
                path = CWaypoins.Instance.getPath(lastRoadPoint, to);
            }
            else
            {
                path = CWaypoins.Instance.getPath(transform.position, to);
            }

            if (path.Count == 0)
                return;

            road.Clear();
            road = path;

            string roadLog = "Worker road: ";
            for (int i = 0; i < road.Count; i++)
            {
                roadLog += road[i].ToString() + "; ";
            }
            Debug.Log(roadLog);

            int lastIndex = road.Count - 1;

            // A dangerous final point is dropped when at least one other point remains, so the
            // unit halts just before it.
            if (lastIndex > 0 && road[lastIndex].isDanger)
                road.RemoveAt(lastIndex);

            if (lastMove != null)
                StopCoroutine(lastMove);
            lastMove = StartCoroutine(move());
        }

        public void moveMaxTo(Point to)
        {
            if (nextRoadPoint != null && !nextRoadPoint.isDanger)
            {
                road = CWaypoins.Instance.getPath(nextRoadPoint, to);
            }
            else
            {
                road = CWaypoins.Instance.getPath(lastRoadPoint, to);
            }

            // The road is cut at the first dangerous point reported by CWaypoins, or at its last
            // point if that one is dangerous; a negative index means none was found, and index 0
            // removes nothing.
            int index = CWaypoins.Instance.isRoadDangerIndex(road);

            if (index < 0 && road.Count > 0 && road[road.Count - 1].isDanger)
                index = road.Count - 1;

            if (index > 0)
                road.RemoveRange(index, road.Count - index);

            // With nothing left to walk, the unit is treated as arrived without starting a move.
            if (road.Count <= 0)
            {
                Arrived();
                return;
            }

            if (lastMove != null)
                StopCoroutine(lastMove);

            string roadLog = "Enemy road: ";
            for (int i = 0; i < road.Count; i++)
            {
                roadLog += road[i].ToString() + "; ";
            }
            Debug.Log(roadLog);

            lastMove = StartCoroutine(move());
        }

        public void nextDirection(Vector3 p_next_position, bool immediately = false)
        {
            Vector2 _direction =
                p_next_position - transform.position;

            // The conversion to Vector2 drops z, so facing depends only on x and y, and a
            // near-zero direction keeps the current facing.
            if (_direction.sqrMagnitude <= float.Epsilon)
                return;
            Quaternion rot = CommonIncludes.DirectionByVector2(_direction);
            // The facing is relative to the rotation the unit started with.
            Quaternion toQuaternion = startRotation * rot;

            // Any turn still in progress is cancelled, so two never run together.
            if (lastRotationCoroutine != null)
                StopCoroutine(lastRotationCoroutine);

            if (immediately)
                rotationTransform.rotation = toQuaternion;
            else
                lastRotationCoroutine = StartCoroutine(smoothlyRotation(rotationTransform.rotation, toQuaternion));
        }

        IEnumerator smoothlyRotation(Quaternion from_rot, Quaternion to_rot)
        {
            float elapsed_time = 0;
            float rotationLength = 0.72f;
            // Turning time scales inversely with speed: 0.72 / 0.03 gives 24 seconds at the
            // default speed.
            float rot_time = rotationLength / speed;

            while (elapsed_time < rot_time)
            {
                elapsed_time += Time.deltaTime;
                rotationTransform.rotation = Quaternion.Lerp(from_rot, to_rot, elapsed_time / rot_time);
                yield return null;
            }
            rotationTransform.rotation = to_rot;
        }

        public void FollowTo(People _target)
        {
            int index = _target.currentRoadIndex;
            Point target_near_point = null;

            // The target's current road point is used when its index is valid, else the waypoint
            // nearest to the target.
            if (index >= 0 && index < _target.road.Count)
            {
                target_near_point = _target.road[index];
            }
            else
            {
                target_near_point =
                    CWaypoins.Instance.getNearPoint(_target.transform.position);
            }

            road = CWaypoins.Instance.getPath(lastRoadPoint, target_near_point);

            if (lastMove != null)
                StopCoroutine(lastMove);
            lastMove = StartCoroutine(move());

            // Set after StartCoroutine for the same reason as isRandomMove in RandomMove.
            peopleTarget = _target;
        }

        Vector3 NextTargetFollow()
        {
            // When the path toward the target is used up, it is replanned from the current
            // position to the target's current point, or to the point before it when already on
            // that one, and the index restarts at -1.
            if (currentRoadIndex + 1 >= road.Count)
            {//Loop
                int index = peopleTarget.currentRoadIndex;

                Point target_near_point = null;
                if (index >= 0 && index < peopleTarget.road.Count)
                {
                    if (road[currentRoadIndex] == peopleTarget.road[index] && index != 0)
                        target_near_point = peopleTarget.road[index - 1];
                    else
                        target_near_point = peopleTarget.road[index];

                    road.Clear();
                    road = CWaypoins.Instance.getPath(transform.position, target_near_point);
                    currentRoadIndex = -1;
                }
            }
            // If the target has no valid road index, nothing is replanned and NextTargetRoad ends
            // the move as arrived.
            return NextTargetRoad();
        }

        protected void RandomMove()
        {
            // The road shrinks to the last point left, which NextTargetRandom then treats as the
            // current spot.
            var movable_loc = lastRoadPoint;

            road.Clear();
            road.Add(movable_loc);

            if (lastMove != null)
                StopCoroutine(lastMove);
            lastMove = StartCoroutine(move());
            // Set after StartCoroutine because startMoving clears the flag on the coroutine's first
            // step; the coroutine checks it only on a later frame.
            isRandomMove = true;
        }

        public virtual void setVisible(bool visible)
        {
            // Hides or shows every cached renderer and plays or stops the optional fast_particle
            // effect.
            foreach (var renderer in AllRenderer)
            {
                renderer.enabled = visible;
            }

            Transform particles = transform.Find("fast_particle");
            if (particles)
            {
                ParticleSystem ps = particles.GetComponent<ParticleSystem>();
                if (visible)
                    ps.Play();
                else
                    ps.Stop();
            }
        }

        public bool isVisible()
        {
            // Visibility is read from the first cached renderer only; setVisible keeps them all in
            // step.
            return AllRenderer[0].enabled;
        }

        public void setEffectByName(string _name, bool isOn)
        {
            Transform particles = transform.Find(_name);
            if (!particles)
                return;

            particles.gameObject.SetActive(isOn);

            // An effect switched on while the unit is hidden is kept stopped.
            if (!isVisible())
                particles.GetComponent<ParticleSystem>().Stop();
        }

        public void pauseMove(bool isPause)
        {
            // Ignored once the unit has arrived.
            if (isArrived)
                return;
            isMoving = !isPause;

            if (isMoving)
            {
                // Stepping the index back makes NextTargetRoad return the point the unit was
                // heading to, so the unit turns toward it again.
                currentRoadIndex--;
                Vector3 new_next_position = NextTargetRoad();
                nextDirection(new_next_position);
            }
            else
            {
                // A paused unit faces downward, toward negative y.
                nextDirection(transform.position - new Vector3(0, 1));
            }
        }

        public void goHome()
        {
            if (isInHome())
                return;
            moveTo(homePoint);
            Debug.Log("Worker go home");
        }

        public bool isInHome()
        {
            // Distance ignores z; a squared distance of 0.1 is a radius of about 0.32 units.
            Vector3 offset = transform.position - homePoint.position;
            offset.z = 0;
            return offset.sqrMagnitude < 0.1f;
        }

        protected virtual void Arrived()
        {
        }

        //handle colliders/problem/accident
        protected virtual bool thisIsProblem(CUniversalObject dangerObject) { return true; }

        void searchColliders()
        {
            // Only the rest of the road is scanned, from the current index up to the
            // second-to-last point.
            if (road.Count == 0 || currentRoadIndex < 0 || currentRoadIndex >= road.Count)
                return;
            for (int i = currentRoadIndex; i < road.Count - 1; i++)
            {
                if (!road[i].isDanger)
                    continue;

                // Only the first object at a dangerous point is tested, and only the first
                // dangerous point ahead decides: the method returns after it whether or not the
                // unit is inside its zone.
                CUniversalObject dangerObject = road[i].objects[0];
                if (dangerObject && dangerObject.pointInObjectColliderZone(transform.position) &&
                        thisIsProblem(dangerObject))
                {
                    // problemOnRoad fires once per new problem object, not every frame.
                    if (dangerObject != currentProblemObject)
                    {
                        currentProblemObject = dangerObject;
                        problemOnRoad(currentProblemObject);
                    }
                }
                return;
            }
            // The problem is cleared only when no dangerous point lies ahead.
            currentProblemObject = null;
        }
        protected virtual void problemOnRoad(CUniversalObject problem)
        {
            MonoBehaviour.print("PEOPLE IN PROBLEM ZONE!!!!!!");
        }
        protected virtual void problemIsSolved()
        {
            MonoBehaviour.print("PROBLEM IS SOLVED!!!!!!");
            currentProblemObject = null;
            // A move paused for the problem resumes.
            if (!isMoving)
                pauseMove(false);
        }

        public Point getLastRoadPoint()
        {
            return lastRoadPoint;
        }

        public void ForceStop(bool isStop)
        {
            // The leg loop in moveDirectlyTo holds the unit in place while this is set.
            isForceStop = isStop;
        }


    }
}

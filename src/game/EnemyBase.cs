/*
 * Enemy camp that builds a pool of MaxCount enemies when first enabled. Each enemy gets a route
 * made of the camp's Graf points snapped to the nearest map waypoints. While enabled, one pooled
 * enemy is activated every Timer seconds, as long as RespawnObject is present, active and at stage
 * 0 or above. The first currentCount entries of enemies are the active ones. removeEnemy swaps a
 * removed enemy past that boundary so it can be reactivated. The static helpers search every
 * registered camp.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    [RequireComponent(typeof(Graf))]
    [System.Serializable]
    public class EnemyBase : MonoBehaviour
    {
        public bool Enable;
        List<Point> PathPoints;

        public CEnemy enemyPrefrab;
        [SerializeField] int MaxCount = 1;
        [SerializeField]float Timer = 30f;
        [SerializeField]float StartTimer = 10f;
        [SerializeField] private CUniversalObject RespawnObject;

        /// <summary>
        /// Shared by every camp; each Awake drops the camps destroyed with an earlier scene, and
        /// each Start adds its own camp.
        /// </summary>
        static List<EnemyBase> enemiesBases = new List<EnemyBase>(3);
        public EnemyBase()
        {
            Enable = false;
            // The capacity is only a starting size; the list grows as createNewEnemy adds to it.
            enemies = new List<CEnemy>(MaxCount);
            PathPoints = new List<Point>();
        }

        /// <summary>
        /// Stops at the first camp whose pool holds the enemy.
        /// </summary>
        public static void DestroyEnemy(CEnemy _enemy)
        {
            foreach(var enemyBase in enemiesBases)
            {
                if (enemyBase.removeEnemy(_enemy))
                {
                    break;
                }
            }
        }

        public static List<CEnemy> GetEnemiesInZone(Bounds zone)
        {
            var enemiesInZone = new List<CEnemy>();
            foreach (var enemyBase in enemiesBases)
            {
                foreach (var enemy in enemyBase.enemies)
                {
                    var pos = enemy.gameObject.transform.position;
                    // z is copied from the zone centre, so only x and y decide containment.
                    pos.z = zone.center.z;
                    if (zone.Contains(pos) && enemy.isVisible() && enemy.isAlive())
                    {
                        enemiesInZone.Add(enemy);
                    }
                }
            }
            return enemiesInZone;
        }

        private void Awake()
        {
            enemiesBases.RemoveAll(b => !b);
        }
        void Start()
        {
            enemiesBases.Add(this);
                        
            if (!RespawnObject)
            {
                RespawnObject = GetComponent<CUniversalObject>();
            }

            enableBase(GetComponent<Graf>());
        }

        public void enableBase(Graf graf)
        {
            if (graf == null || RespawnObject == null)
            {
                return;
            }
            Enable = true;
            var mapGraf = CWaypoins.Instance;
            PathPoints.Clear();
            foreach (var point in graf.points)
            {
                // Snaps each Graf point to the nearest map waypoint, giving the enemies a route on
                // the shared graph.
                PathPoints.Add(mapGraf.getNearPoint(graf.transform.TransformPoint(point)));
            }
            // The pool is built only once; enabling the camp again reuses the existing enemies.
            if (enemies.Count == 0)
            {
                for (int i = 0; i < MaxCount; i++)
                {
                    createNewEnemy(false);
                }
            }
            // Stopping first keeps a single spawn loop running.
            StopCoroutine("moveNextEnemy");
            StartCoroutine("moveNextEnemy");

        }

        public void disableBase()
        {
            Enable = false;
            // The loop was started by name, so stopping it by name ends it here; enableBase starts
            // a fresh one.
            StopCoroutine("moveNextEnemy");
        }

        private void createNewEnemy(bool isActive)
        {
            var enemy = Instantiate(enemyPrefrab);
            enemy.setMovePositions(PathPoints);
            enemies.Add(enemy);

        }

        public IEnumerator moveNextEnemy()
        {
            while (Enable)
            {
                yield return new WaitForSeconds(Timer);
                // Checked after each wait. A missing or inactive respawn object, or one at a stage
                // below zero, disables the camp and ends the loop.
                if (!RespawnObject ||
                    !RespawnObject.gameObject.activeSelf ||
                    RespawnObject.config.current_stage < 0)
                {
                    disableBase();
                }
                if (!Enable)
                {
                    yield break;
                }
                StartTimer = 0f;

                // Activates the next pooled enemy until MaxCount are out.
                if (currentCount < MaxCount)
                {
                    enemies[currentCount].activateEnemy();
                    Debug.Log("GOGOGO enemy");
                    currentCount++;
                }
            }
        }

        public bool removeEnemy(CEnemy _enemy)
        {
            // Example: [A, B, C] with two active; removing A leaves [B, A, C] with one active, so
            // A is the next to be reactivated.
            int index = enemies.FindIndex(e => e.Equals(_enemy));
            bool isFind = index >= 0;
            if (isFind)
            {
                currentCount--;
                var temp = enemies[index];
                enemies[index] = enemies[currentCount];
                enemies[currentCount] = temp;
            }
            return isFind;
        }

        int currentCount;
        List<CEnemy> enemies;

    }

}

/*
 * Shoots at one target at a time by flying a bullet sprite from its starting spot to the target,
 * on a loop run by the fire coroutine. Start caches the bullet's start position and the radar
 * collider's bounds, then disables the collider, so the search zone stays where the radar stood at
 * that moment. anti_enemy decides in Start whether enemies or workers are searched: workers are
 * scared and enemies take damage. enable starts or stops the loop at runtime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace game
{

    public class Tower : MonoBehaviour
    {
        [SerializeField]
        bool anti_enemy = true;

        [SerializeField]
        bool tower_enabled = true;

        public GameObject bullet;
        public GameObject radar;

        private Vector3 start_bullet_position;
        private Bounds radar_zone;

        private delegate People search_delegate();

        private search_delegate searchTarget;
        /// <summary>
        /// Delay between searches when no target is found.
        /// </summary>
        private float wait_radar_cooldown = 0.5f;
        private Coroutine fire_loop;

        public float fire_cooldown = 1;
        public float damage = 1;

        void Start()
        {
            bullet.GetComponent<SpriteRenderer>().enabled = false;
            start_bullet_position = bullet.transform.position;
            radar_zone = radar.GetComponent<Collider2D>().bounds;
            radar.GetComponent<Collider2D>().enabled = false;

            if (anti_enemy)
                searchTarget = searchEnemyTarget;
            else
                searchTarget = searchWorkerTarget;

            if (tower_enabled)
                fire_loop = StartCoroutine(fire());
        }

        public void enable(bool isEnabled)
        {
            // Asking for the current state does nothing, so calling enable(true) twice cannot
            // start a second loop.
            if (tower_enabled == isEnabled)
                return;
            tower_enabled = isEnabled;
            if (tower_enabled)
                fire_loop = StartCoroutine(fire());
            else if (fire_loop != null)
            {
                // A shot cut off in flight takes its bullet with it.
                StopCoroutine(fire_loop);
                bullet.GetComponent<SpriteRenderer>().enabled = false;
            }
        }

        IEnumerator fire()
        {
            // enable(false) stops the loop at once; the flag also ends it after the current shot
            // or wait.
            while (tower_enabled)
            {
                People target = searchTarget();
                if (target != null)
                {
                    bullet.transform.position = start_bullet_position;
                    bullet.GetComponent<SpriteRenderer>().enabled = true;

                    float elapsed_time = 0;
                    // The bullet reaches the target in 0.5 seconds whatever the distance, and the
                    // target position is read every frame, so at 0.25 seconds the bullet sits
                    // halfway between its start and where the target is now.
                    float fly_timer = 0.5f;

                    while (elapsed_time < fly_timer)
                    {
                        elapsed_time += Time.deltaTime;

                        Vector3 target_position = target.transform.position;

                        bullet.transform.position = Vector3.Lerp(start_bullet_position, target_position, elapsed_time / fly_timer);
                        yield return new WaitForEndOfFrame();
                    }
                    // The effect is chosen by the target's components, checking CWorker before
                    // CEnemy.
                    if (target.GetComponent<CWorker>())
                        target.GetComponent<CWorker>().ScareMe();
                    else if (target.GetComponent<CEnemy>())
                        target.GetComponent<CEnemy>().HitEnemy(damage);

                    bullet.GetComponent<SpriteRenderer>().enabled = false;

                    // fire_cooldown seconds pass between a hit and the next search.
                    yield return new WaitForSeconds(fire_cooldown);
                }
                else
                {
                    yield return new WaitForSeconds(wait_radar_cooldown);
                }
            }
        }

        People searchWorkerTarget()
        {
            List<CWorker> targets = CUnitController.Instance.getWorkersInZone(radar_zone, true);

            // Workers with an enabled shield are removed, so shielded workers are not targeted.
            targets.RemoveAll((worker) =>
            {
                if (worker.GetComponent<WorkerShield>() && worker.GetComponent<WorkerShield>().shield_enabled)
                    return true;
                return false;
            });

            // The first remaining worker is shot; the order comes from CUnitController.
            return (targets.Count > 0) ? targets[0] : null;
        }
        People searchEnemyTarget()
        {
            List<CEnemy> targets = EnemyBase.GetEnemiesInZone(radar_zone);

            // The first enemy that EnemyBase reports in the zone is shot.
            return (targets.Count > 0) ? targets[0] : null;
        }
    }

}

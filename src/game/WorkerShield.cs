using UnityEngine;

namespace game
{
    public class WorkerShield : MonoBehaviour
    {
        public bool shield_enabled;

        void Start()
        {
            shield_enabled = false;
        }

        public void enableShield(bool b)
        {
            shield_enabled = b;
        }
    }


    /// <summary>
    /// Adds a WorkerShield to every worker whenever the worker count changes.
    /// </summary>
    public class WorkerShieldController : MonoBehaviour
    {
        int workers_with_shield_script = 0;

        void Update()
        {
            // Only the count is compared, so swapping one worker for another at equal count adds
            // no shield.
            if (workers_with_shield_script != CUnitController.Instance.getWorkers().Count)
                addShieldScript();
        }

        void addShieldScript()
        {
            int step = 0;
            foreach (var item in CUnitController.Instance.getWorkers())
            {
                if (item.gameObject.GetComponent<WorkerShield>() == null)
                    item.gameObject.AddComponent<WorkerShield>();
                step++;
            }
            workers_with_shield_script = step;
        }

        /// <summary>
        /// Workers without a WorkerShield are skipped.
        /// </summary>
        public void enableShields(bool b)
        {
            foreach (var item in CUnitController.Instance.getWorkers())
            {
                if (item.gameObject.GetComponent<WorkerShield>())
                {
                    item.gameObject.GetComponent<WorkerShield>().enableShield(b);
                }
            }
        }
    }
}

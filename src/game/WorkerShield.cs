/*
 * Gives workers a shield flag that Tower checks before shooting them. WorkerShieldController adds
 * a WorkerShield to each worker lacking one and switches all the flags on or off together.
 */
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

        public void enableShield(bool isOn)
        {
            shield_enabled = isOn;
        }
    }


    public class WorkerShieldController : MonoBehaviour
    {
        int workers_with_shield_script = 0;

        void Update()
        {
            // Comparing counts each frame means the scan runs only when the number of workers
            // changes.
            if (workers_with_shield_script != CUnitController.Instance.getWorkers().Count)
                addShieldScript();
        }

        void addShieldScript()
        {
            int count = 0;
            foreach (var worker in CUnitController.Instance.getWorkers())
            {
                if (worker.gameObject.GetComponent<WorkerShield>() == null)
                    worker.gameObject.AddComponent<WorkerShield>();
                count++;
            }
            workers_with_shield_script = count;
        }

        public void enableShields(bool isOn)
        {
            foreach (var worker in CUnitController.Instance.getWorkers())
            {
                // Workers added since the last scan have no component yet and are skipped.
                if (worker.gameObject.GetComponent<WorkerShield>())
                {
                    worker.gameObject.GetComponent<WorkerShield>().enableShield(isOn);
                }
            }
        }
    }
}

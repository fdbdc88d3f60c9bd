/*
 * Worker contract: play a timed work animation, stop working on an object, and report its people
 * type.
 */
using UnityEngine;

namespace game {
    public interface IUniversalWorker {
        void SetWorkAnimation(string animationName, float animationTime);
        void StopWorking(CUniversalObject obj);
        E_PEOPLE_TYPE worker_type { get; }
    }
}

/*
 * Animator state behaviour: entering its state logs a message and switches the animator's avatar
 * to avatar_death.
 */
using UnityEngine;

namespace game
{
    public class ChangeAvatar : StateMachineBehaviour
    {
        public Avatar avatar_walk;
        public Avatar avatar_death;
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            Debug.Log("-----OnStateEnter !");
            animator.avatar = avatar_death;
        }
    }
}

using UnityEngine;

/// <summary>
/// Gives each behaviour instance a random playback speed and then requests transition 1.
/// </summary>
public class StartRandomSetting : StateMachineBehaviour
{
    float speed;
    public float minSpeed = 0.9f;
    public float maxSpeed = 1.2f;
    // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetFloat("speed", speed);
    }

    // OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Written every frame the state runs.
        animator.SetInteger("transitionIndex", 1);
    }

    private void Awake()
    {
        // Chosen once per instance, so the speed stays the same on each entry.
        speed = Random.Range(minSpeed, maxSpeed);
    }
}

/*
 * Picks a weighted random next animation each time its state is entered. Awake turns the
 * serialized weights into running totals, and OnStateEnter draws against them and writes the
 * one-based pick to the animator's transitionIndex integer.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomNextAnimation : StateMachineBehaviour
{
    public List<float> probabilities = new List<float>();

    float[] probabilitiesSum;
    int count = 0;

    private void Awake()
    {
        count = probabilities.Count;
        if (count <= 0)
            return;
        probabilitiesSum = new float[count];
        probabilitiesSum[0] = probabilities[0];

        for (int i = 1; i < count; i++)
        {
            probabilitiesSum[i] = probabilitiesSum[i - 1] + probabilities[i];
        }
    }

    // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        OnState(animator);
    }

    void OnState(Animator animator)
    {
        if (count <= 0)
            return;
        // Weights {1, 3} give totals {1, 4}; a draw of 2.5 is not below 1 but is below 4, so index
        // 1 is chosen and transitionIndex becomes 2.
        float _random = Random.Range(0, probabilitiesSum[count - 1]);
        int chosen_index = 0;
        for (int i = 0; i < count; i++)
        {
            if (_random < probabilitiesSum[i])
            {
                chosen_index = i;
                break;
            }
        }
        animator.SetInteger("transitionIndex", chosen_index + 1);
    }
}

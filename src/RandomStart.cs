/*
 * On its first entry only, restarts the state on layer 0 at a random normalized time, clamped
 * below 1 because Random.value can return 1.
 */
using UnityEngine;

public class RandomStart : StateMachineBehaviour {
	bool isSet;
	override public void OnStateEnter(Animator animator,AnimatorStateInfo stateInfo,int layerIndex){
		if(isSet)
			return;
		isSet = true;
		animator.Play(stateInfo.shortNameHash,0,Mathf.Clamp(Random.value,0,0.9999999f));
	}

}

/*
 * Animator state behaviour. After a set number of loops of the current blend-tree entry, it picks
 * a new entry at random by weight, then slides the animator float "floatIndex" toward it over
 * changeTime seconds.
 */
using UnityEngine;
using System.Collections.Generic;

public class RandomBlendTreeChager : StateMachineBehaviour {
	public List<float> probabilities = new List<float>();
	public List<int> cycleTimes = new List<int>();
	public float changeTime = 2;

	private float[] probabilitiesSum;
	private int count;
	private int state;
	private float floatState;
	private int curentCycle;
	private float lastTime;
	private bool isLessHalf;
	void Awake(){
		count = probabilities.Count;
		if(count<=0)
			return;
		probabilitiesSum = new float[count];
		// Running totals: weights [1, 2, 1] give [1, 3, 4].
		probabilitiesSum[0] = probabilities[0];
		for(int i =1;i<count;i++){
			probabilitiesSum[i] = probabilitiesSum[i-1]+ probabilities[i];
		}
		// Pads cycleTimes with 1 until there is one entry per weight.
		for(int i =cycleTimes.Count-1;i<count-1;i++){
			cycleTimes.Add(1);
		}
		lastTime = 0;
	}
	override public void OnStateEnter(Animator animator,AnimatorStateInfo stateInfo,int layerIndex){
		resetAllStates(animator);
	}
	private void resetAllStates(Animator animator){
		curentCycle = 1;
		isLessHalf = true;
	}

	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
		if(floatState!=state){
			lastTime = stateInfo.normalizedTime;
			float dif = floatState - state; 
			// floatState moves 1/changeTime per second, so with changeTime 2 a change of one step
			// takes 2 seconds.
			float step = Time.deltaTime/changeTime;
			if(Mathf.Abs(dif) >= step)
				floatState -= step*Mathf.Sign(dif);
			else 
				floatState = state;
			animator.SetFloat("floatIndex",floatState);

		}
		// normalizedTime counts loops. With lastTime 3.4 and a cycle time of 2, the next pick
		// happens at 5.0.
		if(stateInfo.normalizedTime >= cycleTimes[state] + Mathf.Floor(lastTime)){
			lastTime = stateInfo.normalizedTime;
			changeState(animator);
		}

	}
	void changeState(Animator animator){
		float rnd = Random.Range(0,probabilitiesSum[count-1]);
Debug.Log(rnd);

			// If the current weight is below half the even share (0.125 with 4 weights), the next
			// pick is forced to the first state with positive weight.
			if(probabilities[state] < 0.5f/count)
			rnd = 0;
		
		for(int i =0;i<count;i++){
			// If rnd reaches the total, no sum exceeds it and the state stays the same.
			if(rnd < probabilitiesSum[i]){
				state = i;
				break;
			}

		}

		resetAllStates(animator);



	}

}

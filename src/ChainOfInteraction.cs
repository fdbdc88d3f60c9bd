/*
 * Fires a list of UnityEvents in order, waiting a delay before each one, and repeats while IsLoop
 * is set. Start pads Times with 1 for each missing entry and rescales all delays so they sum to
 * FullTime. The coroutine then waits each delay and invokes the matching event.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;

public class ChainOfInteraction : MonoBehaviour {
	public bool IsLoop;
	public UnityEvent[] Interactions;
	public float[] Times;
	Coroutine chain;
	public float FullTime = 1f;

	// Use this for initialization
	void Start () {
		if (Interactions.Length <= 0) {
			return;
		}
		if (Times.Length < Interactions.Length) {
			var paddedTimes = new float[Interactions.Length];
			Times.CopyTo (paddedTimes, 0);
			for (int currnet = Times.Length; currnet < Interactions.Length; currnet++) {
				paddedTimes [currnet] = 1;
			}
			Times = paddedTimes;
		}
		var allTime = 0f;
		for (int currnet = 0; currnet < Interactions.Length; currnet++) {
			allTime += Times [currnet];
		}
		// A total of zero leaves the delays unscaled rather than dividing by it.
		if (allTime < float.Epsilon) {
			return;
		}
		// Times {1, 3} with FullTime 2 sum to 4, so koef is 0.5 and the delays become {0.5, 1.5}.
		var koef = FullTime / allTime;
		for (int currnet = 0; currnet < Interactions.Length; currnet++) {
			Times [currnet] *= koef;
		}
	}




	
	/// <summary>
	/// Rescaling delays that are already scaled keeps their proportions, so their new sum equals
	/// the new FullTime.
	/// </summary>
	public void StartInteraction( float fullTIme ){
		FullTime = fullTIme;
		Start ();
		chain = StartCoroutine (startChain ());
	}

	public void StartInteraction (){
		chain = StartCoroutine (startChain ());
	}

	/// <summary>
	/// Invokes every event at once and ignores Times.
	/// </summary>
	public void JustRunAll(){
		foreach (var unityEvent in Interactions) {
			unityEvent.Invoke ();
		}
	}
	
	public void StopInteraction (){
		if (chain == null) {
			return;
		}
		StopCoroutine (chain);
	}
	
	IEnumerator startChain (){
		do {
		bool hasWaited = false;
		for (int current=0; current < Interactions.Length; current++) {
			if (Times [current] > float.Epsilon) {
				hasWaited = true;
				yield return new WaitForSeconds (Times [current]);
			}
			Interactions [current].Invoke ();
		}
		// A pass that never waited gives the frame back, so a loop of zero times does not hang.
		if (!hasWaited)
			yield return null;
		} while (IsLoop);
	}
}

/*
 * After Hit, waits 0.75 s and throws the "main_image" child onto "final_position" along an arc
 * with one full spin. It then triggers "Rock" on the "BG_new" animator, activates final_position's
 * first child and plays GroundHit if one is set.
 */
using UnityEngine;
using System.Collections;

public class Car : MonoBehaviour {
	public AudioClip GroundHit;
	Vector3 Horizontal, Vertical = new Vector3( 0f, 0.8120834f, -0.5835414f );
	public void Hit(){
		StartCoroutine( fly() );
	}

	IEnumerator fly(){
		yield return new WaitForSeconds( 0.75f );

		var mainImage = transform.Find("main_image");
		Horizontal = transform.Find("final_position").position - mainImage.position;
		var fullTime = Horizontal.magnitude / 4f;
		Vertical *= Horizontal.magnitude;

		var startPosition = mainImage.position;
		var t = 0f;
		while( t < 1f ){
			yield return null;
			t += Time.deltaTime / fullTime;
			// y is 0 at t = 0 and t = 1 and peaks at 0.25 at t = 0.5. For a distance of 8, flight
			// takes 8 / 4 = 2 s and rises 0.25 × 8 = 2 units along Vertical.
			var y = - (t - 0.5f) * (t - 0.5f) + 0.25f;
			mainImage.position = startPosition + Horizontal * t + Vertical * y;
			mainImage.rotation = Quaternion.Euler( 0f, 0f, 360f * t );
		}
		// The last step overshoots t = 1, so the end pose is set exactly.
		mainImage.position = startPosition + Horizontal;
		mainImage.rotation = new Quaternion();

		GameObject.Find( "BG_new" ).GetComponent<Animator>().SetTrigger( "Rock" );

		transform.Find ("final_position").GetChild (0).gameObject.SetActive (true);

		if (GroundHit) {
			game.CSoundManager.StartSound (this, GetComponent<AudioSource> (), GroundHit, 0f);
		}
	}
}

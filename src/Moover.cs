/*
 * Moves or turns the attached object through coroutines started by its public methods: straight
 * glides, arcs that bulge along a fixed tilted direction, arcs that also spin, and a timed turn
 * toward a target. Each Z variant first shifts the end point's z by the change in height. Each
 * coroutine moves a progress value t from 0 to 1 at a rate set by speed, then snaps to the exact
 * end. Nothing stops a coroutine that is already running, so overlapping calls all write to the
 * transform every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class Moover : MonoBehaviour {
	/// <summary>
	/// Cotangent of 35.7 degrees, about 1.39. The Z variants move z by this much for each unit of
	/// height change.
	/// </summary>
	static float angle = 1/Mathf.Tan(Mathf.Deg2Rad*35.7f);
	static float sqrt2 = Mathf.Sqrt(2);

	public float speed;
	/// <summary>
	/// Arc bulge direction. Its length is about 1, so at t = 0.5 the arc lies a quarter of the
	/// travel distance off the straight line: 8 units of travel give a 2-unit bulge.
	/// </summary>
	Vector3 Vertical = new Vector3(0, 0.8120834f, -0.5835414f);

	public void RotationFlyTo(Transform target){
		StartCoroutine(rotationFlyTo(target.position));
	}
	public void RotationFlyToZ(Transform target){
		Vector3 endPosition = target.position;
		// End z is start z plus (target y minus start y) times angle, so a rise of 2 in y moves z
		// by about 2.78.
		float cZPoint  = transform.position.z - transform.position.y*angle;
		endPosition.z  = target.position.y*angle + cZPoint;
		StartCoroutine(rotationFlyTo(endPosition));
	}
	IEnumerator rotationFlyTo(Vector3 position){
		Transform curentTransform = transform;
		Vector3 Horizontal = position - curentTransform.position;

		float fullTime = Horizontal.magnitude/speed;

		Vector3 curentVertical = Vertical*Horizontal.magnitude;


		Vector3 startPosition = curentTransform.position;

			for(float t = 0; t<1;){
				// t grows before the position is set, so the first frame already moves and the
				// last frame in the loop can pass t = 1. The assignment after the loop puts the
				// object exactly on the end point.
				t+=Time.deltaTime/fullTime;
				// The parabola is 0 at t = 0 and t = 1 and peaks at 0.25 when t = 0.5.
				float y = - (t-0.5f)*(t-0.5f)+0.25f; 
				curentTransform.position = startPosition + Horizontal*t + curentVertical*y;
				curentTransform.rotation = Quaternion.Euler(0,0,360*t);
				yield return null;
			}
		curentTransform.position = startPosition + Horizontal;
		curentTransform.rotation = new Quaternion();
	}


	public void FlyTo(Transform target){
		StartCoroutine(flyTo(target.position));
	}
	public void FlyToZ(Transform target){
		Vector3 endPosition = target.position;
		float cZPoint  = transform.position.z - transform.position.y*angle;
		endPosition.z  = target.position.y*angle + cZPoint;
		StartCoroutine(flyTo(endPosition));
	}
	IEnumerator flyTo(Vector3 position){
		Transform curentTransform = transform;
		Vector3 Horizontal = position - curentTransform.position;

		// Speed is distance units per second. Zero speed makes fullTime infinite, so t never grows
		// and the coroutine never ends.
		float fullTime = Horizontal.magnitude/speed;

		Vector3 curentVertical = Vertical*Horizontal.magnitude;

		Vector3 startPosition = curentTransform.position;
		// Unlike rotationFlyTo, the position is set before t grows, so the first frame shows the
		// start point.
		for(float t = 0; t<1;){
			float y = - (t-0.5f)*(t-0.5f)+0.25f; 
			curentTransform.position = startPosition + Horizontal*t + curentVertical*y;
			t+=Time.deltaTime/fullTime;
			yield return null;
		}
		curentTransform.position = startPosition + Horizontal;
	}

	public void MoveTo(Transform target){
		StartCoroutine(moveTo(target.position));
	}
	public void MoveToZ(Transform target){
		Vector3 endPosition = target.position;
		float cZPoint  = transform.position.z - transform.position.y*angle;
		endPosition.z  = target.position.y*angle + cZPoint;
		StartCoroutine(moveTo(endPosition));
	}
	IEnumerator moveTo(Vector3 position){
		Transform curentTransform = transform;
		Vector3 startPosition = curentTransform.position;
		float fullTime = (startPosition - position).magnitude/speed;
		for(float t = 0; t<1;){
			curentTransform.position = Vector3.Lerp(startPosition,position,t);
			yield return null;
			t+=Time.deltaTime/fullTime;
		}
		curentTransform.position = position;
	}


	public void RotationTo(Transform target){
		Vector3 to = target.position;
		// The target is flattened to this object's z, so only the x-y offset decides the turn.
		to.z = transform.position.z;
		StartCoroutine(rotationTo(to));
	}


	IEnumerator rotationTo(Vector3 to){
		Transform curentTransform = transform;
		Quaternion startRotation = curentTransform.localRotation;

		Vector3 delta = to - curentTransform.position;
		// Degrees between world up and the offset. This local shadows the static field, and
		// dividing it by speed gives the duration, so here speed means degrees per second.
		float angle = Vector3.Angle(Vector3.up,delta);

		// The y offset, scaled by √2, becomes the z of the direction. The end rotation first turns
		// the left axis onto this direction, then applies the fixed Euler turn.
		Vector3 direction = new Vector3(delta.x,0,delta.y*Moover.sqrt2);

		Quaternion endRotation = Quaternion.Euler(0,-90,35) * Quaternion.FromToRotation(Vector2.left,direction);

		float fullTime = angle/speed;
		for(float t = 0; t<1;){
			// Squaring t makes the turn start slowly and speed up toward the end.
			curentTransform.localRotation = Quaternion.Lerp(startRotation,endRotation,t*t);
			yield return null;
			t+=Time.deltaTime/fullTime;
		}

		curentTransform.localRotation = endRotation;


	}
}

/*
 * Static coroutines for callers to run with StartCoroutine. Parabola moves an object along an arc
 * that bulges along a fixed tilted direction, and Line moves it straight. Both move at a given
 * speed and end snapped onto the end point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace game {
	public class MoveCurves : MonoBehaviour {
		public static IEnumerator Parabola(Transform obj,Vector3 endPosition,float speed, bool isZ = true){
			Vector3 Horizontal = endPosition - obj.position;
			Vector3 measuredHorizontal = Horizontal;
			// With isZ false, z travel is left out of the distance that sets the duration and the
			// bulge, though the object still moves in z.
			if(!isZ){
				measuredHorizontal.z = 0;
			}
			float HorizontalMagnitude = measuredHorizontal.magnitude;

			Vector3 Vertical = new Vector3(0, 0.8120834f, -0.5835414f);
			// The bulge scales with distance. At t = 0.5 it is a quarter of this vector's length.
			Vertical *= HorizontalMagnitude;

			Vector3 startPosition = obj.position;
			float fullTime = HorizontalMagnitude/speed;

			for(float t = 0; t<1;){
				float y = - (t-0.5f)*(t-0.5f)+0.25f; 
				{
					obj.position = startPosition + Horizontal*t + Vertical*y;
					yield return null;
					t+=Time.deltaTime/fullTime;
				}
			}
			obj.position = startPosition + Horizontal;
		}
		public static IEnumerator Line(Transform obj,Vector3 endPosition,float speed){
			Vector3 Horizontal = endPosition - obj.position;
			Vector3 startPosition = obj.position;
			float fullTime = Horizontal.magnitude/speed;

			for(float t = 0; t<1;){
				// t grows before the move, so the first frame already leaves the start.
				t+=Time.deltaTime/fullTime;
				obj.position = startPosition + Horizontal*t;
				yield return null;
			}
			obj.position = startPosition + Horizontal;
		}
	}
}

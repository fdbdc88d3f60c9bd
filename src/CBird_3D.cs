/*
 * Flies this object along curved three-point paths that start and end just outside the camera
 * view. Start measures the view rectangle, widened by saveDistanse on every side, and plans the
 * first path. Each Update copies the interpolated position and turns the object along its
 * velocity. A new path is planned when the interpolation is no longer active or the object is more
 * than 20 units from the origin on x or y.
 */
using UnityEngine;
using System.Collections.Generic;

public class CBird_3D : MonoBehaviour {
	public static List<int> ints;
	public float speed = 10f;

	public float saveDistanse = 1f;
	private Vector2 screenBorderLeftDown, screenBorderRightUp;

	private Interpolation interpolation;

	private int directionCount = 4;
	private Transform _transform;

	private float stableZ;
	private Vector2 baseScale;
	private float speedBalance = 0.6f;
	private float sqrt2 = Mathf.Sqrt( 2f );

	void Awake(){
		interpolation = gameObject.AddComponent<Interpolation>();
	}

	// Use this for initialization
	void Start () {
		stableZ = -20f;
		_transform = gameObject.transform;
		baseScale = _transform.localScale;

		screenBorderLeftDown = Camera.main.ScreenToWorldPoint (new Vector3 (0, 0));
		screenBorderLeftDown -= new Vector2 (saveDistanse, saveDistanse);

		screenBorderRightUp = Camera.main.ScreenToWorldPoint (new Vector3 (Screen.width, Screen.height));
		screenBorderRightUp += new Vector2 (saveDistanse, saveDistanse);

		generateRandomPass();
	}
	
	// Update is called once per frame
	void Update () {
		if (!interpolation.isActiv || isFarFarAway()) {
			generateRandomPass ();
			return;
		}

		_transform.position = interpolation.CurentPosition;

		Vector3 velocity = interpolation.CurentSpeed;
		// The vertical velocity goes into the z axis, scaled by the square root of two, and
		// Vector3.left is turned onto it, so the model's left side leads.
		Quaternion q = Quaternion.FromToRotation (Vector3.left, new Vector3 (velocity.x, 0, velocity.y * sqrt2));
		_transform.localRotation = q;
	}

	bool isFarFarAway (){
		if (Mathf.Abs (_transform.position.x) > 20) {
			return true;
		}

		if (Mathf.Abs (_transform.position.y) > 20) {
			return true;
		}

		return false;
	}

	void generateRandomPass(){
		Vector3 point0 = randomOutCamPosition();
		Vector3 point2 = randomOutCamPosition();
		// halfWay is half the chord, and turn is halfWay rotated a quarter turn ((x, y) becomes
		// (y, -x)) and scaled by a random factor from 0 to 1. This gives two middle points
		// mirrored across the chord, and the one nearer the world origin is kept.
		Vector3 halfWay = (point2 - point0) / 2;
		Vector3 turn = new Vector3 (halfWay.y, -halfWay.x) * Random.Range (0f, 1f);
		Vector3 pointNear1 = point0 + halfWay + turn;
		Vector3 pointNear2 = point0 + halfWay - turn;

		if (pointNear1.sqrMagnitude < pointNear2.sqrMagnitude) {
			pointNear2 = pointNear1;
		}
		Debug.Log (point0);
		Debug.Log (pointNear2);
		Debug.Log (point2);

		point0.z = stableZ;
		point2.z = stableZ;
		pointNear2.z = stableZ;

		_transform.position = point0;
		interpolation.StartInterpolating (new Vector3[]{ point0, pointNear2, point2 }, new float[]{ speed, speed });
	}

	Vector3 randomOutCamPosition(){
		Vector2 camSize = screenBorderRightUp - screenBorderLeftDown;
		
		float circle_length = (camSize.x + camSize.y) * 2;
		
		float min_value = 0;
		// A distance along the perimeter is walked right along the bottom, up the right side, left
		// along the top, then down the left side. For a 10 by 6 rectangle the perimeter is 32, and
		// a value of 13 gives (left + 10, bottom + 3).
		float value = Random.Range (min_value, circle_length);
		
		float x1 = Mathf.Min (value, camSize.x);
		value -= x1;
		float y1 = Mathf.Min (value, camSize.y);
		value -= y1;
		float x2 = Mathf.Min (value, camSize.x);
		value -= x2;
		float y2 = Mathf.Min (value, camSize.y);
		
		return new Vector2 (screenBorderLeftDown.x + x1 - x2, screenBorderLeftDown.y + y1 - y2);
							
	}
}

/*
 * Scrolls a ScrollRect while a direction is set, ramping its speed each frame, and leaves the
 * ScrollRect to its own motion once stopped.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoveImage : MonoBehaviour
{
	RectTransform canvasTransform;
	ScrollRect selfScroll;
	Vector2 direction;
	float speed;

	// Use this for initialization
	void Start ()
	{
		canvasTransform = transform.parent.GetComponent<RectTransform>();
		selfScroll = GetComponent<ScrollRect>();
	}

	public void StopMove()
	{
		direction = Vector2.zero;
		speed = 0;
	}
	public void LeftMove()
	{
		direction = Vector2.left;
		speed = 0;
	}
	public void RightMove()
	{
		direction = Vector2.right;
		speed = 0;
	}
	public void UpMove()
	{
		direction = Vector2.up;
		speed = 0;
	}
	public void DownMove()
	{
		direction = Vector2.down;
		speed = 0;
	}
	// Update is called once per frame
	void Update ()
	{
		if (direction.sqrMagnitude > 0)
		{
			// Speed drops by 10 per frame to a floor of -100, so velocity points opposite to
			// direction: after three frames of LeftMove it is (30, 0). Each move call restarts the
			// ramp at 0.
			speed -= 10;
			speed = Mathf.Max(speed, -100);
			selfScroll.velocity = speed*direction;
		}
	}
}

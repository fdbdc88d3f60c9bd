/*
 * Moves an image to wherever the left mouse button is released and fades it out over showTime
 * seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class CDisappear : MonoBehaviour {
    public float showTime = 3.0f;
    public Image image;

    private float timeToEnd = -1;

	// Use this for initialization
	void Start () {
	
	}

    public void Show(Vector2 position)
    {
        transform.position = position;
        timeToEnd = showTime;
    }
	// Update is called once per frame
	void Update ()
    {
        if(Input.GetMouseButtonUp(0))
            Show(Camera.main.ScreenToWorldPoint(Input.mousePosition));
        if(timeToEnd > 0)
        {
            timeToEnd -= Time.deltaTime;
            // Alpha equals the seconds left, so with showTime 3 it stays at 1 or more for two
            // seconds and only drops below 1 in the last second.
            image.color = new Color(1, 1, 1, timeToEnd);
        }
    }
}

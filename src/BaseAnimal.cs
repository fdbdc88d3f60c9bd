/*
 * Moves an object forever between random points in a rectangle centred on where it started, and
 * drives its Animator's facing and speed parameters as it goes. Start caches the Animator and
 * hands the rectangle from GetRect to the LiveCicle coroutine. Each round that coroutine picks a
 * target with getRandomPoint, turns toward it, glides there at a constant speed, then rests one to
 * three seconds. Subclasses can override GetRect and getRandomPoint to change the area and how
 * targets are chosen.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class BaseAnimal : MonoBehaviour {
    public float width, height;
    private Animator animator;
    /// <summary>
    /// Local units per second: LiveCicle divides it by the leg's length, so a leg takes
    /// length/speed seconds, e.g. 2 units at 1/3 takes 6 seconds.
    /// </summary>
    public float speed = 1.0f/3.0f;

    const string ORIENTATION_V = "v_orientation";
    const string ORIENTATION_H = "h_orientation";

    protected void Start() {
        animator = GetComponent<Animator>();
        StartCoroutine(LiveCicle(GetRect()));
    }

    /// <summary>
    /// Built around the position at the time of the call, e.g. position (4, 2) with width 6 and
    /// height 2 gives min (1, 1) and size (6, 2).
    /// </summary>
    protected virtual Rect GetRect() {
        Vector3 position = transform.localPosition;
        return new Rect(
            (Vector2)position - new Vector2(width, height) * 0.5f,
            new Vector2(width, height));
    }

    void SetOrientation(Vector3 from, Vector3 to) {
        Vector2 direction = (to - from);
        direction.Normalize();
        // Each parameter is written only if the controller declares it. A normalized direction has
        // components in -1..1, so the doubled values fall in -2..2, and a zero move leaves both at
        // 0.
        if (animator != null && animator.parameters.Any(p => p != null && p.name == ORIENTATION_V)) {
            animator.SetFloat(ORIENTATION_V, direction.y*2);
        }
        if (animator != null && animator.parameters.Any(p => p != null && p.name == ORIENTATION_H)) {
            animator.SetFloat(ORIENTATION_H, direction.x*2);
        }
    }

    IEnumerator LiveCicle(Rect rectangle) {
        while (true) {
            Vector3 point = getRandomPoint(rectangle);
            // getRandomPoint returns z = 0, so the current depth is copied in to keep the object
            // in its layer.
            point.z = transform.localPosition.z;
            Vector3 startPos = transform.localPosition;
            SetOrientation(startPos, point);
            animator.SetFloat("speed", speed);
            {
                float t = 0;
                // Rate is the fraction of the leg covered per second. A zero-length leg gives an
                // infinite rate, which ends the loop after one frame.
                float rate = speed / ((startPos - point).magnitude);
                while (t <  1.0f) {
                    transform.localPosition = Vector3.Lerp(startPos, point, t);
                    yield return null;
                    t += Time.deltaTime * rate;
                }
            }
            // The loop exits before t reaches 1 is ever applied, so the exact target is set here.
            transform.localPosition = point;
            animator.SetFloat("speed", 0.0f);
            yield return new WaitForSeconds(Random.Range(1f, 3f));
        }
    }

    /// <summary>
    /// Uniform in both axes, with z left at 0 for the caller to fill.
    /// </summary>
    protected virtual Vector3 getRandomPoint(Rect rectangle) {
        float x = Random.Range(rectangle.min.x, rectangle.max.x);
        float y = Random.Range(rectangle.min.y, rectangle.max.y);
        return new Vector3(x, y);
    }
}

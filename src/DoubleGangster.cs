/*
 * Passes one shared image back and forth between two child gangster objects. Each side in turn is
 * made active (collider, reachable marks and danger on) for Cooldown seconds, then switched off
 * while the image flies along a parabola to the other side. Start caches both children and the
 * world positions of their main_image children before lifeCycle begins. Every wait checks
 * isFinish, so the exchange stops once the two getVMarkerState values sum above zero.
 */
using game;
using UnityEngine;
using System.Collections;

public class DoubleGangster : MonoBehaviour {
    public float Cooldown;
    public float speed;
    public AudioClip FlySound;

    /// <summary>
    /// World positions captured once in Start, so later moves of the children do not change the
    /// flight targets.
    /// </summary>
    private Vector3 firstPosition;
    private Vector3 secondPosition;
    private CUniversalObject firstObj;
    private CUniversalObject secondObj;
    private Transform mainImage;

    void Start() {
        firstObj = transform.Find("gangsterFirst").GetComponent<CUniversalObject>();
        secondObj = transform.Find("gangsterSecond").GetComponent<CUniversalObject>();
        firstPosition = firstObj.transform.Find("main_image").position;
        secondPosition = secondObj.transform.Find("main_image").position;
        mainImage = transform.Find("main_image");
        StartCoroutine(lifeCycle());
    }

    IEnumerator lifeCycle() {
        for (;;) {
            // Yielding the nested coroutine runs one whole half (wait plus flight) before the next
            // starts.
            yield return halfLive(firstObj, secondPosition);
            if(isFinish())yield break;
            yield return halfLive(secondObj, firstPosition);
            if(isFinish())yield break;
        }
    }

    IEnumerator halfLive(CUniversalObject curentObj, Vector3 nextPosition) {
        if(isFinish())
            yield break;
        setObjActiv(curentObj, true);
        float curentTimer = Cooldown;
        // Counts down in 0.1 second steps so isFinish is polled during the wait, e.g. Cooldown 1
        // gives about ten waits; values that are not multiples of 0.1 round up to the next step.
        while (curentTimer > 0) {
            yield return new WaitForSeconds(0.1f);
            curentTimer -= 0.1f;
            // Ending here returns before deactivation, so the current side stays active.
            if (isFinish()) yield break;
        }
        setObjActiv(curentObj, false);
        curentObj.StartSound(FlySound);
        // Mirrors the image to face its flight: Mathf.Sign gives -1 when the target lies to the
        // left and 1 otherwise, including equal x.
        mainImage.localScale = new Vector3(Mathf.Sign(nextPosition.x - mainImage.position.x), 1, 1);
        yield return MoveCurves.Parabola(mainImage, nextPosition, speed, true);
    }

    void setObjActiv(CUniversalObject curentObj, bool isActiv) {
        curentObj.GetComponent<Collider2D>().enabled = isActiv;
        Transform mark = curentObj.transform.Find("reachable_mark");
        // The first two children of reachable_mark are switched together with the collider.
        mark.GetChild(0).GetComponent<SpriteRenderer>().enabled = isActiv;
        mark.GetChild(1).GetComponent<SpriteRenderer>().enabled = isActiv;
        curentObj.setCurentDanger(isActiv);
    }

    bool isFinish() {
        return (firstObj.getVMarkerState() + secondObj.getVMarkerState()) > 0;
    }
}

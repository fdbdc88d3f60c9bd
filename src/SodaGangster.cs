/*
 * Repeatedly waits out a cooldown, then plays fly-up and fire animations and throws the
 * target_image of a random Targets entry at stage 2 onto it. That entry then advances a stage.
 * lifeCycle drives the loop and checks isFinish between waits; once this object's
 * getVMarkerState() is above 0, isFinish fires the Reset trigger and the loop ends.
 */
using game;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SodaGangster : MonoBehaviour
{
    public List<CUniversalObject> Targets;
    public float Cooldown = 20f;
    public float speed;
    public AudioClip FireSound;

    public static readonly int trigerFlyUp = Animator.StringToHash("FlyUp");
    public static readonly int trigerFire = Animator.StringToHash("Fire");
    public static readonly int trigerReset = Animator.StringToHash("Reset");

    private float repeatTime = 0.5f;

    private CUniversalObject self;
    private Animator animator;
    private Vector3 imgStartPosition;


    void Start()
    {
        self = GetComponent<CUniversalObject>();
        animator = GetComponentInChildren<Animator>();
        StartCoroutine(lifeCycle());

        imgStartPosition = transform.Find("StartPosition").position;
    }

    IEnumerator lifeCycle()
    {
        while (true)
        {
            // The cooldown runs in 0.5 s waits until it reaches 0 or below. Cooldown 20 takes 40
            // waits; Cooldown 1.2 goes 0.7, 0.2, -0.3 and so waits 1.5 s.
            float waiteTime = Cooldown;
            while (waiteTime > 0)
            {
                yield return new WaitForSeconds(repeatTime);
                waiteTime -= repeatTime;

                if (isFinish())
                    yield break;
            }
            
            if (isFinish())
                yield break;

            animator.SetTrigger(trigerFlyUp);
            yield return new WaitForSeconds(2f);

            if (isFinish())
                yield break;

            var target = getTarget();
            // With no target at stage 2, it keeps polling every 0.5 s.
            while (target == null)
            {
                yield return new WaitForSeconds(repeatTime);

                if (isFinish())
                    yield break;

                target = getTarget();
            }

            animator.SetTrigger(trigerFire);
            CSoundManager.StartSound(self, GetComponent<AudioSource>(), FireSound, 0);
            yield return new WaitForSeconds(1f);
            // The flight runs as its own coroutine, so the next cooldown starts while the image is
            // still flying.
            StartCoroutine(imgFly(target));
        }
    }

    IEnumerator imgFly(CUniversalObject target)
    {
        var targetImage = target.transform.Find("target_image");
        targetImage.GetComponent<SpriteRenderer>().enabled = true;

        Vector3 endPosition = targetImage.position;
        targetImage.position = imgStartPosition;

        yield return MoveCurves.Parabola(targetImage, endPosition, speed, true);

        target.GoToNextStage();

        // Another object sharing the target's placePos has its worker target removed when its
        // marker state is above 0.
        CUniversalObject hidenObj = CLevelController.Instance.objects_list.Find((CUniversalObject o) => target != o && target.placePos == o.placePos);

        if (hidenObj != null && hidenObj.getVMarkerState() > 0)
            CUnitController.Instance.removeWorkerTarget(hidenObj, false);
    }

    private CUniversalObject getTarget()
    {
        List<CUniversalObject> readyTargets = new List<CUniversalObject>();

        foreach (var target in Targets)
            if (target.config.current_stage == 2)
                readyTargets.Add(target);

        if (readyTargets.Count <= 0)
            return null;

        // The integer Random.Range excludes its upper bound, so any ready target can be picked.
        return readyTargets[Random.Range(0, readyTargets.Count)];
    }


    private bool isFinish()
    {
        var finished = self.getVMarkerState() > 0;

        if (finished)
            animator.SetTrigger(trigerReset);

        return finished;
    }
}

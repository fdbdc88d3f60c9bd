/*
 * Produces a resource over time into a small stock that belongs to a parent building. Start
 * registers bubble-info callbacks on its own CUniversalObject and on the parent, corrects mirrored
 * text and "zzz" marker scales, then calls ResouceTaken so it begins empty and hidden.
 * UpgradeAndStart raises the amount added per cycle and launches the generation coroutine once.
 * Each cycle waits GenerateTime, adds to the stock up to its cap, shows and animates the pickup,
 * and writes the amount on offer into the current stage's income. ResouceTaken removes a batch and
 * hides the pickup when nothing is left.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using game;
using Object = UnityEngine.Object;

public class BuildingResource : MonoBehaviour
{
    [SerializeField]
    private float GenerateTime = 1;
    [SerializeField]
    private int UpgradeCount = 1;
    [SerializeField]
    Sprite Resource;

    float curentTime = 0;
    int curentResCount = 0;
    /// <summary>
    /// Stock cap. Reaching it shows the zzz marker, and full cycles add nothing until some stock is
    /// taken.
    /// </summary>
    int maxResourceCount = 10;
    /// <summary>
    /// Each ResouceTaken call removes at most this many. The income written during generation never
    /// offers more than this.
    /// </summary>
    int maxTakenResource = 5;
    /// <summary>
    /// Amount added per cycle. It stays 0 until UpgradeAndStart, and each call raises it by
    /// UpgradeCount.
    /// </summary>
    int GenerateResorceCount = 0;

    CUniversalObject self;
    bool isLifeCicleStart = false;
    Text resCount;
    GameObject zzz;
    // Use this for initialization
    void Start()
    {
        self = gameObject.GetComponent<CUniversalObject>();
        self.OnBubbleInfoApdate.AddListener(AddSelfBubbleInfo);


        var parentBulding = transform.parent.GetComponent<CUniversalObject>();
        parentBulding.OnBubbleInfoApdate.AddListener(AddBuildingBubbleInfo);

        resCount = GetComponentInChildren<Text>();
        // A negative world x scale means the object is mirrored. Subtracting twice the parent's
        // local x negates that x (1 becomes -1), so the number reads the right way round.
        if (resCount.transform.lossyScale.x < 0)
        {
            resCount.transform.parent.localScale -= new Vector3(resCount.transform.parent.localScale.x * 2, 0);
        }
        // With a count of 0 this clears the text, sets the income to 0, and disables the collider,
        // the sprite and any particles before generation starts.
        ResouceTaken();

        var zzzTranform = transform.parent.Find("zzz");
        if (zzzTranform)
        {
            zzz = zzzTranform.gameObject;
            if (zzzTranform.lossyScale.x < 0)
            {
                zzzTranform.localScale = new Vector3(-zzz.transform.localScale.x, zzz.transform.localScale.y, zzz.transform.localScale.z);
            }
        }
    }

    public void UpgradeAndStart()
    {
        GenerateResorceCount += UpgradeCount;
        // The flag stops later calls from starting a second loop; those calls only raise the
        // per-cycle amount.
        if (!isLifeCicleStart)
            StartCoroutine(lifeCicle());
    }
    #region Universal Activator AddBubbleInfo

    void AddBuildingBubbleInfo(BubbleInfo bubbleInfo)
    {
        bubbleInfo.buildingIncom = Resource;
        bubbleInfo.nowCount = GenerateResorceCount;
        bubbleInfo.afterCount = GenerateResorceCount + UpgradeCount;
        // The load callback is supplied only once the generation loop is running.
        if (isLifeCicleStart)
            bubbleInfo.getLoad = getLoad;
    }

    void AddSelfBubbleInfo(BubbleInfo bubbleInfo)
    {
        bubbleInfo.incomRes = new ResourceList();
        bubbleInfo.incomRes.AddResource(Resource, curentResCount);
    }

    #endregion

    IEnumerator lifeCicle()
    {
        isLifeCicleStart = true;
        while (true)
        {
            curentTime = 0;
            // Time is added after each frame's yield, so a cycle ends on the first frame at or
            // past GenerateTime.
            while (curentTime < GenerateTime)
            {
                yield return null;
                curentTime += Time.deltaTime;
            }

            // A full stock skips the cycle, and the timer simply restarts.
            if (curentResCount != maxResourceCount)
            {
                curentResCount += GenerateResorceCount;
                // Example: 8 in stock plus 3 per cycle gives 11, which is clamped to 10, and the
                // zzz marker appears.
                if (curentResCount >= maxResourceCount)
                {
                    zzzSetActiv(true);
                    curentResCount = maxResourceCount;
                }
                enableSelf(true);
                // The income offers at most maxTakenResource: with 10 in stock, 5 is offered.
                self.config.getCurrentStage().Incom.Resources[Resource] = Math.Min(curentResCount, maxTakenResource);
                resCount.text = curentResCount.ToString();


                // A count of exactly 1 makes the pickup image fly out from the building; any other
                // count only pulses the number.
                if (curentResCount == 1)
                {
                    StartCoroutine(AnimateFirstRes(self.GetComponentInChildren<HitImage>().GetComponent<SpriteRenderer>().transform));
                }
                else
                {
                    StartCoroutine(AnimateAddRes(resCount.transform));
                }
            }



        }

    }
    void zzzSetActiv(bool isActiv)
    {
        if (zzz) zzz.SetActive(isActiv);
    }
    public void ChangeGenerateTime(float delta)
    {
        // Elapsed time is rescaled so the fraction of the cycle already done stays the same.
        // Example: 0.5 s into a 1 s cycle becomes 1 s of a 2 s cycle when delta is 1.
        curentTime *= (GenerateTime + delta) / GenerateTime;
        GenerateTime += delta;
    }

    public void ResouceTaken()
    {
        zzzSetActiv(false);
        // Removes up to 5 and floors at 0: 7 becomes 2 and 3 becomes 0. The full remainder is
        // written as income here, not capped.
        curentResCount -= maxTakenResource;
        if (curentResCount < 0) curentResCount = 0;
        self.config.getCurrentStage().Incom.Resources[Resource] = curentResCount;
        resCount.text = (curentResCount > 0) ? curentResCount.ToString() : string.Empty;
        if (curentResCount == 0)
        {
            enableSelf(false);
        }
    }

    IEnumerator AnimateAddRes(Transform text)
    {
        // As time runs from 0.2 through 0 to -0.2, the scale rises from 1 to 1.2 and back, making
        // a 0.4 s pulse.
        float half1 = 0.2f;
        float time = half1;
        while (time > -half1)
        {
            float k;
            k = 1 + half1 - Mathf.Abs(time);
            text.localScale = Vector3.one * k;
            yield return null;
            time -= Time.deltaTime;
        }
    }
    IEnumerator AnimateFirstRes(Transform image)
    {
        // The image jumps to the parent building's position, then follows a parabola to this
        // object.
        image.transform.position = transform.parent.position;
        yield return MoveCurves.Parabola(image, transform.position, 2, false);
    }


    /// <summary>
    /// Clicking, the pickup sprite and any particle system are switched together, so an empty stock
    /// is neither shown nor clickable.
    /// </summary>
    void enableSelf(bool isEnable)
    {
        self.GetComponent<Collider2D>().enabled = isEnable;
        self.GetComponentInChildren<HitImage>().GetComponent<SpriteRenderer>().enabled = isEnable;
        var partic = self.GetComponentInChildren<ParticleSystem>();
        if (partic)
        {
            if (isEnable)
                partic.Play();
            else
                partic.Stop();
        }
    }

    float getLoad()
    {

        // Fraction of the current cycle elapsed, for example 0.25 at 0.5 s into a 2 s cycle.
        return curentTime / GenerateTime;
    }

}

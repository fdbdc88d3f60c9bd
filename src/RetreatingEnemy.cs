/*
 * Moves this object along a chain of waypoints, one per configured stage, stepping forward when a
 * fight starts and back again after a countdown. Start resolves the Graf points to their nearest
 * waypoints and subscribes onStartFight to every stage's StartInteraction. Each fight stops any
 * running countdown and plays the attack, then teleportWithStep hides the renderers, moves one
 * waypoint, and shows them again. Except at the first waypoint, step starts a countdown that sends
 * the object back one waypoint.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using game;

public class RetreatingEnemy : MonoBehaviour
{
    protected static int trigerStop = Animator.StringToHash("Stop");
    protected static int trigerGo = Animator.StringToHash("Move");
    protected static int trigerFight = Animator.StringToHash("Attack");
    protected static int trigerStopFight = Animator.StringToHash("LosingFight");
    protected static int trigerTeleport = Animator.StringToHash("Teleport");

    [SerializeField]
    private ParticleSystem particlePrefab;

    [SerializeField]
    private float returnTime = 40f;

    private UnityEngine.UI.Image timebar;

    private CUniversalObject self;

    private Transform image;

    private Quaternion startImageRotation;
    private Quaternion downImageRotation;

    protected Animator   StateMashine;
    private GameObject   teleportFx;

    private List<Point> roadPoints = new List<Point>();
    private List<ParticleSystem> roadParticles = new List<ParticleSystem>();

    private List<Renderer> renderers = new List<Renderer>();

    private int curentIndex;

    void Start()
    {
        self = GetComponent<CUniversalObject>();

        Graf graf = GetComponent<Graf>();

        var stageCount = self.config.arr_stage.Length;

        foreach(var stage in self.config.arr_stage)
        {
            stage.interaction.StartInteraction.AddListener(onStartFight);
            stage.interaction.EndInteraction.AddListener(onEndFight);
        }

        // With more stages than graph points, the last stage is copied into the last reachable
        // slot and the count is capped. Example: 5 stages and 3 points give arr_stage[2] =
        // arr_stage[4] and 3 road points.
        if (stageCount > graf.points.Count)
        {
            self.config.arr_stage[graf.points.Count - 1] = self.config.arr_stage[stageCount-1];
            stageCount = graf.points.Count;
        }
        
        for (int i = 0; i < stageCount; i++)
        {
            // The Graf point is local to the graf, so it is converted to world space before the
            // nearest waypoint is looked up.
            roadPoints.Add(CWaypoins.Instance.getNearPoint(graf.transform.TransformPoint(graf.points[i])));

            if (particlePrefab != null)
                roadParticles.Add(Instantiate(particlePrefab, roadPoints[i].position, particlePrefab.transform.rotation, transform.parent));
        }
        
        teleportFx = transform.Find("teleportFx").gameObject;
        teleportFx.SetActive(false);

        timebar = transform.Find("timebar").Find("time").GetComponent<UnityEngine.UI.Image>();
        timebar.transform.parent.gameObject.SetActive(false);

        image = transform.Find("main_image");
        startImageRotation = image.rotation;
        // The down-facing rotation depends on the sign of the image's horizontal scale, so a
        // mirrored image gets the mirrored rotation.
        downImageRotation = startImageRotation * CommonIncludes.DirectionByVector2(new Vector3(-1 * image.localScale.x, -1));

        StateMashine = image.GetComponent<Animator>();
        renderers.AddRange(image.GetComponentsInChildren<Renderer>());
        
        image.rotation = downImageRotation;

        setRoadParticle(0);
    }

    void onStartFight(float time)
    {
        // Cancels a running countdown, or its return teleport, so the object does not step back
        // during the fight.
        StopAllCoroutines();
        timebar.transform.parent.gameObject.SetActive(false);

        StateMashine.SetTrigger(trigerFight);

        if(self.getFirstWorker() != null)
            rotationTo((self.getFirstWorker() as CWorker).transform.position);

        // The teleport begins half a second before the fight time runs out: time 3 waits 2.5 s,
        // and any time up to 0.5 teleports at once.
        StartCoroutine(teleportWithStep(1, time - 0.5f));
    }

    void onEndFight()
    {

    }

    IEnumerator teleportWithStep(int direction, float delay = 0)
    {
        if (delay > 0)
            yield return new WaitForSeconds(delay);

        StateMashine.SetTrigger(trigerTeleport);
        
        teleportFx.SetActive(false);
        teleportFx.SetActive(true);
        
        yield return new WaitForSeconds(0.25f);
        foreach (var r in renderers)
        {
            r.enabled = false;
        }
        yield return new WaitForSeconds(0.25f);

        // Past the last waypoint the coroutine ends here, so the renderers stay disabled.
        if (!step(direction))
            yield break;

        yield return new WaitForSeconds(0.25f);
        foreach (var r in renderers)
        {
            r.enabled = true;
        }
    }

    private bool step(int direction)
    {
        // curentIndex is incremented even when step then returns false.
        curentIndex += direction;
        if (curentIndex >= roadPoints.Count)
            return false;

        // current_stage is one-based: waypoint 0 is stage 1.
        self.config.current_stage = curentIndex + 1;

        setNewPosition(curentIndex);

        // No countdown at waypoint 0, so stepping back there ends the cycle.
        if (curentIndex > 0)
            StartCoroutine(countdown());

        return true;
    }

    IEnumerator countdown()
    {
        timebar.transform.parent.gameObject.SetActive(true);

        for(float timer = 0; timer < returnTime; )
        {
            timebar.fillAmount = (timer / returnTime);

            yield return null;
            // The countdown only advances while getVMarkerState() is 0 or below, so the time bar
            // holds still otherwise.
            if (self.getVMarkerState() <= 0)
                timer += Time.deltaTime;
        }

        timebar.transform.parent.gameObject.SetActive(false);
        // Stepping back can land above index 0, where step starts a fresh countdown.
        yield return teleportWithStep(-1);
    }

    private void setNewPosition(int index)
    {
        var newPos = roadPoints[index].position;

        self.placePos.RemoveObject(self);
        self.placePos = roadPoints[index];
        self.placePos.AddObject(self);

        // Depth is derived from height, so objects lower on screen get a smaller z.
        newPos.z = newPos.y * People.Angle;
        transform.position = newPos;
        image.rotation = downImageRotation;

        setRoadParticle(index);
    }

    void setRoadParticle(int index)
    {
        foreach (var rp in roadParticles)
            rp.Stop();

        // Stops every marker, then colours the previous waypoint red and the next green. At index
        // 2, marker 1 turns red and marker 3 green; at index 0, only marker 1 lights.
        setParticleColor(index - 1, Color.red);
        setParticleColor(index + 1, Color.green);
    }

    private void setParticleColor(int index, Color color)
    {
        if (index < 0 || index >= roadParticles.Count)
            return;

        roadParticles[index].Play();
        var main = roadParticles[index].main;
        main.startColor = color;
    }

    private void rotationTo(Vector3 to)
    {
        Vector2 dir = to - transform.position;
        // A zero-length direction is skipped, and the z difference is dropped by the Vector2
        // conversion.
        if (dir.sqrMagnitude <= float.Epsilon)
            return;

        image.rotation = startImageRotation * CommonIncludes.DirectionByVector2(dir);
    }
}

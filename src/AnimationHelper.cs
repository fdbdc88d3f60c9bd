/*
 * Handles animation events raised by an Animator on this object. When an animation ends, it sends
 * the parent People home, readies the ToolsActivator and fires the "FinishAnimation" trigger.
 * Other events turn the character toward an angle, play a clip by index or fire a named trigger.
 * Awake adds an AudioSource when clips are assigned, so StartSound has one to play through.
 */
using UnityEngine;
using game;

public class AnimationHelper : MonoBehaviour {

    public AudioClip[] AudioClips;

    void Awake()
    {
        if (AudioClips.Length > 0 && GetComponent<AudioSource>() == null)
        {
            gameObject.AddComponent<AudioSource>();
        }
    }

    void AnimationEnd()
    {
        GetComponentInParent<People>().goHome();
        GetComponent<ToolsActivator>().SetReady();
        GetComponent<Animator>().SetTrigger("FinishAnimation");
    }

    void RotationTo(float angle)
    {
        float rad_angle = angle * Mathf.Deg2Rad;
        // The angle in degrees becomes a unit vector, and the target is the parent position minus
        // it: 0 degrees gives (1,0,0), so the point lies one unit to the parent's left.
        Vector3 new_direction = new Vector3(Mathf.Cos(rad_angle), Mathf.Sin(rad_angle), 0);   
         
        GetComponentInParent<People>().nextDirection(transform.parent.position - new_direction, false);
    }

    public void StartSound(int index)
    {
        CSoundManager.StartSound(this, GetComponent<AudioSource>(), AudioClips[index]);
    }

    public void ActivateTrigger(string trigger)
    {
        GetComponent<Animator>().SetTrigger(trigger);
    }
     
}

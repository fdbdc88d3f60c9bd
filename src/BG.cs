/*
 * On start, activates the child object named "bg_3d".
 */
using UnityEngine;


public class BG : MonoBehaviour
{
    void Start()
    {
        transform.Find("bg_3d").gameObject.SetActive(true);
    }
}

/*
 * Hides the heroes of every listed type, either until something shows them again after an optional
 * delay (teleportAway) or for 3.5 seconds (teleportInGame). Each call runs a coroutine on this
 * component.
 */
using game;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TeleportFeatures : MonoBehaviour
{
    public List<E_PEOPLE_TYPE> PeoplesType = new List<E_PEOPLE_TYPE>();

    public void teleportAway(float delay)
    {
        StartCoroutine(Away(delay));
    }

    IEnumerator Away(float delay)
    {
        if (delay > 0)
            yield return new WaitForSeconds(delay);

        foreach(var pType in PeoplesType)
        {
            var hero = CUnitController.Instance.GetHero(pType);

            hero.setVisible(false);
            hero.transform.Find("image").gameObject.SetActive(false);
        }
    }

    public void teleportInGame()
    {
        StartCoroutine(In());
    }

    IEnumerator In()
    {
        foreach (var pType in PeoplesType)
        {
            var hero = CUnitController.Instance.GetHero(pType);

            hero.setVisible(false);
            hero.transform.Find("image").gameObject.SetActive(false);
        }

        // WaitForSeconds uses scaled time, so a zero timeScale holds the heroes hidden.
        yield return new WaitForSeconds(3.5f);

        foreach (var pType in PeoplesType)
        {
            var hero = CUnitController.Instance.GetHero(pType);

            // Showing reverses the hiding order: the image first, then setVisible.
            hero.transform.Find("image").gameObject.SetActive(true);
            hero.setVisible(true);
        }
    }
}

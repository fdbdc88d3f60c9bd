/*
 * Death sequence: swaps the live image for image_death and shows the body fully opaque for one
 * second. It then starts a fade of the body's alpha from 1 to 0 and waits three more seconds.
 * Finally it restores the live image, hides the enemy and returns it to its camp's pool through
 * EnemyBase.DestroyEnemy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    public class EnemySkeleton : CEnemy
    {
        protected override IEnumerator destroyEnemy()
        {
            GameObject image = transform.Find("image").gameObject;
            GameObject image_death = transform.Find("image_death").gameObject;
            image.SetActive(false);
            image_death.SetActive(true);
            SkinnedMeshRenderer death_body = transform.Find("image_death").Find("body").GetComponent<SkinnedMeshRenderer>();
            death_body.material.color = new Color(1f, 1f, 1f, 1f);
            yield return new WaitForSeconds(1f);
            StartCoroutine(CommonIncludes.universalTimeLerp(1, 0, 2, delegate (float v) { death_body.material.color = new Color(1f, 1f, 1f, v); }));
            yield return new WaitForSeconds(3f);
            StateMashine.SetTrigger(trigerStop);
            image.SetActive(true);
            image_death.SetActive(false);
            setVisible(false);
            EnemyBase.DestroyEnemy(this);
        }
    }
}

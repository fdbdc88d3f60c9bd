/*
 * Drives one collectible shard for ShardGameController. Left alone, the shard grows in, stays,
 * shrinks out and frees its spawn position. A tap stops that cycle and applies an effect chosen by
 * Type. Score and time effects fly the shard along a parabola to a target before the change is
 * applied. The collect-all shard taps every other shard except the penalty ones.
 */
using System.Collections;
using UnityEngine;
using game;

namespace ShardGame{
    public class Shard : MonoBehaviour {
        public E_SHARD_TYPE Type;
        public Vector2 EndPosition;
        public float liveTime = 4f;
        ShardGameController controller;
        int PlaceIndex;
        Vector3 startPosition;
        Coroutine live;

        public void ControllerStart(ShardGameController _controller, int _placeIndex, float startPause = 0) {
            startPosition = transform.position;
            controller = _controller;
            PlaceIndex = _placeIndex;
            // The handle is kept so a tap can stop the cycle. A null handle marks a shard that has
            // already been tapped.
            live = StartCoroutine(Life(startPause));
        }

        IEnumerator Life(float startPause) {
            transform.localScale = Vector3.zero;
            float animTime = 0.5f;
            {
                var collider = GetComponent<Collider2D>();
                collider.enabled = false;
                yield return new WaitForSeconds(startPause);
                collider.enabled = true;
            }
            yield return scaleTo(1, animTime);
            // Growing and shrinking take 0.5 s each, so with liveTime 4 the shard stays at full
            // size for 3 s and its whole visible life equals liveTime.
            yield return new WaitForSeconds(liveTime - 2 * animTime);
            yield return scaleTo(0, animTime);
            controller.FreePlace(PlaceIndex);
            Destroy(gameObject);
        }

        void Update() {
            // The spin angle scales with Time.timeScale. At timeScale 0 the rotation is the
            // identity, so the child stops spinning while the game is paused.
            transform.GetChild(0).localRotation *= Quaternion.FromToRotation(Vector3.up, new Vector3(0.04f * Time.timeScale, 1));
        }

        IEnumerator scaleTo(float scale, float time) {
            float startScale = transform.localScale.x;
            float startTime = time;
            while(time > 0) {
                // time counts down, so the factor runs from 1 to 0 and the scale moves from its
                // start value to the target. The line after the loop sets the exact target.
                transform.localScale = Vector3.one * Mathf.Lerp(scale, startScale, time / startTime);
                time -= Time.deltaTime;
                yield return null;
            }
            transform.localScale = Vector3.one * scale;
        }

        void OnMouseUp() {
            if(live == null)
                return;
            StopCoroutine(live);
            live = null;
            controller.ClickSound();
            controller.FreePlace(PlaceIndex);
            GetComponent<Collider2D>().enabled = false;
            switch(Type) {
                case E_SHARD_TYPE.S_PLUS_ONE:
                    StartCoroutine(changeScore(1));
                    break;
                case E_SHARD_TYPE.S_MINUS_ONE:
                    // A penalty shard costs three points.
                    StartCoroutine(changeScore(-3));
                    break;
                case E_SHARD_TYPE.S_PLUS_TIME:
                    StartCoroutine(changeTime(4));
                    break;
                case E_SHARD_TYPE.S_COLLECT_ALL:
                    StartCoroutine(collsectAll());
                    break;
            }
        }

        IEnumerator changeScore(int delta) {
            yield return MoveCurves.Parabola(transform, EndPosition, 10f, true);
            Destroy(gameObject);
            controller.ChangeScore(delta);
        }

        IEnumerator changeTime(int delta) {
            EndPosition = GameObject.Find("Panel").transform.position;
            yield return MoveCurves.Parabola(transform, EndPosition, 10f, true);
            Destroy(gameObject);
            controller.ChangeTime(delta);
        }

        IEnumerator collsectAll() {
            yield return scaleTo(5, 0.3f);
            // This shard's own handle is already null, so the call on itself returns at once.
            // Shards that were already tapped are skipped the same way.
            foreach(var shard in FindObjectsOfType<Shard>()) {
                if(shard.Type == E_SHARD_TYPE.S_MINUS_ONE)
                    continue;
                shard.OnMouseUp();
            }
            Destroy(gameObject);
        }
    }
}

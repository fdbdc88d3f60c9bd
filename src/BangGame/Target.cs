/*
 * Runs one pop-up target's life for BangGameController. It rises by Delta from its spawn point,
 * stays, sinks back, returns its position through FreePlace and destroys itself. A tap runs
 * Effect, frees the position at once and removes the target two seconds later. AddScore and
 * SubScore forward plus or minus one to the controller.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;

namespace BangGame{
    public class Target : MonoBehaviour {
        public Vector3 Delta = new Vector3(0, 1.0f);
        public float Speed = 1.0f;
        public UnityEvent Effect;
        BangGameController controller;
        int PlaceIndex;

        protected Vector3 startPosition;

        /// <summary>
        /// Must be called right after spawning. The current position becomes the rest point that
        /// the target rises from and returns to.
        /// </summary>
        public void ControllerStart(BangGameController _controller, int _placeIndex, float startPause = 0) {
            startPosition = transform.position;
            controller = _controller;
            PlaceIndex = _placeIndex;
            StartCoroutine(Life(startPause));
        }

        IEnumerator Life(float startPause) {
            {
                var collider = GetComponent<Collider2D>();
                // Kept off during the stagger delay so the target can't be tapped before it starts
                // moving.
                collider.enabled = false;
                yield return new WaitForSeconds(startPause);
                collider.enabled = true;
            }
            yield return Move(startPosition + Delta, Speed);
            transform.position = startPosition + Delta;
            // The stay time shrinks as Speed grows; with Speed 2 the target waits one second.
            yield return new WaitForSeconds(2 / Speed);
            yield return Move(startPosition, Speed);
            // A tapped target (its collider off) has freed its place already.
            if(GetComponent<Collider2D>().enabled)
                controller.FreePlace(PlaceIndex);
            Destroy(gameObject);
        }

        private void OnMouseUp() {
            Effect.Invoke();
            controller.FreePlace(PlaceIndex);
            GetComponent<Collider2D>().enabled = false;
            Destroy(gameObject, 2);
        }
        public void AddScore() {
            Debug.Log("AddScore");
            controller.ChangeScore(1);
        }

        public void SubScore() {
            Debug.Log("SubScore");
            controller.ChangeScore(-1);
        }

        protected virtual IEnumerator Move(Vector3 to, float speed) {
            var start = transform.position;
            // The speed is divided by the travel distance, so it is in units per second.
            speed /= (start - to).magnitude;
            for(float t = 0; t < 1;) {
                transform.position = Vector3.Lerp(start, to, t);
                yield return null;
                // The loop stops once t reaches 1 without setting the end point, so callers snap
                // to it, as Life does after the rise.
                t += Time.deltaTime * speed;
            }
        }
    }
}

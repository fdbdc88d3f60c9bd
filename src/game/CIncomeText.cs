using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace game
{
    public class CIncomeText : MonoBehaviour
    {
        /// <summary>
        /// Static, so every popup shares one queue clock.
        /// </summary>
        static float LastTime = 0;
        public IEnumerator show(int count, Sprite resSprite, Vector2 pos, bool isQueue)
        {
            // Ожидание между выводом сообщений
            if (isQueue)
            {
                // A queued popup waits until LastTime, so starts are spaced at least 0.5 seconds
                // apart. A waiting one has already reserved the slot after its own.
                float waitTime = LastTime - Time.time;
                if (waitTime > 0)
                {
                    LastTime += 0.5f;
                    yield return new WaitForSeconds(waitTime);
                }
                else
                    LastTime = Time.time + 0.5f;
            }

            // сохраняем тразформ
            Transform gm_trans = this.gameObject.transform;

            this.gameObject.SetActive(true);
            this.gameObject.GetComponent<Text>().text = "+" + count;
            gm_trans.Find("icon").GetComponent<Image>().sprite = resSprite;
            Vector3 _startPos = pos;
            // Resets the local position, then moves to pos while keeping the object's own z.
            gm_trans.localPosition = Vector3.zero;
            _startPos.z = gm_trans.position.z;
            gm_trans.position = _startPos;

            // появление
            for (float _scale = 0; _scale <= 1.0f; _scale += 3 * Time.deltaTime)
            {
                gm_trans.localScale = new Vector3(_scale, _scale, 1);
                yield return null;
            }

            // собираем конечную точку
            Vector3 endPosition = _startPos + new Vector3(0, 1);
            float t = 0;
            while (t <= 1)
            {
                gm_trans.position = Vector3.Lerp(_startPos, endPosition, t);
                yield return null;
                t += Time.deltaTime;
            }

            // уничтожаем
            Destroy(this.gameObject);

            yield break;
        }
    }
}

/*
 * Switches the sprite shown by this object's SpriteRenderer, or by its Image when there is no
 * renderer, among the Sprites list and tracks which index is shown. Each enable re-reads both
 * components and finds the shown sprite in the list; the component removes itself if neither
 * exists. Switching goes through SetSpriteByIndex, which changes nothing for an out-of-range or
 * already shown index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

namespace game
{
    public class CImageHolder : MonoBehaviour
    {
        private SpriteRenderer spriteRenderer;
        private Image image;
        private int curentIndex;

        public List<Sprite> Sprites = new List<Sprite>();

        void OnEnable()
        {
            spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
            image = gameObject.GetComponent<Image>();

            if (!spriteRenderer && !image)
                Destroy(this);
            else
                SetIndex();
        }

        void SetIndex()
        {
            curentIndex = -1;

            Sprite shownSprite = (spriteRenderer) ? spriteRenderer.sprite : image.sprite;

            for (int i = 0; i < Sprites.Count; i++)
            {
                if (Sprites[i] != shownSprite) continue;
                curentIndex = i;
                break;
            }

            // A sprite not found in the list is replaced by the first one, if the list has any.
            if (curentIndex < 0)
                SetSpriteByIndex(0);
        }

        /// <summary>
        /// Same as SetSpriteByIndex, but without the result.
        /// </summary>
        public void SetSpriteBy(int index)
        {
            SetSpriteByIndex(index);
        }

        public bool SetSpriteByIndex(int index)
        {
            if (index < 0 || index >= Sprites.Count)
                return false;

            // Returning false for the current index also means RandomSprite can draw the shown
            // sprite and leave it unchanged.
            if (index == curentIndex)
                return false;

            if (spriteRenderer)
                spriteRenderer.sprite = Sprites[index];
            else
                image.sprite = Sprites[index];

            curentIndex = index;

            return true;
        }

        /// <summary>
        /// Stops at the last sprite without wrapping; NextSpriteC wraps to index 0 instead.
        /// </summary>
        public bool NextSprite()
        {
            return SetSpriteByIndex(curentIndex + 1);
        }

        public bool PrivSprite()
        {
            return SetSpriteByIndex(curentIndex - 1);
        }

        public void NextSpriteV()
        {
            SetSpriteByIndex(curentIndex + 1);
        }

        public void NextSpriteC()
        {
            SetSpriteByIndex((curentIndex + 1) % Sprites.Count);
        }

        public int getCount()
        {
            return Sprites.Count;
        }

        public void RandomSprite()
        {
            SetSpriteByIndex(Random.Range(0, Sprites.Count));
        }

        public void autoUpdate(float time)
        {
            // Sets the index without changing the picture, so the first step shows Sprites[1]
            // whatever was shown before.
            curentIndex = 0;
            StartCoroutine(switchImageByTimer(time));
        }

        IEnumerator switchImageByTimer(float time)
        {
            if (Sprites.Count <= 1 || curentIndex >= Sprites.Count)
                yield break;

            int count = Sprites.Count - curentIndex - 1;
            // The remaining sprites are spread evenly over time: with 5 sprites and time 2, four
            // steps come every 0.5 seconds.
            float wait_timer = time / count;

            for (int i = 0; i < count; i++)
            {
                yield return new WaitForSeconds(wait_timer);
                NextSprite();
            }
        }
    }
}

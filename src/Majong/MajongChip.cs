/*
 * Tracks which neighbours block one mahjong tile and animates the tile's selection, removal and
 * sprite changes. In Start every overlapping tile on a higher layer is registered as blocking from
 * above. AddNearChip records side or above neighbours and subscribes this tile to each neighbour's
 * completion. When a neighbour completes, this tile drops it from its lists, so IsActive becomes
 * true once nothing is above and at most one neighbour remains per axis. Clicks on free tiles go
 * to the controller's ClickOnChip.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using System;
using game;
using Majong;

namespace Majong{
    public class MajongChip : MonoBehaviour {
        public SpriteRenderer ChipImage;
        public SpriteRenderer SelectionImage;
        private Vector3 defaultScale;
        private static Color enableColor = CommonIncludes.ConvertColor(255, 255, 255, 255);
        private static Color disableColor = CommonIncludes.ConvertColor(255, 255, 255, 0);
        private static Color dangerColor = CommonIncludes.ConvertColor(255, 75, 75, 255);
        private static Color darkColor = CommonIncludes.ConvertColor(50, 50, 30, 255);

        /// <summary>
        /// Multicast delegate filled through the Notification setter. Every tile that registered
        /// this one as a neighbour has a handler here.
        /// </summary>
        private Action<MajongChip> notifications;
        private Collider2D Collider;
        private Coroutine selectedCoroutine;
        private bool isCompleted = false;
        private Sprite curentSprite;
        private List<MajongChip> horizontalNear = new List<MajongChip>();
        private List<MajongChip> verticalNear = new List<MajongChip>();
        private List<MajongChip> aboveNear = new List<MajongChip>();
        public bool IsActive {
            // A tile with both a left and a right neighbour is blocked. One left neighbour and one
            // top neighbour still leave it free, as long as no tile is on top.
            get { return aboveNear.Count == 0 && horizontalNear.Count <= 1 && verticalNear.Count <= 1; }
        }
        public bool IsCompleted {
            get { return isCompleted; }

        }
        public MajongController Controller { get; set; }
        public int Layer { get; set; }
        public int Type { get; private set; }

        public Action<MajongChip> Notification {
            set { notifications += value; }
        }
        // Use this for initialization
        void Start() {
            Collider = GetComponent<Collider2D>();
            Collider2D[] colls = new Collider2D[10];
            int colls_count = Collider.OverlapCollider(new ContactFilter2D(), colls);
            // Only up to ten overlaps are read, and only tiles on a higher layer count as blocking.
            for(int i = 0; i < colls_count; ++i) {
                var chip = colls[i].GetComponent<MajongChip>();
                if(chip.Layer > Layer) {
                    AddNearChip(chip, SIDE.ABOVE);
                }
            }
            ChipImage = GetComponent<SpriteRenderer>();
            // The type number is read from the sprite name after "chip_" is removed, so a sprite
            // named chip_12 gives type 12. Convert.ToInt32 throws if the remainder is not a
            // number.
            Type = Convert.ToInt32(ChipImage.sprite.name.Replace("chip_", string.Empty));
            curentSprite = ChipImage.sprite;
            defaultScale = transform.localScale;
        }

        public void AddNearChip(MajongChip chip, SIDE side) {
            switch(side) {
                case SIDE.TOP:
                case SIDE.BOTTOM:
                    verticalNear.Add(chip);
                    break;
                case SIDE.LEFT:
                case SIDE.RIGHT:
                    horizontalNear.Add(chip);
                    break;
                case SIDE.ABOVE:
                aboveNear.Add(chip);
                break;
            }
            // Subscribes this tile to the neighbour's completion, so NotificateMe can drop the
            // neighbour later.
            chip.Notification = NotificateMe;
        }

        public void OnMouseUp() {
            if(this.isCompleted || this.Controller.Pause)
                return;
            if(IsActive) {
                Controller.ClickOnChip(this);
            } else {
                if(SelectionImage) {
                    if(selectedCoroutine != null) 
                        StopCoroutine(selectedCoroutine);
                    selectedCoroutine = StartCoroutine(CommonIncludes.universalPingPongLerp(0,1,0.2f,true, a => SelectionImage.color = new Color(dangerColor.r, dangerColor.g, dangerColor.b, a)));
                }
            }
        }

        public void SetSelected(bool selected) {
            if(SelectionImage) {
				SelectionImage.color = disableColor;
				if (selected) {
					if(selectedCoroutine != null)
                        StopCoroutine(selectedCoroutine); 
					selectedCoroutine = StartCoroutine(CommonIncludes.universalTimeLerp(0f, 1f, 0.25f, a => SelectionImage.color = new Color(enableColor.r, enableColor.g, enableColor.b, a)));
				}
            }
        }
        /// <summary>
        /// Neighbours are notified before the flag is set, so they unblock at once. The collider is
        /// turned off so the flying tile takes no more clicks.
        /// </summary>
        public void SetCompleted() {
            notifications?.Invoke(this);
            StartCoroutine(completeAnim());
            GetComponent<Collider2D>().enabled = false;
            this.isCompleted = true;
        }


        IEnumerator completeAnim() {
            float flyTime = 1.5f;
            var currentFlyTimer = 0f;
            var fromPos = transform.position;
            var toPos = transform.position - new Vector3(0, 8, 10);
            if(SelectionImage)
                SelectionImage.gameObject.SetActive(false);
            var fromRot = transform.rotation;
            var toRot = Quaternion.Euler(0, 0, UnityEngine.Random.Range(200, 300));
            // Fading starts at 70% of the flight: alpha is full at 1.05 s, halfway at 1.275 s and
            // gone at 1.5 s.
            float invisibleOffset = flyTime * 0.7f;
            while(currentFlyTimer < flyTime) {
                currentFlyTimer += Time.deltaTime;
                transform.rotation = Quaternion.Lerp(fromRot, toRot, currentFlyTimer / flyTime);
                transform.position = Vector3.Lerp(fromPos, toPos, currentFlyTimer / flyTime);
                if(currentFlyTimer >= invisibleOffset) {
                    ChipImage.color = Color.Lerp(enableColor, disableColor, (currentFlyTimer - invisibleOffset) / (flyTime - invisibleOffset));
                }
                yield return new WaitForEndOfFrame();
            }
            gameObject.SetActive(false);
            yield break;
        }
        void NotificateMe(MajongChip sender) {
            // Only the first list that holds the sender loses it.
            bool removed = horizontalNear.Remove(sender);
            if(!removed) removed = verticalNear.Remove(sender);
            if(!removed) removed = aboveNear.Remove(sender);
        }
        public void UpdateLayerColor(int currentLayer, int layersCount) {
            if(!isCompleted)
                ChipImage.color = Color.Lerp(enableColor, darkColor, (float)(currentLayer - Layer) / (currentLayer + 1));

        }

        public void ChangeTypeS(Sprite new_sprite) {
            this.Type = Convert.ToInt32(new_sprite.name.Replace("chip_", string.Empty));
            float change_time = UnityEngine.Random.Range(0.15f, 0.35f);
			
			// Stops every coroutine on this tile, including a selection flash, before the swap
			// animation starts.
			StopAllCoroutines ();
			curentSprite = new_sprite;
			// The sprite is swapped at half of change_time, while the scale animation runs over
			// the whole change_time.
			StartCoroutine (CommonIncludes.doAfterSeconds(change_time/2,()=>ChipImage.sprite = new_sprite));
			StartCoroutine (CommonIncludes.universalPingPongLerp(defaultScale.x, 0, change_time, true, s => transform.localScale = new Vector3(s,s,1)));

        }

        public Sprite GetTypeS() {
            return curentSprite;
        }
    }
    public enum SIDE {
        TOP, BOTTOM, LEFT, RIGHT, ABOVE
    }
}

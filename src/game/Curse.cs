/*
 * While enabled, doubles the base resource needs of every stage of the object nearest to it,
 * halving them back when disabled, and marks that object's info bubble. The target is found on
 * first use from the nearest waypoint. The curse is drawn only once the target is past stage 0.
 */
using UnityEngine;
using UnityEngine.Events;
namespace game
{
    public class Curse : MonoBehaviour
    {
        bool isEnable = false;
        bool isForseDisabled = false;
        string aditionTitle = "CurseTitle";
        CUniversalObject target;

        public bool GetForceDisabled()
        {
            return isForseDisabled;
        }

        public bool GetEnable()
        {
            return isEnable;
        }

        /// <summary>
        /// Disabling is permanent: after any SetEnable(false), even one made before the curse was
        /// ever enabled, later SetEnable(true) calls are ignored.
        /// </summary>
        public void SetEnable(bool isEnable)
        {
            if (isForseDisabled && isEnable)
                return;
            if (!isEnable)
                isForseDisabled = true;


            // Repeated calls with the same state return here, so resources are doubled or halved
            // only once per change.
            if (this.isEnable == isEnable)
                return;

            // target is resolved lazily. Init leaves it null and hides this object when the
            // nearest point holds no objects; then there is nothing to curse.
            if (!target)
                Init();
            if (!target)
                return;
            foreach (Stage stage in target.config.arr_stage)
            {
                if (isEnable)
                {
                    stage.Need.Resources = multuplyBy2(stage.Need.Resources);
                }
                else
                {
                    stage.Need.Resources = divideBy2(stage.Need.Resources);
                }
            }
            this.isEnable = isEnable;
            GetComponentInChildren<Animator>().SetBool("IsEnable", isEnable);
            // While enabled, the curse rewrites the target's bubble info each time the target
            // raises OnBubbleInfoApdate.
            if (isEnable)
                target.OnBubbleInfoApdate.AddListener(AddSelfBubbleInfo);
            else
                target.OnBubbleInfoApdate.RemoveListener(AddSelfBubbleInfo);
        }

        void Init()
        {
            aditionTitle = TextReplaceController.getTextByKey(aditionTitle);
            // The first object at the nearest waypoint becomes the target.
            var point = CWaypoins.Instance.getNearPoint(transform.position);
            if (point.objects.Count <= 0)
            {
                gameObject.SetActive(false);
            }
            else
                target = CWaypoins.Instance.getNearPoint(transform.position).objects[0];
        }

        private void Update()
        {
            if (!target)
                return;
            // Shown only while the target is past stage 0. Its renderers are switched rather than
            // the object, so Update keeps running and shows it again once the stage advances.
            foreach (Renderer renderer in GetComponentsInChildren<Renderer>())
                renderer.enabled = target.config.current_stage > 0;
        }

        private void AddSelfBubbleInfo(BubbleInfo bubbleInfo)
        {
            bubbleInfo.title = TextReplaceController.getTextByKey(bubbleInfo.title) + aditionTitle;
            bubbleInfo.extraPanelColor = new Color(1.0f, 0.8f, 0.8f);
            // needRes is halved on a copy, so the list the target supplied is left unchanged.
            bubbleInfo.needRes = divideBy2(bubbleInfo.needRes.Copy());
        }

        ResourceList divideBy2(ResourceList resources)
        {
            // Only keys in ResourceList.BaseResources change, and they change in place; the same
            // list is returned.
            foreach (Sprite resource in ResourceList.BaseResources)
            {
                if (!resources.ContainsKey(resource)) continue;
                resources[resource] /= 2;
            }
            return resources;
        }

        ResourceList multuplyBy2(ResourceList resources)
        {
            foreach (Sprite resource in ResourceList.BaseResources)
            {
                if (!resources.ContainsKey(resource)) continue;
                resources[resource] *= 2;
            }
            return resources;
        }
    }
}

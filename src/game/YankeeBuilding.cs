/*
 * Turns bags of a resource delivered at helper_object into income while a worker is assigned to
 * the building's CUniversalObject. Update re-reads that worker every frame, hides it, sends
 * workers returning with this resource to helper_object, starts the active animations once and
 * starts workUpdate when products are queued. addProductToQueue turns the bag of the helper's
 * worker into a queue entry, and workUpdate pays each entry after work_timer seconds. buttonPress
 * either asks the object for a worker or releases the current one and stops the work.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game
{

    public class YankeeBuilding : MonoBehaviour
    {
        public Sprite resource;
        public float work_timer = 4;
        public float inc_ratio = 1.5f;

        public CUniversalObject helper_object;

        public List<Animator> work_animations;

        public Image button_image;
        public Image button_marker;

        bool animation_active = false;
        /// <summary>
        /// Time spent on the head of the queue; buttonPress does not reset it, so partial progress
        /// carries into the next run.
        /// </summary>
        float current_timer = 0;

        CWorker worker;
        CUniversalObject uni_object;

        Queue<int> products;

        Slider timing_slider;

        bool coroutine_worked = false;

        void Start()
        {
            uni_object = gameObject.GetComponent<CUniversalObject>();
            if (!uni_object)
            {
                // Without a CUniversalObject only this component is removed, and the game object
                // stays.
                Destroy(this);
                return;
            }

            products = new Queue<int>();
            timing_slider = transform.Find("queue_timing").GetComponent<Slider>();

            timing_slider.gameObject.SetActive(false);
        }

        public void buttonPress()
        {
            if (worker == null)
            {
                // Without a worker, a positive marker state means a request is already pending, so
                // the press is ignored; otherwise the object's click handler runs, and the marker
                // is shown if that raised the state.
                if (uni_object.getVMarkerState() > 0)
                    return;
                uni_object.OnMouseUp();
                if (uni_object.getVMarkerState() > 0)
                    button_marker.enabled = true;
            }
            else
            {
                worker.setVisible(true);
                // Releasing shows the worker again and finishes its work, then stops the
                // coroutines, plays stop on the animators and turns the button grey.
                uni_object.finishWorking(worker);

                worker = null;

                StopAllCoroutines();
                coroutine_worked = false;
                animation_active = false;

                foreach (var animator in work_animations)
                {
                    animator.Play("stop");
                }

                button_image.color = CommonIncludes.ConvertColor(160, 160, 160);
            }
        }

        void Update()
        {
            // worker is re-read every frame, so buttonPress sees the worker from the latest
            // Update.
            worker = (CWorker)uni_object.getFirstWorker();
            if (worker)
            {
                // At stage 1 nothing else happens, not even hiding the worker.
                if (uni_object.config.current_stage == 1)
                    return;

                if (worker.isVisible())
                    worker.setVisible(false);

                foreach (var unit in CUnitController.Instance.getWorkers())
                {
                    // Workers heading back with a bag of this resource are redirected to
                    // helper_object, and a worker already targeting it is left alone.
                    if (unit.getCurrentStateInfo().IsName("GoBackWithBag") &&
                        unit.is_bag && unit.bagContainsKey(resource) && unit.getTarget() != helper_object)
                    {
                        unit.addTarget(helper_object);
                    }
                }
                // coroutine_worked keeps a second workUpdate from starting.
                if (products.Count > 0 && !coroutine_worked)
                    StartCoroutine(workUpdate());

                if (!animation_active)
                {

                    button_marker.enabled = false;
                    button_image.color = CommonIncludes.ConvertColor(255, 255, 255);

                    animation_active = true;
                    foreach (var animator in work_animations)
                    {
                        animator.Play("active");
                    }
                }

            }
        }


        public void addProductToQueue()
        {
            CWorker targert_worker = (CWorker)helper_object.getFirstWorker();
            if (targert_worker)
            {
                int product_count = targert_worker.getBagProductCount(resource);
                if (product_count > 0)
                    products.Enqueue(product_count);
                // The bag is emptied even when it held none of this resource.
                targert_worker.resetBag();
            }
        }

        IEnumerator workUpdate()
        {
            coroutine_worked = true;

            timing_slider.gameObject.SetActive(true);

            while (products.Count > 0)
            {
                // Peek leaves the entry queued until it is paid, so entries added meanwhile wait
                // behind it.
                float productCount = products.Peek();
                while (current_timer < work_timer)
                {
                    current_timer += Time.deltaTime;

                    timing_slider.value = Mathf.Lerp(0, 1, current_timer / work_timer);
                    yield return new WaitForEndOfFrame();
                }
                products.Dequeue();

                current_timer = 0;


                ResourceList income_res = new ResourceList();
                // Income is truncated: a bag of 3 with inc_ratio 1.5 yields 4.
                income_res.Add(resource, (int)(productCount * inc_ratio));

                CLevelController.Instance.AddResource(income_res);
                CLevelController.Instance.showIncomeText(resource, (int)(productCount * inc_ratio), transform.position, true);

            }

            timing_slider.gameObject.SetActive(false);

            coroutine_worked = false;
        }
    }
}

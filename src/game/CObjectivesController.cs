/*
 * Shows the level's objectives and tracks their completion. Start takes the objective list from
 * the level config, turns each text key into indented display text, sets every remaining count to
 * the needed count and subscribes to resource-count changes. Each update recomputes the remaining
 * count of matching unfinished objectives and marks those that reach zero as ready. A ready
 * objective plays a sound and triggers the level-complete check. The texts are redrawn only if a
 * count changed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace game
{
    public class CObjectivesController : MonoBehaviour
    {
        public List<CObective> objectives;
        public List<Text> objectives_text;
        public bool isDecreaseCount;

        public bool isShowAfterReady = true;

        public AudioClip TaskReady;
        AudioSource audioSource;

        void Start()
        {
            transform.Find("level_number_text").GetComponent<Text>().text = TextReplaceController.getLevelName(GameController.Current_level_number);
            audioSource = gameObject.AddComponent<AudioSource>();
            if (!CLevelConfig.Instance)
                return;

            // The controller shares the config's list, so the text and count changes below are
            // made on the config's own objective objects.
            objectives = CLevelConfig.Instance.objectives;
            if (objectives == null)
                return;

            foreach (CObective objective in objectives)
            {
                // Done only once here; from then on, dict_text is read as display text, not as a
                // key.
                objective.dict_text = "    " + TextReplaceController.getTextByKey(objective.dict_text);
                objective.current_count = objective.need_count;
            }

            // Only the by-name update is subscribed; the inventory update runs only when other
            // code calls it.
            CLevelController.Instance.OnResourceCountChange.AddListener(UpdateReadyInfo);
            for (int i = 0; i < objectives_text.Count; i++)
                objectives_text[i].text = string.Empty;
            
            rewriteAllObjectives();
        }

        public void UpdateReadyInfo(string UpdateObjectName)
        {
            bool isChanged = false;

            Debug.Log("UpdateReadyInfo " + UpdateObjectName);

            for (int i = 0; i < objectives.Count; i++)
            {
                CObective objective = objectives[i];
                if (objective.ready)
                    continue;

                if (UpdateObjectName != objective.object_name)
                    continue;

                int objCount = CLevelController.Instance.getObjectCount(objective.object_name, objective.object_stage);
                // Remaining is needed minus present: need 5 with 3 present leaves 2, and 5 or more
                // present gives 0 or less, which completes the objective. Ready objectives are
                // skipped, so each one completes once.
                isChanged |= (objective.current_count != objective.need_count - objCount);
                objective.current_count = objective.need_count - objCount;

                if(objective.current_count > 0)
                    continue;

                objective.ready = true;
                compleatObjective(i);
            }

            if(isChanged)
                rewriteAllObjectives();
        }

        public void UpdateReadyInfo()
        {
            bool isChanged = false;
            for (int i = 0; i < objectives.Count; i++)
            {
                CObective objective = objectives[i];
                if (objective.ready)
                    continue;

                // Only objectives with an inventory sprite are tracked here.
                if (objective.inventory_name == null)
                    continue;
                
                int objCount = CLevelController.Instance.getInventoryObjectCount(objective.inventory_name);
                isChanged |= (objective.current_count != objective.need_count - objCount);
                objective.current_count = objective.need_count - objCount;

                if(objective.current_count > 0)
                    continue;

                objective.ready = true;
                compleatObjective(i);
            }

            if(isChanged)
                rewriteAllObjectives();
        }

        void rewriteAllObjectives()
        {
            int textIndex = 0;
            for (int i = 0; i < objectives.Count && textIndex < objectives_text.Count; i++)
            {
                // With isShowAfterReady off, ready objectives take no slot, so later ones move up
                // and the leftover slots are hidden below.
                if (!isShowAfterReady && objectives[i].ready)
                    continue;
                int number = isDecreaseCount ? objectives[i].current_count : objectives[i].need_count;
                // #p becomes the remaining count or the target; with need 5, remaining 2 and
                // isDecreaseCount on, "Collect #p" reads "Collect 2".
                objectives_text[textIndex].text = objectives[i].dict_text.Replace("#p", number.ToString());
                textIndex++;
            }

            if(!isShowAfterReady)
                for (; textIndex < objectives_text.Count; textIndex++)
                    objectives_text[textIndex].gameObject.SetActive(false);
        }

        void compleatObjective(int i)
        {
            
            // Slot i matches objective i only when ready objectives keep their slots, which is the
            // case this check allows.
            if(isShowAfterReady)
                objectives_text[i].transform.GetChild(0).gameObject.SetActive(true);
            
            if (TaskReady)
                CSoundManager.StartSound(this, audioSource, TaskReady);
            if (isLevelComplete())
                CLevelController.Instance.setLevelComplete();
        }

        public int getObjectivesCount()
        {
            return objectives.Count;
        }

        public int getCompleteCount()
        {
            int count = 0;
            foreach (CObective _objective in objectives)
            {
                if (_objective.ready) count++;
            }
            return count;
        }

        public bool isLevelComplete()
        {
            // An empty list counts as complete, since 0 >= 0.
            return getCompleteCount() >= getObjectivesCount();
        }
    }
}

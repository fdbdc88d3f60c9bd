/*
 * grow calls finishWorking with no worker on each level object named "tree" whose current stage is
 * "inactive".
 */
using UnityEngine;

namespace game
{
    public class GrowUpTree : MonoBehaviour
    {
        public void grow()
        {
            foreach (var obj in CLevelController.Instance.objects_list)
            {
                if (obj.Name == "tree" && obj.config.getCurrentStage().StageName == "inactive")
                {
                    obj.finishWorking(null);
                }
            }
        }
    }
}

/*
 * Serializable data for one level objective: what to count (object name and stage, or an inventory
 * sprite), the needed and remaining counts, its text, and whether it is done.
 */
using UnityEngine;

namespace game
{
    [System.Serializable]
    public class CObective
    {
        public string object_name;
        public int object_stage;
        public Sprite inventory_name;
        public int need_count;
        public int current_count;

        public string dict_text;
        public bool ready;

        public CObective()
        {
            object_name = string.Empty;
            object_stage = -1;
            need_count = 0;
            inventory_name = null;
            dict_text = string.Empty;
            ready = false;
            current_count = 0;
        }
    }
}

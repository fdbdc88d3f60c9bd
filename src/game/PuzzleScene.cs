using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class PuzzleScene : MonoBehaviour
    {
        public GameObject parts_holder;
        // Use this for initialization

        void Start()
        {
            // обнуляем флаг внимания к тупу
            if (CProfileManager.getProperty("puzzle_attention") != 0)
            {
                // Saves only when the flag was set, not on every visit.
                CProfileManager.setProperty("puzzle_attention", 0);
                CProfileManager.saveProfile();
            }
            // проверяем части 
            Image[] parts = parts_holder.GetComponentsInChildren<Image>();
            // Part images are named after profile keys. A nonzero value means the part is
            // collected, so its image is hidden.
            foreach (Image part in parts)
            {
                // если деталь уже была собрана
                if (CProfileManager.getProperty(part.name) != 0)
                {
                    part.gameObject.SetActive(false);
                }
            }
        }
    }
}

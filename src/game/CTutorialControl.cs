using UnityEngine;

namespace game
{
    /// <summary>
    /// Marks a level's tutorial object, which CLevelController hides when the level is complete.
    /// </summary>
    public class CTutorialControl : MonoBehaviour
    {
    }
}

using UnityEngine;

namespace game {
    /// <summary>
    /// A boss freezes the workers it scares instead of sending them running home.
    /// </summary>
    public enum E_ENEMY_TYPES {
        ENEMY_SIMPLE,
        ENEMY_BOSS
    }
}

using UnityEngine;

namespace game {
    /// <summary>
    /// Values follow the order of the difficulty toggles; the names are appended to profile keys.
    /// </summary>
    public enum DIFFICULTY_NAMES {
        EASY,
        NORMAL,
        HARD
    }
}

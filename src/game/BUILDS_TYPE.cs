using UnityEngine;

namespace game {
    /// <summary>
    /// Build modes; each is its own bit, so a build can combine several.
    /// </summary>
    [System.Flags]
    public enum BUILDS_TYPE {
        CHEATS = 1,
        SURVEY = 2,
        COLLECTION = 4,
        MAP_CHEATS = 8
    }
}

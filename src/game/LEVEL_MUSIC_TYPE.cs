/*
 * Level music choices; LAST has the value 7, which equals the number of entries before it.
 */
using UnityEngine;

namespace game {
    public enum LEVEL_MUSIC_TYPE {
        RANDOM,
        VILLAGE,
        NIGHT_CITY,
        CITY,
        DESERT,
        LEVEL1,
        LEVEL2,
        LAST
    }
}

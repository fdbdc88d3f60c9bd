/*
 * Six upgrade kinds, valued 0 to 5 in declaration order.
 */
using UnityEngine;

namespace game {
    public enum E_UPGRADE_TYPE {
        E_FOOD_UPGRADE,
        E_STONE_UPGRADE,
        E_WOOD_UPGRADE,
        E_GOLD_UPGRADE,
        E_MANA_UPGRADE,
        E_WORKER_UPGRADE
    };
}

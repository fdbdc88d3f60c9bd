using UnityEngine;

namespace game {
    /// <summary>
    /// Cursors GameController.setCursor can show. E_CLICK and E_NORMAL are other names for the
    /// click and the game cursor.
    /// </summary>
    public enum CURSOR_TYPE {
        GAME_CURSOR,
        ATTACK_CURSOR,
        BUILD_CURSOR,
        FINGER_CURSOR,
        HEAL_CURSOR,
        HIT_CURSOR,
        CLICK_CURSOR,
        E_CLICK = CLICK_CURSOR,
        E_NORMAL = GAME_CURSOR
    }
}

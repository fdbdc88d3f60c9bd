/*
 * A callback type that takes no arguments and returns a float load value.
 */
using UnityEngine;

namespace game {
    public delegate float GetLoad();
}

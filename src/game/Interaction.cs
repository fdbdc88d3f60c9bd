/*
 * A serializable pair of Unity events where the start event passes a float and the end event
 * passes nothing.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace game {
    [Serializable]
    public struct Interaction {
        public UnityEventFloat StartInteraction;
        public UnityEvent EndInteraction;
    }
}

/*
 * Pointer press and release events, with PointerDown as the default, 0.
 */
using UnityEngine;

namespace meldenex.ui{
    public enum ButtonEvent {
        PointerDown,
        PointerUp,
     }
}

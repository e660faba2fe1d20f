/*
 * Byte-sized direction code where E is 0, so default(Direction) is E rather than C.
 */
using UnityEngine;

namespace meldenex.data{
    public enum Direction : byte{
        E = 0,
            NE,
                SE,
            W,
                SW,
            NW,
                C
    }
}

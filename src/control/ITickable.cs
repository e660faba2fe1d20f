/*
 * Single-method contract for objects that receive TickUpdate calls.
 */
using UnityEngine;

namespace meldenex.control{
    internal interface ITickable{
        void TickUpdate();
    }
}

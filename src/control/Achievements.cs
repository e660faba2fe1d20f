/*
 * Declares an empty class whose only member is a constructor that does nothing.
 */
using meldenex.assets.values;
using UnityEngine;

namespace meldenex.control {
    public class Achievements {
        public Achievements () {}
    }
}

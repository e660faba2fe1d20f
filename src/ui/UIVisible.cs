/*
 * Tracks in visible whether the window is active: Unity sets it true on enable and false on
 * disable.
 */
using UnityEngine;

namespace meldenex.ui
{
    public class UIVisible : UIWindow
    {
        public bool visible;

        public virtual void OnEnable()
        {
            visible = true;
        }

        public virtual void OnDisable()
        {
            visible = false;
        }
    }
}

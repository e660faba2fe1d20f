/*
 * Base for windows that open and close themselves through GameControl, with closing also playing
 * the generic close sound.
 */
using UnityEngine;
using meldenex.control;
using meldenex.data;

namespace meldenex.ui
{
    public class UIWindow : MonoBehaviour
    {
        public virtual void OpenWindow()
        {
            GameControl.game.OpenWindow(this);
        }

        public virtual void CloseWindow()
        {
            GameControl.game.CloseWindow(this);
            GameControl.game.soundControl.Play(Sounds.GenericClose);
        }
    }
}

/*
 * Drives the bottom-bar icon animations through the Animator integer parameter "icon", where each
 * enum value selects one state. The playing flag allows one animation at a time. AnimateIcon sets
 * a state, and after loops × 0.7 s it returns to Idle and clears the flag, optionally after an
 * extra delay. AnimateRandom picks an eligible icon, and StopPlaying resets at once.
 */
using System;
using UnityEngine;
using DG.Tweening;

namespace meldenex.ui.panels
{
    /**
     * Bottom icons animator script
     */
    public class UIBottomIconAnimations : MonoBehaviour
    {
        public Animator animator;
        private const string icon = "icon";
        private bool playing = false;
        public enum BottomIconsState
        {
            Idle = 0,
            SpaceMap = 1,
            Destroy = 2,
            SpecialTech = 3,
            TimeMachine = 4,
            TechTree = 5,
            Console = 6,
            Shop = 7
        }

        public void AnimateRandom()
        {
            // Any exception inside the loop is swallowed, and no animation starts.
            try
            {
                while (true)
                {
                    // The integer Range has an exclusive upper bound, so 0 to 7 covers every enum
                    // value.
                    var state = (BottomIconsState)UnityEngine.Random.Range(0, 8);
                    // The loop repeats only when SpecialTech or TimeMachine is drawn while its
                    // count is zero. Console and Shop always animate, and Idle, SpaceMap, Destroy
                    // and TechTree return without animating.
                    switch (state)
                    {
                        case BottomIconsState.SpecialTech:
                            if (meldenex.control.GameControl.game.map.techPoints > 0)
                            {
                                AnimateIcon(state, 1);
                                return;
                            }

                            break;
                        case BottomIconsState.TimeMachine:
                            if (meldenex.control.GameControl.game.gameData.crystals > 0)
                            {
                                AnimateIcon(state, 1);
                                return;
                            }

                            break;
                        case BottomIconsState.Console:
                        case BottomIconsState.Shop:
                            AnimateIcon(state, 1);
                            return;
                        default:
                            return;
                    }
                }
            }
            catch(Exception)
            {
            }
        }

        public void AnimateIcon(BottomIconsState state, int loops, float delay = 0)
        {
            // Calls made while an animation plays are dropped, not queued.
            if (playing) return;
            playing = true;
            animator.SetInteger(icon, (int)state);
            // With loops 1 and delay 0.5, the icon returns to Idle at 0.7 s and playing clears at
            // 1.2 s.
            DOVirtual.DelayedCall(loops * 0.7f, () => {
                animator.SetInteger(icon, (int)BottomIconsState.Idle);
                if (delay > 0)
                {
                    DOVirtual.DelayedCall(delay, () => {
                        playing = false;
                    });
                }
                else
                {
                    playing = false;
                }                
            });
        }
        /// <summary>
        /// The pending delayed call is not cancelled, so it will still set Idle and clear playing
        /// when it fires.
        /// </summary>
        public void StopPlaying()
        {
            animator.SetInteger(icon, (int)BottomIconsState.Idle);
            playing = false;
        }
    }

}

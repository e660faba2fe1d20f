/*
 * Popup that shows a tech reward amount in the first reward slot inherited from UIReward,
 * optionally with a new icon, and plays the tech tree sound. Opening sets the animator's popup
 * flag, and OnCloseWindow clears it.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using meldenex.control;
using meldenex.data;
using meldenex.ui.components;
using meldenex.ui.panels;

namespace meldenex.ui.panels
{
    public class UITechReward : UIReward
    {
        #region Fields

        public Animator animator;
        #endregion Fields

        #region Methods

        /// <summary>
        /// Sets only the label, so the slot keeps whatever icon it already holds.
        /// </summary>
        public void Open(string amount)
        {
            OpenWindow();

            Reward1.label.text = amount;

            GameControl.game.soundControl.Play(Sounds.OpenTechTree);
            gameObject.SetActive(true);
            animator.SetBool("popup", true);
        }

        /// <summary>
        /// Replaces both the icon and the label of the first reward slot before the popup animates
        /// in.
        /// </summary>
        public void Open(Sprite icon, string amount)
        {
            OpenWindow();

            Reward1.icon.sprite = icon;
            Reward1.label.text = amount;

            gameObject.SetActive(true);
            animator.SetBool("popup", true);
            GameControl.game.soundControl.Play(Sounds.OpenTechTree);
        }

        /// <summary>
        /// Runs UIReward's CloseWindow, then clears the popup flag and deactivates the panel.
        /// </summary>
        public override void OnCloseWindow()
        {
            base.CloseWindow();
            animator.SetBool("popup", false);
            gameObject.SetActive(false);
        }

        #endregion Methods
    }
}

/*
 * A yes/no dialog. The caller sets the title and the confirmed delegate, then calls OpenWindow.
 * Confirm runs the delegate, plays the yes sound and closes through GameControl. With no delegate
 * set, Confirm acts like Close. Both buttons are optional. CloseWindow closes through
 * GameControl.CloseWindow(this) instead of the base method.
 */
using UnityEngine.UI;
using meldenex.control;
using TMPro;
using UnityEngine;
using meldenex.data;

namespace meldenex.ui.panels
{
    public class UIConfirm : UIWindow
    {
        public delegate void Confirmed();
        public Confirmed confirmed;
        public TextMeshProUGUI title;
        public Button confirm;
        public Button close;

        void Awake()
        {
            if (confirm != null) confirm.onClick.AddListener(OnConfirm);
            if (close != null) close.onClick.AddListener(CloseWindow);
        }

        public override void OpenWindow()
        {
            base.OpenWindow();
            gameObject.SetActive(true);
            GameControl.game.soundControl.Play(Sounds.GenericOpen);
        }

        void OnConfirm()
        {
            if (confirmed != null)
            {
                confirmed();
                GameControl.game.soundControl.Play(Sounds.GenericYes);
                // Closes directly instead of through CloseWindow, so the "no" sound is not played
                // after a confirmation.
                GameControl.game.CloseWindow(this);
                gameObject.SetActive(false);
                return;
            }
            CloseWindow();
        }
        public override void CloseWindow()
        {
            GameControl.game.soundControl.Play(Sounds.GenericNo);
            GameControl.game.CloseWindow(this);
            gameObject.SetActive(false);
        }
    }
}

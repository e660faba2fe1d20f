/*
 * Gates play behind a one-time agreement. Open does nothing once the flag is stored in
 * ObscuredPrefs. Otherwise it shows the panel with the toggle off and Play disabled. Ticking the
 * toggle enables Play, and Play stores the flag and hides the panel. The EULA and Privacy presses
 * open external pages.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using meldenex.utils;
using CodeStage.AntiCheat.ObscuredTypes;

namespace meldenex.ui.panels
{
    /**
     * UI Agreement control
     */
    public class UIAgreement: MonoBehaviour
    {
        public Toggle Agree;
        public PressHandler EULA;
        public PressHandler Privacy;
        public Button Play;
	    public void Awake()
	    {
            EULA.OnPress.AddListener(OnEULA);
            Privacy.OnPress.AddListener(OnPrivacy);
            Play.onClick.AddListener(OnPlay);
            Agree.onValueChanged.AddListener(OnAgree);
        }

        public void Open()
	    {
            // This key string must match the one written in OnPlay exactly, or the panel would
            // show again on each Open.
            if (ObscuredPrefs.HasKey("Agremeent")) return;
            Agree.isOn = false;
            Play.interactable = false;
            gameObject.SetActive(true);
        }

        void OnAgree(bool value)
        {
            // Play follows the toggle, so unticking disables it again.
            Play.interactable = value;
        }

        void OnPlay()
        {
            // Play also re-checks the toggle itself, not just the button state.
            if (!Agree.isOn) return;
            ObscuredPrefs.SetBool("Agremeent", true);
            gameObject.SetActive(false);
        }

        void OnEULA()
        {
            Application.OpenURL("https://www.studio-games.example/eula");
        }

        void OnPrivacy()
        {
            Application.OpenURL("https://www.studio-games.example/privacy-policy");
        }
    }

}

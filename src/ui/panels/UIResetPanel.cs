/*
 * Shows the result of a launch: the rocket count and a planet-specific reward label, then reveals
 * the panel after a one-second delay. Closing the panel triggers an animation on the space-map
 * bottom icon.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using meldenex.control;
using meldenex.industry;
using DG.Tweening;
using meldenex.utils;
using meldenex.data;

namespace meldenex.ui.panels
{
    public class UIResetPanel : MonoBehaviour {
		public TextMeshProUGUI rocketsAmount;
		public TextMeshProUGUI techpointsAmount;
		public Button Close;

		public void Awake()
		{
			Close.onClick.AddListener(OnClose);
		}

		public void Open(LaunchPad launchPad)
		{
            // Earth and Mars multiply rockets by the map's SpecialCashPerRocket and the pad's
            // launchBoost. For example, 10 rockets × 5 × 2 gives 100. Only the label differs
            // between the two planets.
            double rocketCash = 0;
            switch (GameControl.game.map.planet) {
                case Planet.Earth:
                    rocketCash = launchPad.rockets * GameControl.game.map.mapValues.SpecialCashPerRocket * launchPad.launchBoost;
                    techpointsAmount.text = "Colonists: " + Formater.FormatNumber(rocketCash, true);
                    break;

                case Planet.Mars:
                    rocketCash = launchPad.rockets * GameControl.game.map.mapValues.SpecialCashPerRocket * launchPad.launchBoost;
                    techpointsAmount.text = "Build Bots: " + Formater.FormatNumber(rocketCash, true);
                    break;

                case Planet.Asteroids:
                    // Asteroids uses a fixed multiplier per rocket, with no map value and no
                    // boost.
                    rocketCash = launchPad.rockets * 122;
                    techpointsAmount.text = "TechPoints: " + Formater.FormatNumber(rocketCash, true);
                    break;
            }
            rocketsAmount.text = Formater.FormatNumber(launchPad.rockets, true);

            // The labels are filled in immediately, but the panel only appears after the
            // one-second DOTween delay.
            DOVirtual.DelayedCall(1f, () => {
				gameObject.SetActive(true);
			});
		}

		void OnClose()
		{
			gameObject.SetActive(false);
			GameControl.game.uiGame.bottomIconAnimations.AnimateIcon(UIBottomIconAnimations.BottomIconsState.SpaceMap, 4, 0);
		}
	}
}

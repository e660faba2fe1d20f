/*
 * Shows a progress readout while a warp runs. In Awake it subscribes to the game's warp event. On
 * each tick it moves a progress bar and updates a percentage from the ratio of seconds passed to
 * total seconds, and when the warp completes it deactivates itself.
 */
using TMPro;
using UnityEngine;
using meldenex.control;
using meldenex.ui.panels;

namespace meldenex.ui.panels
{
    public class UITimeTravel : MonoBehaviour
    {
        #region Fields

        /// <summary>
        /// The bar's anchored x when no warp progress has been made; it moves toward 0 as the warp
        /// completes.
        /// </summary>
        private const int PosX = -246;
        public TextMeshProUGUI progress;
        public RectTransform progressBar;
        private Vector2 position;
        #endregion Fields

        #region Methods

        private void Awake()
        {
            GameControl.game.warp.warpEvent += OnWarp;
            position = new Vector2(PosX, 0);
        }

        private void OnWarp(WarpEventType type)
        {
            switch (type)
            {
                case WarpEventType.Tick:
                    // With p = 0.25, x = floor(-246 × 0.75) = floor(-184.5) = -185 and the label
                    // reads "25%". At p = 1 the bar reaches x = 0.
                    var p = (double)GameControl.game.warp.secondsPassed / GameControl.game.warp.seconds;
                    position.Set(Mathf.FloorToInt(PosX * (1 - (float)p)), 0);
                    progress.text = Mathf.FloorToInt(100f * (float)p).ToString() + "%";
                    progressBar.anchoredPosition = position;
                    break;

                // Completion only hides the readout; the subscription to warpEvent stays in place.
                case WarpEventType.Complete:
                    gameObject.SetActive(false);
                    break;
            }
        }

        #endregion Methods
    }
}

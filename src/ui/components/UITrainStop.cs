/*
 * A station row in a train's stop list. Setup shows the station name, hides the warning, picks the
 * station sprite for the current map's planet and activates the row; Clear drops the station and
 * hides the row. The View button reports ViewStation with this row through stopSelected.
 */
using UnityEngine;
using meldenex.control;
using meldenex.industry;
using meldenex.utils;

namespace meldenex.ui.components
{
    public class UITrainStop : MonoBehaviour
    {
        public delegate void StopSelected(TrainEventType type, UITrainStop stop);
        public StopSelected stopSelected;

        public UnityEngine.UI.Image stationIcon;
        public UnityEngine.UI.Image warning;
        public TMPro.TextMeshProUGUI label;
        public UnityEngine.UI.Button View;

        public TrainStation station;

        void Awake()
        {
            // stopSelected is read at click time, so it may be assigned after Awake but must be
            // set before any click.
            View.onClick.AddListener(() => stopSelected(TrainEventType.ViewStation, this));
            ShowWarning(false);
        }

        public void Setup(TrainStation station)
        {
            this.station = station;

            this.label.text = station.name;
            ShowWarning(false);
            
            // Only Earth, Mars and Asteroids set a sprite here; any other planet leaves the
            // previous icon in place.
            switch(GameControl.game.map.planet)
            {
                case data.Planet.Earth:
                    this.stationIcon.sprite = GameControl.game.values.earthValues.graphicAssets.spriteStation;
                    break;
                case data.Planet.Mars:
                    this.stationIcon.sprite = GameControl.game.values.marsValues.graphicAssets.spriteStation;
                    break;
                case data.Planet.Asteroids:
                    this.stationIcon.sprite = GameControl.game.values.asteroidValues.graphicAssets.spriteStation;
                    break;
            }

            gameObject.SetActive(true);
        }

        public void Clear()
        {
            station = null;
            gameObject.SetActive(false);
        }

        public void ShowWarning(bool show)
        {
            warning.gameObject.SetActive(show);
        }
    }
}

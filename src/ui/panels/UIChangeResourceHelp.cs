/*
 * Runs a temporary tile-picking mode for changing a resource. Open hides the sidebar, top panel
 * and controls and listens for tile taps from the camera. A tap on a tile without a building opens
 * the change-resource window in change mode and ends the mode. Taps on built tiles are ignored,
 * and the mode stays on.
 */
using UnityEngine;
using UnityEngine.UI;
using meldenex.control;
using meldenex.data;
using meldenex.data.location;

namespace meldenex.ui.panels
{
    public class UIChangeResourceHelp : MonoBehaviour
    {
        public Button Close;

        public void Awake()
        {
            Close.onClick.AddListener(OnClose);
        }

        public void Open()
        {
            gameObject.SetActive(true);
            GameControl.game.touchCamera.tileSelected += OnTileSelected;
            GameControl.game.uiGame.SideBar.gameObject.SetActive(false);
            GameControl.game.uiGame.TopPanel.gameObject.SetActive(false);
            GameControl.game.uiGame.controls.gameObject.SetActive(false);
        }

        void OnTileSelected(Tile tile)
        {
            if (!tile.hasBuilding)
            {
                GameControl.game.uiGame.changeResource.Open(true, tile);
                OnClose();
            }
        }

        void OnClose()
        {
            gameObject.SetActive(false);
            GameControl.game.soundControl.Play(Sounds.GenericClose);
            // Unsubscribing here stops later taps from reopening the change window once the mode
            // has ended.
            GameControl.game.touchCamera.tileSelected -= OnTileSelected;
            GameControl.game.uiGame.SideBar.gameObject.SetActive(true);
            GameControl.game.uiGame.TopPanel.gameObject.SetActive(true);
            GameControl.game.uiGame.controls.gameObject.SetActive(true);
        }
    }
}

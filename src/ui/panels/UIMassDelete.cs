/*
 * Runs a demolition mode in which each building tile the player selects is deleted, either at once
 * or after a confirm dialog, and the game is saved after every deletion. Open toggles the mode: it
 * switches the game into delete-select mode and disables openControl, and CloseWindow reverses
 * both. OnSelectTile stores the tile in _tile, and CanDelete and DeleteBuilding both read that
 * field, so the tile must be stored before either runs. On close, the last selected tile is
 * selected again in normal mode.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using meldenex.control;
using meldenex.data;
using meldenex.data.location;
using meldenex.utils;
namespace meldenex.ui.panels
{
    public class UIMassDelete : UIWindow
    {
        public Toggle AutoDelete;
        public Button close;
        public UIConfirm deleteConfirm;

        /// <summary>
        /// Last tile passed to OnSelectTile, even one that could not be deleted; cleared in
        /// CloseWindow.
        /// </summary>
        Tile _tile;

        void Awake()
        {
            // The confirm dialog's event is wired once here, so each confirmation deletes whatever
            // _tile holds at that moment.
            deleteConfirm.confirmed += OnDeleteConfirm;
            close.onClick.AddListener(CloseWindow);

        }

        public void Open()
        {
            // A second call while the panel is active closes it, so one control can both enter and
            // leave the mode.
            if (!gameObject.activeSelf) {
                gameObject.SetActive(true);
                GameControl.game.SelectNone();
                GameControl.game.DeleteSelectMode();
                GameControl.game.uiGame.openControl.interactable = false;
                OpenWindow();
                GameControl.game.soundControl.Play(Sounds.OpenBulldozer);
                GameControl.game.SelectNone();
            } else {
                CloseWindow();
            }
        }

        public void OnSelectTile(Tile tile)
        {
            // Stored before CanDelete, which reads _tile rather than a parameter.
            _tile = tile;
            if (tile.hasBuilding && CanDelete()) {
                GameControl.game.OnHighlightTile(tile);
                // With AutoDelete on, no dialog is shown and the building is removed on the first
                // tap.
                if (AutoDelete.isOn) {
                    DeleteBuilding();
                } else {
                    deleteConfirm.gameObject.SetActive(true);
                    GameControl.game.soundControl.Play(Sounds.GenericOpen);
                }
            }
        }

        /// <summary>
        /// Metropolis and Unlock buildings are never deletable; every other building type is.
        /// </summary>
        bool CanDelete()
        {
            switch (_tile.building.type) {
                case BuildingType.Metropolis:
                case BuildingType.Unlock:
                    return false;
                default:
                    return true;
            }
        }

        void OnDeleteConfirm()
        {
            deleteConfirm.gameObject.SetActive(false);
            DeleteBuilding();
        }

        void DeleteBuilding()
        {
            GameControl.game.map.DeleteBuilding(_tile);
            // Saves right after each deletion, so mass deleting saves once per building.
            GameControl.game.Save(false);
        }

        public override void CloseWindow()
        {
            base.CloseWindow();
            gameObject.SetActive(false);
            GameControl.game.TileSelectMode();
            // Reselects the last tapped tile in normal select mode so the player returns to where
            // they were.
            if (_tile != null) {
                GameControl.game.OnSelectTile(_tile);
            }
            _tile = null;
            GameControl.game.uiGame.openControl.interactable = true;
        }
    }
}

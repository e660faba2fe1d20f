/*
 * Welcome popup whose Close button asks GameControl to load the current task and then hides the
 * popup.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using meldenex.control;

namespace meldenex.ui.panels
{
    public class UIWelcome : MonoBehaviour
    {

        public Button Close;

        public void Awake()
        {
            this.Close.onClick.AddListener(OnClose);
        }

        private void OnClose()
        {

            GameControl.game.LoadCurrentTask();

            this.gameObject.SetActive(false);
        }


    }
}

/*
 * Shows the welcome screen and, when the local and remote saves conflict, both save times so the
 * player can choose one. Local starts loading with a null argument, and Remote asks gameSparks to
 * load the server game. Either choice hides the conflict panel.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using meldenex.control;

namespace meldenex.ui.overlays
{
    /**
     * Welcome Screen with conflict info
     */
    public class UIWelcomeScreen : MonoBehaviour
    {
        public GameObject Conflict;
        public TextMeshProUGUI LocalTime;
        public Button Local;
        public TextMeshProUGUI RemoteTime;
        public Button Remote;

        private void Awake()
        {
            // The conflict panel starts hidden, and only ShowConflict reveals it.
            Conflict.SetActive(false);
            Local.onClick.AddListener(OnLocal);
            Remote.onClick.AddListener(OnRemote);
        }

        public void Open()
        {
            gameObject.SetActive(true);
            // Each Open hides any conflict panel left from an earlier showing.
            Conflict.SetActive(false);
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }

        public void ShowConflict(string localTime, string remoteTime)
        {
            Conflict.gameObject.SetActive(true);
            LocalTime.text = localTime;
            RemoteTime.text = remoteTime;
        }

        private void OnLocal()
        {
            // The conflict panel is hidden after the load call, whatever that call does.
            GameControl.game.StartLoading(null);
            Conflict.gameObject.SetActive(false);
        }

        private void OnRemote()
        {
            GameControl.game.gameSparks.LoadServerGame();
            Conflict.gameObject.SetActive(false);
        }

    }
}

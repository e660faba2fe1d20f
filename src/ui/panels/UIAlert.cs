/*
 * Alert window with two layouts. The text-only layout uses label, and the icon layout hides label
 * and shows icon with the message in label2. Both Open paths call OpenWindow and then activate the
 * object. CloseWindow runs the base close and then deactivates it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace meldenex.ui.panels
{
    /** 
     * UI Alert window
     */
    public class UIAlert : UIWindow
    {
        public TextMeshProUGUI label;
        public Image icon;
        public TextMeshProUGUI label2;
        public Button Close;

        public void Awake()
        {
            Close.onClick.AddListener(CloseWindow);
        }

        /**
         * Opens the alert message window
         */
        public void Open(string message)
        {
            OpenWindow();
            // label2 is not touched here, so its visibility and text stay as they were.
            label.gameObject.SetActive(true);
            icon.gameObject.SetActive(false);
            label.text = message;
            gameObject.SetActive(true);
        }

        public void Open(Sprite msgIcon, string message)
        {
            OpenWindow();
            // In the icon layout the text goes to label2, while label stays hidden and keeps its
            // old text.
            label.gameObject.SetActive(false);
            icon.gameObject.SetActive(true);
            icon.sprite = msgIcon;
            label2.text = message;
            gameObject.SetActive(true);
        }

        /**
         * Closes the alert window
         */
        public override void CloseWindow()
        {
            // The base close runs before the object is deactivated.
            base.CloseWindow();
            gameObject.SetActive(false);
        }

    }

}

/*
 * Shows the title of the current task in a window that can be toggled, and only opens it when a
 * current task exists. Both close buttons lead to the same CloseWindow.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using meldenex.control;
using meldenex.ui.panels;
using TypeUtil = meldenex.utils.TypeUtil;

namespace meldenex.ui.panels
{
    public class UITasks : UIWindow
    {
        #region Fields

        public Button ToggleTasks;
        public Button Close;
        public Button Close2;
        public TextMeshProUGUI Description;
        #endregion Fields

        #region Methods

        public void Awake()
        {
            Close.onClick.AddListener(CloseWindow);
            Close2.onClick.AddListener(CloseWindow);
        }

        /// <summary>
        /// Toggle chooses between opening and closing by whether the panel's own GameObject is
        /// active.
        /// </summary>
        public void Toggle()
        {
            if (gameObject.activeSelf)
            {
                CloseWindow();
            }
            else
            {
                OpenWindow();
            }
        }

        /// <summary>
        /// If taskControl has no current task, nothing happens: the panel stays inactive and
        /// base.OpenWindow is not called.
        /// </summary>
        public override void OpenWindow()
        {
            var task = GameControl.game.taskControl.currentTask;
            if (task != null)
            {
                gameObject.SetActive(true);
                base.OpenWindow();
                Description.text = task.title;
            }
        }

        /// <summary>
        /// Runs the base close logic, then deactivates the panel, which is the state Toggle checks.
        /// </summary>
        public override void CloseWindow()
        {
            base.CloseWindow();
            gameObject.SetActive(false);
        }

        #endregion Methods
    }
}

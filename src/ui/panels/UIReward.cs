/*
 * Base reward window for a completed task. It shows the task's first reward, or an empty reward
 * slot, and plays a fanfare. Closing it makes the game load the current task. Its members are
 * virtual so that subclasses can change the ad and open behaviour; OnWatchAd does nothing here.
 */
using UnityEngine;
using meldenex.control;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using meldenex.control.platforms;
using meldenex.utils;
using meldenex.data;
using meldenex.data.location;
using meldenex.ui.components;
using meldenex.tasks.task;

namespace meldenex.ui.panels
{
    public class UIReward : UIWindow {
		public Button Close;
		public Button Close2;
		public UITaskReward Reward1;

		public GameObject AdBG;
		public Button WatchAd;
		public TextMeshProUGUI WatchAdLabel;

		public virtual void Awake()
		{
			Close.onClick.AddListener(OnCloseWindow);
			if (Close2 != null) Close2.onClick.AddListener(OnCloseWindow);
			// Close2 and WatchAd are optional in the prefab, so they are only wired when assigned.
			if (WatchAd != null) WatchAd.onClick.AddListener(OnWatchAd);
		}

		protected virtual void OnWatchAd()
		{
			
		}

		public virtual void Open(TaskBase currentTask)
		{
			// A null task leaves the window closed.
			if (currentTask != null) {
				OpenWindow();
				if (currentTask.hasReward) {
					// Only the first entry of rewards is displayed, and the ad background is
					// hidden when there is a reward.
					Reward1.Setup(currentTask.rewards[0]);
					AdBG.SetActive(false);
				} else {
					Reward1.Setup(null); 
				}
				GameControl.game.PlayFantastic();
				gameObject.SetActive(true);
			}
		}
		
		public virtual void OnCloseWindow()
		{
			base.CloseWindow();
			gameObject.SetActive(false);
			// Runs after the window is hidden, so the next task loads with this window already
			// gone.
			GameControl.game.LoadCurrentTask();
		}

	}
}

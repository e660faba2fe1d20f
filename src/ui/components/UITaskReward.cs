/*
 * Shows one task reward's icon and description, and hides the whole row when the reward is null.
 */
using UnityEngine;
using UnityEngine.UI;
using meldenex.tasks.task;

namespace meldenex.ui.components
{
	public class UITaskReward : MonoBehaviour 
	{
		public Image icon;
		public TMPro.TextMeshProUGUI label;

		public void Setup(TaskEntry reward)
		{
			if (reward == null) {
				gameObject.SetActive (false);
				return;
			}

			icon.sprite = reward.icon;
			label.text = reward.description;

			gameObject.SetActive (true);
		}
	}
}

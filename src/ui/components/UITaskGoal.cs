/*
 * Shows one task goal's description, with a tick when the goal is done; a null goal hides the row
 * instead.
 */
using UnityEngine;
using UnityEngine.UI;
using meldenex.data;
using meldenex.tasks.task;

namespace meldenex.ui.components
{
	public class UITaskGoal : MonoBehaviour 
	{
		public GameObject tick;
		public Text label;

		public void Setup(TaskEntry goal)
		{
			if (goal == null) {
				gameObject.SetActive (false);
				return;
			}
			this.tick.SetActive(goal.done);
			label.text = goal.description;

			gameObject.SetActive (true);
		}
	}
}

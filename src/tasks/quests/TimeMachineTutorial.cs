/*
 * Completes this task when the time machine's confirm button is first pressed. Activate adds the
 * listener and Deactivate removes it. It uses no overlays or tutorial steps.
 */
using UnityEngine;
using meldenex.control;
using meldenex.data;
using meldenex.ui;
using meldenex.ui.overlays;
using DG.Tweening;
using TMPro;

namespace meldenex.tasks.quests
{
	public class TimeMachineTutorial : task.TaskBase
	{

		public TimeMachineTutorial(TaskControl control) : base(control)
		{
			title = "Hop on the Time Machine and use your Time Crystal to travel forward 1 hour into the future! Your production will be increased as if you've worked for 1 hour.";
			// Marked as a Task, not a Tutorial as the other quests are.
			type = TaskType.Task;
		}

		public override void Activate()
		{
			control.uiControl.timeMachine.confirm.onClick.AddListener(OnTimeTravel);
		}

		public override void Deactivate()
		{
			control.uiControl.timeMachine.confirm.onClick.RemoveListener(OnTimeTravel);
		}

		/// <summary>
		/// Called on the confirm click; Deactivate detaches it.
		/// </summary>
		void OnTimeTravel()
		{
			Complete();
		}
	}
}

/*
 * Keeps the task that is currently running. The constructor takes the shared services from
 * GameControl.game and creates the quest holder and the tutorial step holder. LoadCurrentTask
 * deactivates any previous task, logging an exception from that call instead of passing it on. It
 * then asks TutorialSteps for the current task and activates it. NextTask advances the step index
 * first and then reloads.
 */
using meldenex.control;
using meldenex.assets;
using meldenex.ui;
using meldenex.tasks.quests;
using meldenex.tasks.task;
using System;
using System.Collections.Generic;

namespace meldenex.tasks {
	public class TaskControl {
		
		public TaskUpdated taskUpdated;

		public TaskBase currentTask;

		public MetropolisQuests quests;

		internal TutorialSteps tutorialSteps;

		internal GameSparksControl gameSparks;
		internal UIGameControl uiControl;
		internal Values assets;

		public TaskControl() {

			gameSparks = GameControl.game.gameSparks;
			assets = GameControl.game.values;
			uiControl = GameControl.game.uiGame;

			quests = new MetropolisQuests(this);
			tutorialSteps = new TutorialSteps(this);

		}

		public void LogTaskStart (string name) {
			var data = new Dictionary<string, object>();
			data.Add ("Name", name);
			gameSparks.LogEvent("Task", data);
		}

		/// <summary>
		/// TutorialSteps.NextTask already builds the next task object, so GetCurrentTask inside
		/// LoadCurrentTask returns that object rather than building another.
		/// </summary>
		public void NextTask () {
			tutorialSteps.NextTask();
			LoadCurrentTask();
		}

		public void LoadCurrentTask() {
			try {
				if (currentTask != null) {
					currentTask.Deactivate();
					currentTask = null;
				}
			} catch(Exception e) {
				UnityEngine.Debug.LogError("Error in task deactivation.");
				UnityEngine.Debug.LogError(e.Message);
				UnityEngine.Debug.LogError(e.StackTrace);
			}
			// This runs even if deactivation threw, so a failing task cannot block the next one
			// from loading.
			currentTask = tutorialSteps.GetCurrentTask();
			if (currentTask != null) {
				currentTask.Activate();
			}
		}
			
		public delegate void TaskUpdated(TaskBase task);
	}
}

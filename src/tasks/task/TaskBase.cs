/*
 * The base task holds lists of goals and rewards. A task counts as done when every goal entry is
 * done, and CheckProgress then calls Complete. By default Complete reports the task through the
 * controller's taskUpdated callback. Activate and Deactivate do nothing here and are meant for
 * subclasses. TaskEntry holds one goal or reward and keeps a static pool of reusable entries that
 * are reset when reused.
 */
using meldenex.data;
using UnityEngine;
using System;
using System.Collections.Generic;

namespace meldenex.tasks.task {
	public class TaskBase {

		public string title;
		public TaskType type;
		public List<TaskEntry> goals;
		public List<TaskEntry> rewards;

		protected TaskControl control;
		
		public TaskBase(TaskControl control) {
			this.control = control;
			goals = new List<TaskEntry>();
			rewards = new List<TaskEntry>();
		}

		/// <summary>
		/// Null or empty goals count as done, so a task with no goals completes on its first
		/// CheckProgress.
		/// </summary>
		public bool done {
			get {
				if(goals != null) {
					for(int i = goals.Count - 1; i >= 0; i --) {
						if (!goals[i].done) {
							return false;
						}
					}
				}
				return true;
			}
		}

		public bool hasReward {
			get {
				return rewards != null && rewards.Count > 0;
			}
		}

		public virtual void Activate() {
		}

		public virtual void Deactivate() {

		}

		public virtual void CheckProgress() {
			if (done) {
				Complete();
			}
		}

		public virtual void Complete() {
			OnTaskUpdated();
		}

		/// <summary>
		/// Builds a new entry rather than taking one from the pool, and starts it as not done.
		/// </summary>
		public TaskEntry AddGoal(string description) {
			TaskEntry entry = new TaskEntry(TaskEntryType.Goal);
			entry.description = description;
			entry.done = false;
			goals.Add(entry);
			return entry;
		}

		public TaskEntry AddReward(Sprite icon, string description, TaskRewardType rewardType, long amount) {
			TaskEntry entry = new TaskEntry(TaskEntryType.Reward);
			entry.description = description;
			entry.icon = icon;
			entry.rewardType = rewardType;
			entry.amount = amount;
			rewards.Add(entry);
			return entry;
		}

		public void OnTaskUpdated() {
			control.taskUpdated(this);
		}
	}

	public class TaskEntry {
		public TaskEntryType type;
		public string description;
		public Sprite icon;
		public bool done;
		public TaskRewardType rewardType;
		public long amount;

		public TaskEntry(TaskEntryType type) {
			this.type = type;
		}

		/// <summary>
		/// Shared by all tasks. StoreEntry skips entries already in the pool, so the same entry
		/// cannot be handed out twice.
		/// </summary>
		static List<TaskEntry> _pool = new List<TaskEntry>();

		/// <summary>
		/// Takes the oldest pooled entry and resets every field to its default. If the pool is
		/// empty, it allocates a new entry.
		/// </summary>
		public static TaskEntry GetEntry(TaskEntryType type) {
			TaskEntry entry;
			if (_pool.Count > 0) {
				entry = _pool[0];
				_pool.RemoveAt(0);
				entry.type = type;
				entry.description = null;
				entry.icon = null;
				entry.done = false;
				entry.rewardType = default(TaskRewardType);
				entry.amount = 0;
			} else {
				entry = new TaskEntry(type);
			}
			return entry;
		}

		public static void StoreEntry(TaskEntry entry) {
			if (!_pool.Contains(entry)) {
				_pool.Add(entry);
			}
		}

	}
}

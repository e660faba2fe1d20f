/*
 * Fills in metropolis tasks and prices their rewards for a TaskControl. GetMetropolisTask creates
 * or reuses a task, sets its resource type and, for a real quest entry, a random quantity.
 * UpdateTaskRewards then sets cash and XP from that type and quantity, or zeroes both when the
 * type is NULL.
 */
using System;
using UnityEngine;
using meldenex.assets;
using meldenex.assets.values;
using meldenex.data;
using meldenex.industry;
using meldenex.tasks.task;

namespace meldenex.tasks
{
    public class MetropolisQuests
    {
        public TaskControl control;

        public MetropolisQuests(TaskControl control)
        {
            this.control = control;
        }

        public const int REWARDMULTIPLIER = 130;

        /// <summary>
        /// Reuses the caller's task through ref, creating one only when null. The resource type
        /// comes from taskType, not from entry; entry only decides whether title and quantity are
        /// reset. Range(2, 100) on ints yields 2 to 99, so with quantityMod 1.5 a roll of 50 gives
        /// 50*10*1.5 = 750.
        /// </summary>
        public MetropolisTask GetMetropolisTask(ref MetropolisTask task, float quantityMod, QuestEntry entry, ResourceType taskType = ResourceType.NULL)
        {
            if (task == null)
            {
                task = new MetropolisTask(control);
            }

            task.resourceType = taskType;
            
            if(entry.type != ResourceType.NULL)
            {
                task.title = entry.title;
                int startValue = UnityEngine.Random.Range(2, 100);
                task.quantity = (long)(startValue * 10 * quantityMod);
            }

            return task;
        }

        public void UpdateTaskRewards(MetropolisTask task, int level, double baseValue)
        {
            if (task.resourceType != ResourceType.NULL)
            {
                task.cashReward = CalculateReward(baseValue, task.resourceType, task.quantity);
                task.xpReward = CalculateXP(level);
            }
            else
            {
                task.cashReward = 0;
                task.xpReward = 0;
            }
        }

        /// <summary>
        /// Level is clamped to 1..350 before the multiplier is computed.
        /// </summary>
        public double CalculateXP(int level)
        {
            if (level <= 0)
            {
                level = 1;
            }
            else if (level > 350)
            {
                level = 350;
            }
            return Values.CalculateMultiplier(1.11f, 60, level);
        }

        public double CalculateReward(double baseValue, ResourceType type, long quantity)
        {
            // e.g. baseValue 2 with quantity 750 gives 2*750*130 = 195000.
            return baseValue * quantity * REWARDMULTIPLIER;
        }


    }
}

using meldenex.control;
using meldenex.data;
using meldenex.industry;
using meldenex.tasks.task;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class TaskTests
    {
        [Fact]
        public void TasksToggleShowsTheCurrentTask()
        {
            var game = Play.Start();
            Assert.False(game.uiGame.TasksControl.activeSelf);
            Play.Click(game.uiGame.taskOverlays.Tutorial.Skip);

            var tasks = game.uiGame.tasks;
            Assert.False(game.uiGame.TasksControl.activeSelf); // hidden while the tutorial runs
            Assert.True(tasks.gameObject.activeSelf);
            Assert.Equal(game.taskControl.currentTask.title, tasks.Description.text);
            Play.Click(tasks.Close);
            Assert.False(tasks.gameObject.activeSelf);
            tasks.ToggleTasks.onClick.Invoke();
            Assert.True(tasks.gameObject.activeSelf);
            Assert.Equal("Cities can help you earn Coins faster. Select the City to continue!", tasks.Description.text);
            tasks.ToggleTasks.onClick.Invoke();
            Assert.False(tasks.gameObject.activeSelf);
        }

        [Theory]
        [InlineData(1, true)]
        [InlineData(0, false)]
        public void AFinishedAreaTaskPaysItsReward(int keys, bool unlocked)
        {
            var game = Play.Start();
            Play.Click(game.uiGame.taskOverlays.Tutorial.Skip);
            var task = new MapTask(MapTaskType.AreaUnlock, game.taskControl);
            task.AddReward(null, "Coins", TaskRewardType.Gold, 5000);
            game.taskControl.currentTask = task;
            game.map.keys = keys;
            double cash = game.map.cash;

            Play.Tap(Play.FindTile(t => t.building is UnlockBuilding));
            Assert.True(game.uiGame.controls.unlock.gameObject.activeInHierarchy);
            Assert.Equal(unlocked, game.uiGame.controls.unlock.unlock.gameObject.activeInHierarchy);
            game.uiGame.controls.unlock.unlock.onClick.Invoke();
            Play.Run(0.2f);

            Assert.Equal(unlocked ? cash + 5000 : cash, (double)game.map.cash, 0);
            Assert.Equal(unlocked, game.taskControl.currentTask != task);
            Assert.Equal(0, (int)game.map.keys);
        }
    }
}

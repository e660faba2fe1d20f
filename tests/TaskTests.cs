using meldenex.control;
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
    }
}

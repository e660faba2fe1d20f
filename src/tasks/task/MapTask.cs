/*
 * A task tagged with a map task type. Completing it only raises the controller's task-updated
 * callback.
 */
using meldenex.data;

namespace meldenex.tasks.task {
	public class MapTask : TaskBase {

		public MapTaskType taskMapType;

		public MapTask (MapTaskType taskMapType, TaskControl control) : base (control) {
			this.taskMapType = taskMapType;
			type = TaskType.Map;
		}

		public override void Complete () {
			OnTaskUpdated();
		}
	}
}

/*
 * A metropolis task that carries a resource, a quantity, an XP and cash reward, and a metropolis.
 * The constructor leaves all of them at their defaults. Complete only notifies the controller.
 */
using meldenex.data;
using meldenex.industry;

namespace meldenex.tasks.task {
	public class MetropolisTask : TaskBase {

		public ResourceType resourceType;
		public long quantity;

		public double xpReward;
		public double cashReward;
		public Metropolis metropolis;

		public MetropolisTask (TaskControl control) : base (control) {
			this.type = TaskType.Metropolis;
		}

		public override void Complete() {
			OnTaskUpdated();
		}
	}
}

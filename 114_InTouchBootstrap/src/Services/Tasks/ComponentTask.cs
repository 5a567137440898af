/*
 * Pairs a setup task with the share of its parent's total progress that it accounts for. A sole
 * child is given 100.
 */
namespace InTouch.Bootstrap.Services.Tasks
{
    public class ComponentTask
    {
        public int PercentageOfTotal { get; }
        public ISetupTask ExecutingTask { get; }

        public ComponentTask(int percentageOfTotal,ISetupTask executingTask)
        {
            PercentageOfTotal = percentageOfTotal;
            ExecutingTask = executingTask;
        }
    }
}

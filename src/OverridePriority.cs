/*
 * Implements a Behavior Designer decorator that reports newPriorityValue as its priority instead
 * of the child's and returns the child's last status. After the child fails it won't run it again
 * until OnEnd resets the stored status to Inactive.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

public class OverridePriority : Decorator
{
    [Tooltip("New priority value override child's priority")]
    public SharedFloat newPriorityValue;

    private TaskStatus executionStatus = TaskStatus.Inactive;

    public override bool CanExecute()
    {
        return executionStatus != TaskStatus.Failure;
    }

    public override TaskStatus OverrideStatus(TaskStatus status)
    {
        return executionStatus;
    }

    public override void OnChildExecuted(TaskStatus childStatus)
    {
        executionStatus = childStatus;
    }

    public override float GetPriority()
    {
        return newPriorityValue.Value;
    }

    public override void OnEnd()
    {
        executionStatus = TaskStatus.Inactive;
    }
}

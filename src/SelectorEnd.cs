/*
 * Behavior Designer action that does nothing and succeeds on its first update.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

public class SelectorEnd : Action
{
    public override void OnStart()
    {
    }

    public override TaskStatus OnUpdate()
    {
        return TaskStatus.Success;
    }
}

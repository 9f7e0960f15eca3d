/*
 * Behavior-tree action that writes either the fixed value or a random symbol into a shared
 * variable, then succeeds at once.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using IALogic;
using Tooltip = BehaviorDesigner.Runtime.Tasks.TooltipAttribute;

[TaskCategory("UJKP/Symbol")]
public class SetSharedSymbol : Action
{
    [Tooltip("Symbol to set")]
    public SharedIASymbol symbol;

    [Tooltip("Symbol's value")]
    public Symbol.SymbolType value;
    public bool randomValue;

    private System.Random rnd = new System.Random();

    public override void OnStart()
    {

        if (randomValue)
        {
            // System.Random.Next excludes its upper bound, hence the +1 so that Scissors can be
            // drawn.
            symbol.SetValue(new IASymbol((Symbol.SymbolType)rnd.Next((int)Symbol.SymbolType.Rock, (int)Symbol.SymbolType.Scissors + 1)));
        }
        else
        {
            symbol.SetValue(new IASymbol(value));
        }
    }

    public override TaskStatus OnUpdate()
    {
        return TaskStatus.Success;
    }
}

/*
 * Behavior-tree action that derives the symbol to play from the opponent's shared symbol and the
 * wanted fight type, then succeeds at once.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using IALogic;
using Tooltip = BehaviorDesigner.Runtime.Tasks.TooltipAttribute;

[TaskCategory("UJKP/Symbol")]
public class SetSymbolState : Action
{
    [Tooltip("Opponent symbol")]
    [SharedRequired]
    public SharedIASymbol opponentSymbol;

    [Tooltip("Symbol to set")]
    [SharedRequired]
    public SharedIASymbol playedSymbol;
    public SymbolFight.FightType symbolType;

    public override void OnStart()
    {
        // Benefit stores the opponent symbol's GetBenefit result, Disadvantage its GetDisadvantage
        // result and Draw the same symbol. Any other type leaves playedSymbol unchanged.
        switch (symbolType)
        {
            case SymbolFight.FightType.Benefit:
                playedSymbol.SetValue(new IASymbol(opponentSymbol.Value.symbol.GetBenefit()));
                break;
            case SymbolFight.FightType.Disadvantage:
                playedSymbol.SetValue(new IASymbol(opponentSymbol.Value.symbol.GetDisadvantage()));
                break;
            case SymbolFight.FightType.Draw:
                playedSymbol.SetValue(new IASymbol(opponentSymbol.Value.symbol));
                break;
        }
    }

    public override TaskStatus OnUpdate()
    {
        return TaskStatus.Success;
    }
}

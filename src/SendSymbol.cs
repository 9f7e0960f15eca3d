/*
 * Behavior-tree action that hands the chosen symbol and jinrai either to the main bot or over the
 * Photon network, then succeeds at once. A missing jinrai value is first replaced by a default
 * IASymbol, so both calls receive a value.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using IALogic;
using Tooltip = BehaviorDesigner.Runtime.Tasks.TooltipAttribute;

[TaskCategory("UJKP/Symbol")]
public class SendSymbol : Action
{
    [Tooltip("Symbol to send")]
    public SharedIASymbol symbol;

    [Tooltip("Jinrai to send")]
    public SharedIASymbol jinrai;
    public bool mainBot;

    public override void OnStart()
    {
        if (jinrai.Value == null)
            jinrai.SetValue(new IASymbol());

        if (mainBot)
        {
            IALogic.MainBot.ChooseSymbol(symbol.Value.symbol, jinrai.Value.symbol);
        }
        else
        {
            PhotonGameNetwork.instance.SendSymbol(symbol.Value.symbol, jinrai.Value.symbol, true);
        }
    }

    public override TaskStatus OnUpdate()
    {
        return TaskStatus.Success;
    }
}

/*
 * Menu state that selects the BattlePoint resource on entry and does nothing on update or exit.
 */
using UnityEngine;

public class GamblingMachineHolder : MenuHolder
{

    protected override void OnEnter()
    {
        RessourcesMgr.SelectResource(RessourcesDisplay.RessourceType.BattlePoint);
    }

    protected override void OnUpdate()
    {

    }

    protected override void OnExit()
    {

    }
}

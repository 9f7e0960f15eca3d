/*
 * Main menu state: on entry it selects the BattlePoint resource and refreshes the notification
 * badges, and on exit it halts any island drift still under way.
 */
using UnityEngine;

public class MainMenuHolder : MenuHolder
{
    [Space(10f)]
    public MainMenuIslandsMovement islandsMovement;
    public MainMenuNotificationManager notificationManager;

    protected override void OnEnter()
    {
        RessourcesMgr.SelectResource(RessourcesDisplay.RessourceType.BattlePoint);
        notificationManager.Refresh();
    }

    protected override void OnUpdate()
    {
        
    }

    protected override void OnExit()
    {
        islandsMovement.StopMovement();
    }
}

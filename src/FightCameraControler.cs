using UnityEngine;

public class FightCameraControler : MonoBehaviour, IEventCaller {
    public Transform customTarget;
    public Player player;

    /// <summary>
    /// Switches the active FightCamera target to custom transform.
    /// </summary>
    public void SwitchTarget() {
        // Falls back to this object's own transform when no custom target is assigned, so the
        // camera always gets a non-null target.
        FightCamera.instance.SetCustomTarget(player, customTarget != null ? customTarget : transform);
    }

    /// <summary>
    /// Restores the Camera to the players target.
    /// </summary>
    public void RestoreTarget() {
        FightCamera.instance.RestoreCustomTarget(player);
    }

    /// <summary>
    /// Event Invokation.
    /// </summary>
    /// <param name="argument">Switch or Restore</param>
    public void EventImplementation(string argument = null) {
        // Only the exact strings "Switch" and "Restore" act; any other argument, including null,
        // does nothing.
        if (argument == "Switch") {
            SwitchTarget();
        } else if (argument == "Restore") {
            RestoreTarget();
        }
    }
}

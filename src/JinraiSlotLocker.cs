// Missing game type, written from its callers: the lock over one of a spirit's three jinrai slots, opened by the player's level.
using UnityEngine;

public class JinraiSlotLocker : MonoBehaviour
{
    // Player level from which the slot can hold a jinrai.
    public int requiredLevel = 1;
    public GameObject lockObject;

    public bool IsLock { get; private set; }

    public void Init()
    {
        int level = 1;
        if (GameManager.instance != null && GameManager.instance.playerProfil != null && GameManager.instance.playerProfil.user != null && GameManager.instance.playerProfil.user.level != null)
            level = GameManager.instance.playerProfil.user.level.Level;
        IsLock = level < requiredLevel;
        if (lockObject != null)
            lockObject.SetActive(IsLock);
    }
}

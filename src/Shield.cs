// Missing game type, written from its callers: a defence jinrai's shield particle; it goes away when its
// player's defence ends (LifeFighter.defenseEnded).
using UnityEngine;

public class Shield : MonoBehaviour
{
    private LifeFighter _lifeFighter;

    public void SetPlayer(Player player)
    {
        Release();
        _lifeFighter = FighterManager.instance.Fighters[(int)player].LifeFighter;
        _lifeFighter.defenseEnded += OnDefenseEnded;
    }

    void OnDefenseEnded()
    {
        Release();
        gameObject.SetActive(false);
    }

    void Release()
    {
        if (_lifeFighter != null)
            _lifeFighter.defenseEnded -= OnDefenseEnded;
        _lifeFighter = null;
    }

    void OnDestroy()
    {
        Release();
    }
}

// Missing game type, written from its callers (template: ReactPanelAnimation): the panel where the local player
// picks his symbol and jinrai for the next fight slot. Its IHandicap fields are swapped by the handicaps
// (SwitchSymbol: the symbol pressed may change; UnlockSymbol: a symbol gets locked).
using System;
using UnityEngine;

public class SymbolPanelAnimation : Handicapable
{
    public static SymbolPanelAnimation instance;

    //handicaps

    public IHandicap switchSymbol = null;
    public IHandicap unlockSymbol = null;

    //references

    [Serializable]
    public struct SymbolObjects
    {
        public Animator animator;
    }
    // Rock, Paper, Scissors.
    public SymbolObjects[] symbolObjects = new SymbolObjects[3];

    public CanvasGroup panelCanvas;
    public Animator symbolPanelAnimator;

    public event Action<Symbol.SymbolType> SymbolLocked;
    public event Action<Symbol.SymbolType> JinraiLocked;
    public event Action SymbolDisplayed;

    private Symbol.SymbolType _lastChoosenSymbol = Symbol.SymbolType.None;

    public Symbol.SymbolType LastChoosenSymbol
    {
        get { return _lastChoosenSymbol; }
    }

    public override void Awake()
    {
        instance = this;
        // The panel's three symbol buttons (a scene sets them; a bare panel gets blank ones).
        for (int i = 0; i < symbolObjects.Length; i++)
        {
            if (symbolObjects[i].animator == null)
            {
                GameObject button = new GameObject(((Symbol.SymbolType)(i + 1)).ToString());
                button.transform.SetParent(transform, false);
                symbolObjects[i].animator = button.AddComponent<Animator>();
            }
        }
        switchSymbol = new SwitchSymbolNormal();
        unlockSymbol = new UnlockSymbolNormal();
        base.Awake();
    }

    public void Show()
    {
        unlockSymbol.Execute(null, this);
        symbolPanelAnimator.SetTrigger("Show");
        panelCanvas.blocksRaycasts = true;
        Displayed();
    }

    // End of the panel's Show animation: the choice of the slot opens.
    public void Displayed()
    {
        if (FightSystem.instance != null)
            FightSystem.instance.StartFilling();
        if (SymbolDisplayed != null)
            SymbolDisplayed();
    }

    public void Hide()
    {
        symbolPanelAnimator.SetTrigger("Hide");
        panelCanvas.blocksRaycasts = false;
    }

    // For the panel's buttons (name of a Symbol.SymbolType).
    public void LockSymbol(string symbolName)
    {
        LockSymbol((Symbol.SymbolType)Enum.Parse(typeof(Symbol.SymbolType), symbolName), true);
    }

    /// Locks the symbol of the slot; pressed: chosen on the panel (the switch handicap may change it),
    /// otherwise set by the fight (the last symbol played when the player chose none).
    public void LockSymbol(Symbol.SymbolType symbol, bool pressed)
    {
        if (pressed)
        {
            if (!panelCanvas.blocksRaycasts)
                return;
            symbol = (Symbol.SymbolType)(int)switchSymbol.Execute(new object[] { (int)symbol }, this)[0];
            for (int i = 0; i < symbolObjects.Length; i++)
            {
                if (symbolObjects[i].animator != null)
                    symbolObjects[i].animator.SetTrigger(i == (int)symbol - 1 ? "Pressed" : "Disabled");
            }
        }

        _lastChoosenSymbol = symbol;

        if (SymbolLocked != null)
            SymbolLocked(symbol);
    }

    // For the panel's jinrai buttons (name of the jinrai slot's Symbol.SymbolType).
    public void LockJinrai(string slotName)
    {
        LockJinrai((Symbol.SymbolType)Enum.Parse(typeof(Symbol.SymbolType), slotName));
    }

    /// Locks the jinrai of a slot (Rock, Paper, Scissors = jinrai 1, 2, 3) when the player has the doki it costs.
    public void LockJinrai(Symbol.SymbolType slot)
    {
        if (slot == Symbol.SymbolType.None || PhotonGameNetwork.instance == null || PhotonGameNetwork.instance.FighterInfo == null)
            return;

        FighterInfo info = PhotonGameNetwork.instance.FighterInfo;
        UserJinRai userJinrai = slot == Symbol.SymbolType.Rock ? info.jinrai1 : slot == Symbol.SymbolType.Paper ? info.jinrai2 : info.jinrai3;
        JinRai jinrai = userJinrai != null ? GameManager.instance.JinraisItems.GetFromId(userJinrai.jinRaiId) : null;
        if (jinrai == null)
            return;

        Fighter fighter = FighterManager.instance.Fighters[(int)Player.Player1];
        if (fighter.DokiManager.DokiPoint < jinrai.dokiCost * GameManager.instance.statsManager.GetModifiedDokiCost(Player.Player1, jinrai.typeId))
            return;

        if (JinraiLocked != null)
            JinraiLocked(slot);
    }

    void OnDestroy()
    {
        instance = null;
    }
}

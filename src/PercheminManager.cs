/*
 * Drives the scroll that shows a chosen symbol. PlaceSymbol hands the symbol to a swappable
 * display handicap and lights at most one particle object by category, and Show and Hide fire
 * Animator triggers. SetFightSymbolAnimation writes the fight-result state to the symbol animator
 * held in _lastSymbolAnimator. Start creates the display strategy and caches the Animator, so it
 * must run before PlaceSymbol, Show or Hide, and _lastSymbolAnimator must be set elsewhere before
 * a result arrives.
 */
using System.Collections.Generic;
using UnityEngine;

// ReSharper disable once CheckNamespace
public class PercheminManager : Handicapable
{
	public IHandicap _displaySymbol;
	public Player percheminPlayer;

	public SpriteRenderer middleSheetA;

	public SpriteRenderer rock;
	public SpriteRenderer paper;
	public SpriteRenderer scissors;
	public SpriteRenderer unknow;

	public GameObject atkParticule;
	public GameObject defParticule;
	public GameObject magParticule;
	
	private Animator _percheminAnimator;
	internal SymbolAnimation _lastSymbolAnimator;

	public ReactPanelAnimation reactPanel;

	// Use this for initialization
	void Start () {
		_percheminAnimator = GetComponent<Animator>();
        
		_displaySymbol = new DisplaySymbolNormal();
	}

	public void PlaceSymbol(Symbol.SymbolType symbol, JinRaiCategory jinraiType = JinRaiCategory.None)
	{
		_displaySymbol.Execute(new object[] { symbol }, this);

		// All three particles are switched off first so that only the one matching jinraiType
		// stays on. None leaves them all off.
		atkParticule.SetActive(false);
		defParticule.SetActive(false);
		magParticule.SetActive(false);

		switch (jinraiType)
		{
			case JinRaiCategory.Attack: atkParticule.SetActive(true); break;
			case JinRaiCategory.Defense: defParticule.SetActive(true); break;
			case JinRaiCategory.Magic: magParticule.SetActive(true); break;
		}

    }

	public void Show()
	{
		_percheminAnimator.SetTrigger("Show");
	}
	
	public void Hide()
	{
		_percheminAnimator.SetTrigger("Hide");
	}

	public void Displayed()
	{
	}

	/// <summary>
	/// Returns the object's own renderer alone when it has one. Otherwise it returns one entry per
	/// direct child, with null for any child that has no SpriteRenderer.
	/// </summary>
	private SpriteRenderer[] GetSpriteRenderers(GameObject particule)
	{
		SpriteRenderer sp = particule.GetComponent<SpriteRenderer>();
		if (sp != null) return new []{sp};
		List<SpriteRenderer> res = new List<SpriteRenderer>();
		for (int t = 0; t < particule.transform.childCount; t++)
		{
			res.Add(particule.transform.GetChild(t).GetComponent<SpriteRenderer>());
		}
		return res.ToArray();
	}

	public void SetFightSymbolAnimation(SymbolFight fight, Player player, bool trueDraw)
	{
		// Clearing the last state makes SymbolAnimation fire its trigger again, even if the new
		// state equals the old one.
		_lastSymbolAnimator.ResetLastState();
		// In each case the first assignment runs for any player but Player1, and the second runs
		// for any player but Player2. For Player1 only the second applies (Loose after a
		// successful Benefit), and for Player2 only the first applies (AtkOk). When both run, the
		// second one wins.
		switch (fight.fightType)
		{
			case SymbolFight.FightType.Benefit:
				if (fight.fightSuccess)
				{
					if (player != Player.Player1)
						_lastSymbolAnimator.state = SymbolAnimation.State.AtkOk;
					if (player != Player.Player2)
						_lastSymbolAnimator.state = SymbolAnimation.State.Loose;
				}
				else
				{
					if (player != Player.Player1)
						_lastSymbolAnimator.state = SymbolAnimation.State.AtkNok;
					if (player != Player.Player2)
						_lastSymbolAnimator.state = SymbolAnimation.State.Mock;
				}
				break;
			case SymbolFight.FightType.Disadvantage:
				if (fight.fightSuccess)
				{
					if (player != Player.Player1)
						_lastSymbolAnimator.state = SymbolAnimation.State.DefOk;
					if (player != Player.Player2)
						_lastSymbolAnimator.state = SymbolAnimation.State.Loose;
				}
				else
				{
					if (player != Player.Player1)
						_lastSymbolAnimator.state = SymbolAnimation.State.DefNok;
					if (player != Player.Player2)
						_lastSymbolAnimator.state = SymbolAnimation.State.Mock;
				}
				break;
			case SymbolFight.FightType.Draw:
				if (fight.fightSuccess)
				{
					if (player != Player.Player1)
						_lastSymbolAnimator.state = SymbolAnimation.State.EqOk;
					if (player != Player.Player2)
						_lastSymbolAnimator.state = SymbolAnimation.State.Loose;
				}
				else if (trueDraw)
				{
					// On a true draw both branches give EqNok, so the player passed does not
					// change the result.
					if (player != Player.Player1)
						_lastSymbolAnimator.state = SymbolAnimation.State.EqNok;
					if (player != Player.Player2)
						_lastSymbolAnimator.state = SymbolAnimation.State.EqNok;
				}
				else
				{
					if (player != Player.Player1)
						_lastSymbolAnimator.state = SymbolAnimation.State.EqNok;
					if (player != Player.Player2)
						_lastSymbolAnimator.state = SymbolAnimation.State.Mock;
				}
				break;
		}
	}

	public void LaunchFighterAnimation()
	{
		// Particles are cleared before the spirit animations start for this scroll's player.
		atkParticule.SetActive(false);
		defParticule.SetActive(false);
		magParticule.SetActive(false);

		FightInterpretor.instance.SendSpiritAnimations(percheminPlayer);
	}
}

/*
 * Shows the symbol passed to Execute on a PercheminManager. It first hides all four symbol
 * objects, then activates the one matching parameters[0] and keeps that object's SymbolAnimation
 * as the manager's _lastSymbolAnimator.
 */
using UnityEngine;

public class DisplaySymbolNormal : IHandicap
{
    public DisplaySymbolNormal()
    {

    }

    public bool Init(string[] parameters, int duration, Player player)
    {
        return true;
    }

    public object[] Execute(object[] parameters, Handicapable currentObject)
    {
        ((PercheminManager)currentObject).rock.gameObject.SetActive(false);
        ((PercheminManager)currentObject).paper.gameObject.SetActive(false);
        ((PercheminManager)currentObject).scissors.gameObject.SetActive(false);
        ((PercheminManager)currentObject).unknow.gameObject.SetActive(false);

        // parameters[0] arrives boxed as an int and is cast to SymbolType; any value other than
        // Rock, Paper or Scissors leaves all four objects hidden and _lastSymbolAnimator
        // unchanged.
        switch ((Symbol.SymbolType)(int)parameters[0])
        {
            case Symbol.SymbolType.Rock:
                ((PercheminManager)currentObject).rock.gameObject.SetActive(true);
                ((PercheminManager)currentObject)._lastSymbolAnimator = ((PercheminManager)currentObject).rock.GetComponent<SymbolAnimation>();
                break;

            case Symbol.SymbolType.Paper:
                ((PercheminManager)currentObject).paper.gameObject.SetActive(true);
                ((PercheminManager)currentObject)._lastSymbolAnimator = ((PercheminManager)currentObject).paper.GetComponent<SymbolAnimation>();
                break;

            case Symbol.SymbolType.Scissors:
                ((PercheminManager)currentObject).scissors.gameObject.SetActive(true);
                ((PercheminManager)currentObject)._lastSymbolAnimator = ((PercheminManager)currentObject).scissors.GetComponent<SymbolAnimation>();
                break;
        }

        return null;
    }

    public string GetDescription()
    {
        return string.Empty;
    }
}

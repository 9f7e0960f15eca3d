/*
 * Handicap that hides a PercheminManager's symbol behind the unknown icon when that manager
 * belongs to Player2 and the player recorded for this handicap is Player1. In every other case it
 * shows the symbol normally and puts a new DisplaySymbolNormal into the manager's _displaySymbol.
 */
using UnityEngine;

public class DisplaySymbolHandicap : IHandicap
{
    DisplaySymbolNormal normalBehaviour;
    int _duration;

    public DisplaySymbolHandicap()
    {
        normalBehaviour = new DisplaySymbolNormal();
    }

    public bool Init(string[] parameters, int duration, Player player)
    {
        _duration = duration;

        return true;
    }

    public object[] Execute(object[] parameters, Handicapable currentObject)
    {
        Player lastPlayerHandicap;

        // The lookup is by the handicap's class name as recorded by Handicapable; with no entry,
        // the default Player is compared.
        currentObject.GetLastPlayerHandicap("DisplaySymbolHandicap", out lastPlayerHandicap);

        if (((PercheminManager)currentObject).percheminPlayer == Player.Player2 && lastPlayerHandicap == Player.Player1)
        {
            ((PercheminManager)currentObject).rock.gameObject.SetActive(false);
            ((PercheminManager)currentObject).paper.gameObject.SetActive(false);
            ((PercheminManager)currentObject).scissors.gameObject.SetActive(false);
            ((PercheminManager)currentObject).unknow.gameObject.SetActive(true);
        }
        else
        {
            // Replacing _displaySymbol means later displays on this manager take the normal path.
            normalBehaviour.Execute(parameters, currentObject);

            ((PercheminManager)currentObject)._displaySymbol = new DisplaySymbolNormal();
        }


        return null;
    }

    public string GetDescription()
    {
        string description = TranslationManager.GetTranslationStatic("DisplaySymbolHandicap", "HandicapDescription");

        return description;
    }
}

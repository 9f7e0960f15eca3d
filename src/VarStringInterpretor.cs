/*
 * Fills %name% placeholders in a display string with values for the given object. For a JinRai,
 * each own-stat and opponent-stat token is replaced with the matching field of the modifier for
 * the given level, formatted by ToSpaceString, and handicap parameters are handed to the JinRai
 * itself. For any other object except UserEquipment, including null, only the player name and line
 * break tokens are replaced, and a UserEquipment string comes back unchanged. String.Replace is
 * literal and case-sensitive, so a token spelled any other way stays in the text.
 */
using UnityEngine;

public static class VarStringInterpretor
{
    /// <summary>
    /// level defaults to -1 and is passed unchanged to every JinRai lookup.
    /// </summary>
    public static string Convert(string value, object obj = null, int level = -1)
    {
        if (obj is JinRai)
        {
            var jin = (JinRai)obj;

            // The equipment stats feed only the power range.
            StatModifier mod = jin.GetFinalEquipmentStats();
            var finalPower = jin.GetJinRaiFinalPower(level, mod);
            // %power% becomes a range built from the first two values of the final power, written
            // as "[first - second]".
            value = value.Replace("%power%", "[" + finalPower[0].ToSpaceString() + " - " + finalPower[1].ToSpaceString() + "]");
            // Each own-stat token re-reads GetStatModifier(level) and takes one of its fields.
            value = value.Replace("%healthMod%", jin.GetStatModifier(level).healthModifier.ToSpaceString());
            value = value.Replace("%curHealthMod%", jin.GetStatModifier(level).curHealthModifier.ToSpaceString());
            value = value.Replace("%percentCurHealthMod%", jin.GetStatModifier(level).percentCurHealthModifier.ToSpaceString());
            value = value.Replace("%atkMod%", jin.GetStatModifier(level).atkModifier.ToSpaceString());
            value = value.Replace("%percentAtkMod%", jin.GetStatModifier(level).percentAtkModifier.ToSpaceString());
            value = value.Replace("%defMod%", jin.GetStatModifier(level).defModifier.ToSpaceString());
            value = value.Replace("%percentDefMod%", jin.GetStatModifier(level).percentDefModifier.ToSpaceString());
            value = value.Replace("%dokiLvlMod%", jin.GetStatModifier(level).dokiLvlModifier.ToSpaceString());
            value = value.Replace("%dokiGenMod%", jin.GetStatModifier(level).dokiGenModifier.ToSpaceString());
            value = value.Replace("%percentDokiGenMod%", jin.GetStatModifier(level).percentDokiGenModifier.ToSpaceString());
            value = value.Replace("%dokiAtkCostMod%", jin.GetStatModifier(level).dokiAtkCostModifier.ToSpaceString());
            value = value.Replace("%dokiDefCostMod%", jin.GetStatModifier(level).dokiDefCostModifier.ToSpaceString());
            value = value.Replace("%dokiMagCostMod%", jin.GetStatModifier(level).dokiMagCostModifier.ToSpaceString());
            value = value.Replace("%jinraiAtkPowMod%", jin.GetStatModifier(level).jinraiAtkPowerModifier.ToSpaceString());
            value = value.Replace("%jinraiDefPowMod%", jin.GetStatModifier(level).jinraiDefPowerModifier.ToSpaceString());
            value = value.Replace("%jinraiMagPowMod%", jin.GetStatModifier(level).jinraiMagPowerModifier.ToSpaceString());
            value = value.Replace("%rockResMod%", jin.GetStatModifier(level).rockRes.ToSpaceString());
            value = value.Replace("%paperResMod%", jin.GetStatModifier(level).paperRes.ToSpaceString());
            value = value.Replace("%scissorsResMod%", jin.GetStatModifier(level).scissorsRes.ToSpaceString());
            // For an instant modifier the turn count is fightSlotEnd itself; otherwise it is end
            // minus start, so slots 2 to 5 give 3.
            value = value.Replace("%turnMod%", (jin.GetStatModifier(level).Instant) ? jin.GetStatModifier(level).fightSlotEnd.ToSpaceString() : (jin.GetStatModifier(level).fightSlotEnd - jin.GetStatModifier(level).fightSlotStart).ToSpaceString());
            // Filled from GetHandicapDuration(level).
            value = value.Replace("%handicapTurnMod%", jin.GetHandicapDuration(level).ToSpaceString());

            // Handicap parameter tokens are replaced by the JinRai, after the own-stat tokens and
            // before the opponent ones.
            value = jin.ReplaceHandicapParamMod(value, level);

            // Opponent tokens mirror the own-stat ones but read from
            // GetOpponentStatModifier(level).
            value = value.Replace("%oppHealthMod%", jin.GetOpponentStatModifier(level).healthModifier.ToSpaceString());
            value = value.Replace("%oppCurHealthMod%", jin.GetOpponentStatModifier(level).curHealthModifier.ToSpaceString());
            value = value.Replace("%oppPercentCurHealthMod%", jin.GetOpponentStatModifier(level).percentCurHealthModifier.ToSpaceString());
            value = value.Replace("%oppAtkMod%", jin.GetOpponentStatModifier(level).atkModifier.ToSpaceString());
            value = value.Replace("%oppPercentAtkMod%", jin.GetOpponentStatModifier(level).percentAtkModifier.ToSpaceString());
            value = value.Replace("%oppDefMod%", jin.GetOpponentStatModifier(level).defModifier.ToSpaceString());
            value = value.Replace("%oppPercentDefMod%", jin.GetOpponentStatModifier(level).percentDefModifier.ToSpaceString());
            value = value.Replace("%oppDokiLvlMod%", jin.GetOpponentStatModifier(level).dokiLvlModifier.ToSpaceString());
            value = value.Replace("%oppDokiGenMod%", jin.GetOpponentStatModifier(level).dokiGenModifier.ToSpaceString());
            value = value.Replace("%oppPercentDokiGenMod%", jin.GetOpponentStatModifier(level).percentDokiGenModifier.ToSpaceString());
            value = value.Replace("%oppDokiAtkCostMod%", jin.GetOpponentStatModifier(level).dokiAtkCostModifier.ToSpaceString());
            value = value.Replace("%oppDokiDefCostMod%", jin.GetOpponentStatModifier(level).dokiDefCostModifier.ToSpaceString());
            value = value.Replace("%oppDokiMagCostMod%", jin.GetOpponentStatModifier(level).dokiMagCostModifier.ToSpaceString());
            value = value.Replace("%oppJinraiAtkPowMod%", jin.GetOpponentStatModifier(level).jinraiAtkPowerModifier.ToSpaceString());
            value = value.Replace("%oppJinraiDefPowMod%", jin.GetOpponentStatModifier(level).jinraiDefPowerModifier.ToSpaceString());
            value = value.Replace("%oppJinraiMagPowMod%", jin.GetOpponentStatModifier(level).jinraiMagPowerModifier.ToSpaceString());
            value = value.Replace("%oppRockResMod%", jin.GetOpponentStatModifier(level).rockRes.ToSpaceString());
            value = value.Replace("%oppPaperResMod%", jin.GetOpponentStatModifier(level).paperRes.ToSpaceString());
            value = value.Replace("%oppScissorsResMod%", jin.GetOpponentStatModifier(level).scissorsRes.ToSpaceString());
            // Same instant rule as %turnMod%, applied to the opponent modifier.
            value = value.Replace("%oppTurnMod%", (jin.GetOpponentStatModifier(level).Instant) ? jin.GetOpponentStatModifier(level).fightSlotEnd.ToSpaceString() : (jin.GetOpponentStatModifier(level).fightSlotEnd - jin.GetOpponentStatModifier(level).fightSlotStart).ToSpaceString());
            // Also filled from GetHandicapDuration(level).
            value = value.Replace("%oppHandicapTurnMod%", jin.GetHandicapDuration(level).ToSpaceString());            

        }
        else if (!(obj is UserEquipment))
        {
            // Reads the user name from the GameManager singleton's profile; JinRai strings skip
            // this branch, so %playerName% stays in them.
            value = value.Replace("%playerName%", GameManager.instance.playerProfil.user.userName);
            // %endline% becomes the platform's line break.
            value = value.Replace("%endline%", System.Environment.NewLine);
        }
        // The input comes back with the replacements applied; a string without tokens is returned
        // unchanged.
        return value;
    }
}

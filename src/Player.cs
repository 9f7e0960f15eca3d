// Missing game type, written from its callers: the two fighters of a fight (cast to int as the fighter index).
// P1 and First are older spellings of Player1 (ObjectPooler, SpiritsJinRai); they are declared after it so ToString() gives "Player1".
public enum Player
{
    Player1 = 0,
    Player2 = 1,
    P1 = Player1,
    First = Player1
}

public static class PlayerExtension
{
    /// The other fighter.
    public static Player GetAdversary(this Player player)
    {
        return player == Player.Player1 ? Player.Player2 : Player.Player1;
    }
}

/*
 * Shows the game mode's arena by copying the three sprites of the matching ArenaPlanes entry onto
 * the arena, foreground and background renderers. Start does this unless the mode reports -1.
 */
using UnityEngine;

public class ArenaDisplayer : MonoBehaviour
{
    public ArenasPlanes arenaPlanes;

    [Header("Planes")]
    public SpriteRenderer arenaImg;

    public SpriteRenderer foregroundImg;

    public SpriteRenderer backgroundImg;

    private void Start()
    {
        int arenaID = GameMode.GetArenaID();

        if (arenaID != -1)
            DisplayArena(arenaID);
    }

    public void DisplayArena(int arenaID)
    {
        // When no entry matches, the result is null and the renderers keep their current sprites.
        ArenaPlanes arenaPlanes = this.arenaPlanes.GetFromId(arenaID);

        if (arenaPlanes != null)
        {
            arenaImg.sprite = arenaPlanes.Arena;
            foregroundImg.sprite = arenaPlanes.Foreground;
            backgroundImg.sprite = arenaPlanes.Background;
        }
    }
}

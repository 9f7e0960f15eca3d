/*
 * Creates the special-move animation for a player. InstantiateJinRaiAnimation picks the controller
 * from the move's type, destroys any animation still alive, instantiates globalAnim and calls
 * Build. Build looks up the player's chosen spirit, its face for the selected skin and the move's
 * name. It passes them to JinRaiAnimation.Build and subscribes the caller's finished handler.
 */
using UnityEngine;
using UnityEngine.UI;

public class JinRaiAnimationManager : MonoBehaviour 
{
    private AnimationEventHandler _jinRaiAnimationFinished;
    public GameObject globalAnim;
    public RuntimeAnimatorController attack;
    public RuntimeAnimatorController defense;
    public RuntimeAnimatorController magic;
    public RuntimeAnimatorController invokation;

    private GameObject _jinRaiInstance;
    private JinRaiAnimation _JinRaiAnimation;
    private RuntimeAnimatorController ctrlToUse;

    public void InstantiateJinRaiAnimation(JinRaiType jinRaiType, int idJinRai, Player player, AnimationEventHandler jinraiAnimationFinished)
    {
        _jinRaiAnimationFinished = jinraiAnimationFinished;
        // A type with no case leaves ctrlToUse at whatever the previous call chose, or null on
        // first use.
        switch (jinRaiType.unicType)
        {
            case "Attack":
                ctrlToUse = attack;
                break;
            case "Defense":
                ctrlToUse = defense;
                break;
            case "Magic":
                ctrlToUse = magic;
                break;
            default:
                break;
        }

        // Only one animation instance is kept at a time.
        if (_jinRaiInstance != null)
        {
            DestroyJinRaiAnimation();
        }
        _jinRaiInstance = Instantiate(globalAnim) as GameObject;

        Build(idJinRai, player);
    }

    void Build(int idJinRai, Player player)
    {
        _JinRaiAnimation = null;
        _JinRaiAnimation = _jinRaiInstance.GetComponent<JinRaiAnimation>();

        // Fighters is indexed by the player's enum value, so that value must be a valid index.
        string selectedSkin = FighterManager.instance.Fighters[(int)player].ChoosenSpirit.GetSelectedSkinName();
        
        _JinRaiAnimation.Build(player, ctrlToUse, GameManager.instance.spirits.GetFromId(FighterManager.instance.Fighters[(int)player].ChoosenSpirit.spiritId).GetFace(selectedSkin), GameManager.instance.JinraisItems.GetFromId(idJinRai).Name);

        // Subscription happens after the Start trigger is set; the finish event is raised only
        // from RaiseAniamtionFinished.
        _JinRaiAnimation.OnAnimationFinished += _jinRaiAnimationFinished;
        
    }

    public void DestroyJinRaiAnimation()
    {
        // Clearing the field lets the next InstantiateJinRaiAnimation call and OnDestroy skip a
        // second destroy.
        Destroy(_jinRaiInstance);
        _jinRaiInstance = null;
    }

    void OnDestroy()
    {
        globalAnim = null;
        attack = null;
        defense = null;
        magic = null;
        invokation = null;
        ctrlToUse = null;
        _JinRaiAnimation = null;

        if (_jinRaiInstance != null)
        {
            DestroyJinRaiAnimation();
        }
        _jinRaiAnimationFinished = null;
    }
}

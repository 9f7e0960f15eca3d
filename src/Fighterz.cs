/*
 * Drives one fighter in a two-fighter fight. InitAnimation queues the fighter's SpiritAnimation
 * sequences, and Update starts one slot at a time on both fighters together, using the static
 * isBothReady flag and matching slotIndex values. Animator state callbacks
 * (EventBehaviour_OnStateBehaviourHandler) set the Chain and Hit bools and raise movement flags
 * that Update acts on each frame. They also call NextSubSequence and CheckIsEndSequence to step
 * through a sequence and close its slot. LaunchParticule spawns pooled effects on skeleton bones.
 * The defender's ParticleDamage counts incoming hits against the attacker's cycleCount to drive
 * hurt animations, damage, camera shakes and sounds. Init(Player, FightSystem) must run and Start
 * must finish before any sequence plays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using UnityEngine;

public class Fighterz : MonoBehaviour
{
    public enum ActionFight
    {
        Atk,
        Def,
        Hurt,
        JinRaiAtk
    }

    /// <summary>
    /// Movement rate in units per second; MoveTowards scales it by Time.deltaTime for dashes and
    /// returns. It is also the fallback speed when a caller passes -1000 as the jump speed.
    /// </summary>
    public float speed = 0.09f;
    /// <summary>
    /// Number of hits the current sub-step deals. The defender copies it into its opponentCycle on
    /// the first hit it receives, so it must be set before any hit lands.
    /// </summary>
    public int cycleCount = 1;

    /// <summary>
    /// One-based count of hits received in the current slot. ParticleDamage compares it with
    /// opponentCycle to tell the first, middle and last hit apart. It returns to 1 when the slot
    /// ends.
    /// </summary>
    private int receiveParticle = 1;

    /// <summary>
    /// Animation type of the last animator state entered, updated on every Enter callback. The
    /// opponent reads it too: NextSubSequence waits for the opponent's value to be Idle before a
    /// JinRaiAtk sub-step.
    /// </summary>
    public SpiritAnimation.Animations currenState = SpiritAnimation.Animations.Idle;

    public float yposition = -4f;

    public Animator animator;

    public Transform[] bones;

    /// <summary>
    /// Index of the current sub-step. It indexes currentAnimation.animationsType, cycles, particles
    /// and infiniteLoop in parallel, so those lists must have matching lengths.
    /// </summary>
    public int _iterator = 0;
    /// <summary>
    /// Index into anims of the slot being played. Update starts a new slot only when both fighters
    /// hold the same value here.
    /// </summary>
    public int slotIndex = 0;

    /// <summary>
    /// Key event that LaunchParticule matches when it is called with key 0. It advances only in the
    /// CorpToCorp and JinRaiAtk states.
    /// </summary>
    private int _particleIterator = 0;

    public SpiritAnimation currentAnimation;

    public Player player;

    public Transform ownMark;

    public float jumpSpeed;

    /// <summary>
    /// Gates MoveToOpponent, MoveToStartMark and MoveToStartMarkAfterInvoke; each clears it on
    /// arrival.
    /// </summary>
    public bool startMove = false;
    /// <summary>
    /// Requests a horizontal dash toward the opponent, which Update performs each frame.
    /// </summary>
    public bool moveToOpponent = false;
    public bool moveToTapGame = false;
    /// <summary>
    /// Requests a walk back to ownMark. It takes priority over every other horizontal move in
    /// Update.
    /// </summary>
    public bool returnToBase = false;
    public bool returnAfterInvoke = false;

    public Fighterz opponent;
    private int _cycleCounter = 0;
    /// <summary>
    /// Hit count announced by the opponent, taken from opponent.cycleCount on the first received
    /// hit. OnSlotEnded sets it back to 0 so the next slot captures it again.
    /// </summary>
    private int opponentCycle = 0;
    /// <summary>
    /// True from a Start state until the first CorpToCorp particle is wired, so only that particle
    /// is told it is the first.
    /// </summary>
    private bool _firstC2CParticle = false;
    /// <summary>
    /// Set once the last announced hit has landed; while opponentCycle is nonzero, further
    /// ParticleDamage calls return early.
    /// </summary>
    private bool _lastCycleDone = false;
    /// <summary>
    /// Most recent effect spawned by LaunchParticule; each spawn replaces it.
    /// </summary>
    private GameObject _currentParticle;
    public float smallRecoil;
    public float bigRecoil;

    /// <summary>
    /// recoil is cleared by StopRecoil; beginRecoil stops Recoil from queueing a second StopRecoil
    /// during one burst.
    /// </summary>
    public bool recoil;
    public bool beginRecoil;

    /// <summary>
    /// Side limit found in Start; Recoil stops pushing once the fighter is within 0.1 units of it
    /// horizontally.
    /// </summary>
    public Transform limit;

    /// <summary>
    /// True once this fighter has closed its current slot. MoveNextSequence clears it when the next
    /// slot starts.
    /// </summary>
    public bool endSequence;
    public bool endFight;

    private FightSystem _fightSystem;

    public Animator animatorCam;

    public SpiritAnimation animKO;
    public SpiritAnimation[] animTest;
    /// <summary>
    /// Queued sequences, one per slot, filled by InitAnimation.
    /// </summary>
    private List<SpiritAnimation> anims;

    /// <summary>
    /// Invoked by Reset after every queued slot has played.
    /// </summary>
    public Action callback;

    public ObjectPooler objectPooler;

    /// <summary>
    /// Union of all submesh renderer bounds, set in Start. ParticleDamage uses half its height to
    /// raise impact effects.
    /// </summary>
    public Bounds thisBounds;
    private float cameraMargin;

    public Vector3 shieldPosition;
    public Vector3 shieldRotation;

    /// <summary>
    /// damageDeals is raised when the last expected hit of a volley lands; spiritInitialized is
    /// raised 2.5 seconds into Start.
    /// </summary>
    public event Action damageDeals;
    public event Action spiritInitialized;

    /// <summary>
    /// Shared by both fighters. It is true while a new slot may start and is cleared once both have
    /// left their end state. It is nullable only so OnDestroy can set it to null; Awake resets it
    /// to false.
    /// </summary>
    public static bool? isBothReady = false;
    private bool _init;

    /// <summary>
    /// Endpoints and control point of the quadratic Bezier arc used by HammerJump and
    /// HammerJumpBack.
    /// </summary>
    private Vector2 _min;
    private Vector2 _max;
    private Vector2 _mid;

    public Vector3 originalPosition;

    private float posYBase = 0f;
    private float posYMax = 0f;
    /// <summary>
    /// Asks the next HammerJump frame to recompute the arc from the current positions.
    /// </summary>
    private bool initHammer = false;
    /// <summary>
    /// Set when NextSubSequence advances to another sub-step and cleared on every state callback.
    /// It stops CheckIsEndSequence from closing a slot in the middle of a sequence.
    /// </summary>
    private bool inSubSequence = false;

    /// <summary>
    /// Size of the bounds in 2D. For even player values Start negates the width, so the sign
    /// follows the facing side.
    /// </summary>
    private Vector2 _boundsSize2D;

    /// <summary>
    /// Shield effect spawned for a Shield action. NextSubSequence deactivates it, and
    /// LaunchParticule skips Def spawns while it is set.
    /// </summary>
    private GameObject _shield;
    public GameObject hammer;

    /// <summary>
    /// jump and jumpBack select which hammer arc Update advances each frame.
    /// </summary>
    private bool jump = false;
    private bool jumpBack = false;
    public Vector3 shieldScale = Vector3.one;
    public Vector3 shadowScale = Vector3.one;
    /// <summary>
    /// Both vectors are added to the far end of the hammer arc. Start mirrors the x of this one for
    /// Player1, and the x of hammerOffset for every other player.
    /// </summary>
    public Vector2 spiritTotalExtentsAtHammerHit = Vector2.zero;
    public Vector2 hammerOffset = Vector2.zero;
    /// <summary>
    /// Height of the arc apex as a percentage of the endpoint distance. It also serves as the stop
    /// distance for hammer dashes in Update.
    /// </summary>
    public float jumpheigthPercent = 20f;

    public bool debug;
    public bool play;
    public Transform darkAura;

    private FightHammerLayering _hammerLayering;

    public Vector2 BoundsSize
    {
        get { return _boundsSize2D; }
    }

    public float CameraMargin
    {
        get { return cameraMargin; }
    }

    /// <summary>
    /// Runs before Start: resets the shared flag and subscribes to animator state events. OnDestroy
    /// removes the subscription, because the static event would otherwise keep calling into a
    /// destroyed fighter.
    /// </summary>
    void Awake()
    {
        isBothReady = false;
        _init = false;
        _cycleCounter = 0;
        EventBehaviour.OnStateBehaviourHandler += EventBehaviour_OnStateBehaviourHandler;

        cameraMargin = 0f;
    }

    // Use this for initialization
    IEnumerator Start()
    {
        animKO = null;
        // Reads the player number from the enum name by taking the text after its first 'r'; for
        // example "Player2".Split('r') gives "Playe" and "2", so the Player parameter becomes 2.
        animator.SetInteger("Player", int.Parse(player.ToString().Split('r')[1]));

        // In debug mode, polls the scene's SpiritAnimationDebug every 0.125 seconds until it
        // returns an animation, then resets the Chain and Hit bools.
        if (debug)
        {
            do
            {
                currentAnimation = GameObject.Find("SpiritAnimationDebug").GetComponent<SpiritAnimationDebug>().GetAnim();
                yield return new WaitForSeconds(0.125f);
            } while (currentAnimation == null);

            Init();
        }
        yield return new WaitForSeconds(2.5f);
        if (spiritInitialized != null)
        {
            spiritInitialized();
        }

        if (player == Player.Player1)
        {
            limit = GameObject.Find("limit-left").transform;
        }
        else
        {
            limit = GameObject.Find("limit-right").transform;
        }

        animatorCam = GameObject.FindGameObjectWithTag("MainCamera").transform.parent.GetComponent<Animator>();

        // Needs the FightHammerLayering component to hold at least one submesh; see
        // GetTotalBounds.
        thisBounds = GetTotalBounds(GetComponent<FightHammerLayering>());

        Vector3 boundWidth = thisBounds.size;
        // Even enum values get a negative 2D width and the Mark1 anchor; odd values get a positive
        // width and Mark2.
        if ((int)player % 2 == 0)
        {
            _boundsSize2D = new Vector2(-boundWidth.x, boundWidth.y);
            ownMark = GameObject.FindGameObjectWithTag("Mark1").transform;
        }
        else
        {
            _boundsSize2D = new Vector2(boundWidth.x, boundWidth.y);
            ownMark = GameObject.FindGameObjectWithTag("Mark2").transform;
        }

        // Snaps the fighter onto its mark; MoveToStartMark later brings it back to the same x.
        transform.position = ownMark.position;

        if (player == Player.Player1)
        {
            spiritTotalExtentsAtHammerHit.x *= -1f;
        }
        else
        {
            hammerOffset.x *= -1f;
        }

        _hammerLayering = GetComponent<FightHammerLayering>();

        if (!debug)
        {
            // Outside debug mode, waits until both fighters' poolers have loaded their prefabs.
            // The opponent must be assigned by this point.
            while (!objectPooler.isReady || !opponent.objectPooler.isReady)
                yield return new WaitForSeconds(0.125f);
        }

        isBothReady = true;

        // Stores the minimum corner of the bounds, not the transform position.
        originalPosition = thisBounds.min;

        try
        {
            hammer.GetComponentInChildren<HammerPicker>().SetHammerPlayer(player);
        }
        catch (Exception e)
        {
        }

        HideHammer();

        // Subscribes for slot-end notices so that opponentCycle is recaptured each slot.
        RoundSetter.instance.slotEnded += OnSlotEnded;
    }

    private void OnSlotEnded(int slot)
    {
        opponentCycle = 0;
    }

    /// <summary>
    /// Replaces the bounds and uses the full size, without the per-player sign flip that Start
    /// applies.
    /// </summary>
    private void SetBounds(Bounds bounds)
    {
        thisBounds = bounds;
        _boundsSize2D = bounds.size;
    }

    /// <summary>
    /// Starts from the first submesh's renderer bounds and grows them to enclose each later
    /// submesh. An empty submesh list would fail at index 0.
    /// </summary>
    private Bounds GetTotalBounds(FightHammerLayering spiritLayers)
    {
        Bounds bounds = spiritLayers.submeshes[0].MeshRenderer.bounds;

        for (int i = 1; i < spiritLayers.submeshes.Count; i++)
        {
            bounds.Encapsulate(spiritLayers.submeshes[i].MeshRenderer.bounds);
        }

        return bounds;
    }

    public void SetCameraMargin(float margin)
    {
        cameraMargin = margin;
    }

    /// <summary>
    /// Shows or hides every child renderer, then always disables the root MeshRenderer, whatever
    /// the argument.
    /// </summary>
    public void Display(bool display)
    {
        Renderer[] renders = gameObject.GetComponentsInChildren<Renderer>();

        foreach (Renderer render in renders)
        {
            render.enabled = display;
        }

        gameObject.GetComponent<MeshRenderer>().enabled = false;
    }

    /// <summary>
    /// Wires the fighter to its player slot. It must run before Start's pooler wait, because it
    /// assigns objectPooler and starts prefab loading.
    /// </summary>
    public void Init(Player _player, FightSystem _fightSystemRef)
    {
        _fightSystem = _fightSystemRef;
        player = _player;

        tag = player.ToString();

        // Any player other than Player1 is mirrored by negating the x scale so it faces the other
        // way.
        if (player != Player.Player1)
            transform.localScale = new Vector3(transform.localScale.x * -1, transform.localScale.y, transform.localScale.z);

        FighterManager.instance.Fighters[(int)player].LifeFighter.fighterKilled += LifeFighter_fighterKilled;

        objectPooler = GetComponent<ObjectPooler>();
        FighterManager.instance.InitFighterGo(this, player);
        // Loads the spirit's animations for its id and size plus three jinrai picks. Even player
        // values use the local FighterInfo picks, odd values the opponent's.
        StartCoroutine(objectPooler.SetPrefabs(GameManager.instance.animationsInventory.GetSpiritAnimations(FighterManager.instance.Fighters[(int)player].Spirit.id, FighterManager.instance.Fighters[(int)player].Spirit.sizeId, ((int)player % 2 == 0 ? new[] { PhotonGameNetwork.instance.FighterInfo.jinrai1, PhotonGameNetwork.instance.FighterInfo.jinrai2, PhotonGameNetwork.instance.FighterInfo.jinrai3 } : new[] { PhotonGameNetwork.instance.OpponentFighterInfo.jinrai1, PhotonGameNetwork.instance.OpponentFighterInfo.jinrai2, PhotonGameNetwork.instance.OpponentFighterInfo.jinrai3 }))));

        _init = true;
        hammer.SetActive(false);
        // Leaves the hammer inactive but enables all its renderers, so a later SetActive(true) in
        // DisplayHammer shows it at once.
        hammer.GetComponentsInChildren<Renderer>().ToList().ForEach(r => { r.enabled = true; });
    }

    /// <summary>
    /// Runs when this fighter's life reaches zero. SetReady on both fighters sets receiveParticle
    /// equal to opponentCycle, if the other fighter still has life, so the current volley reads as
    /// finished. Storing animKO then blocks CheckIsEndSequence and the all-slots-done reset in
    /// MoveNextSequence until Revive clears it.
    /// </summary>
    private void LifeFighter_fighterKilled(SpiritAnimation animation)
    {
        SetReady();
        opponent.SetReady();
        animKO = animation;
        animator.SetBool("Chain", false);
        receiveParticle = opponentCycle;
        PlayAnimation(animKO);

        try
        {
            if (darkAura != null)
            {
                // Turns off emission on every child particle system of the aura. Errors are
                // logged, not rethrown, so the KO animation already started still plays.
                for (int i = 0; i < darkAura.childCount; i++)
                {
                    ParticleSystem darkAuraC = darkAura.GetChild(i).GetComponent<ParticleSystem>();
                    ParticleSystem.EmissionModule emitter = darkAuraC.emission;
                    emitter.enabled = false;
                }
            }
            FightPassiveBonusManager.StopBonusFX(player);
        }
        catch (Exception e)
        {
            Debug.LogError("Fighterz:LifeFighter_fighterKilled : Exception : " + e.Message + "\n" + e.StackTrace);
        }
    }
    /// <summary>
    /// Clears the KO state and any pending hurt or defend triggers. It then looks up a revive
    /// animation in three steps: one bound to this spirit, then a generic one (userSpiritId -1) for
    /// the spirit's size, then any generic one.
    /// </summary>
    public void Revive()
    {
        animKO = null;
        animator.ResetTrigger("Hurt");
        animator.ResetTrigger("SuperHurt");
        animator.ResetTrigger("Def");

        AnimationInventory animationInventory = GameManager.instance.animationsInventory.list.Find(aI => aI.userSpiritId == FighterManager.instance.Fighters[(int)player].ChoosenSpirit.spiritId  && aI.action==SpiritAnimation.Actions.Revive);
        if (animationInventory == null)
        {
            animationInventory = GameManager.instance.animationsInventory.list.Find(aI => aI.userSpiritId == -1 && aI.spiritSizeId == GameManager.instance.spirits.GetFromId(FighterManager.instance.Fighters[(int)player].ChoosenSpirit.spiritId).sizeId && aI.action == SpiritAnimation.Actions.Revive);
        }
        if (animationInventory == null)
        {
            animationInventory = GameManager.instance.animationsInventory.list.Find(aI => aI.userSpiritId == -1 && aI.action == SpiritAnimation.Actions.Revive);
        }
        if (animationInventory != null)
        {
            SpiritAnimation spiritAnim = GameManager.instance.spiritAnimations.GetFromId(animationInventory.animationId);
            if (spiritAnim != null)
            {
                PlayAnimation(spiritAnim);
            }
        }
        
        try
        {
            if (darkAura != null)
            {
                for (int i = 0; i < darkAura.childCount; i++)
                {
                    ParticleSystem darkAuraC = darkAura.GetChild(i).GetComponent<ParticleSystem>();
                    ParticleSystem.EmissionModule emitter = darkAuraC.emission;
                    emitter.enabled = true;
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Fighterz:LifeFighter_fighterKilled : Exception : " + e.Message + "\n" + e.StackTrace);
        }
    }
    
    /// <summary>
    /// Sets receiveParticle to opponentCycle only while the other fighter still has life points.
    /// </summary>
    private void SetReady()
    {
        if (FighterManager.instance.Fighters[(int)opponent.player].LifeFighter.pCurrentLifePoints > 0)
        {
            receiveParticle = opponentCycle;
        }
    }

    /// <summary>
    /// Looks up the jinrai for the current slot and asks the jinrai animation manager to play its
    /// intro. StartJinRaiSequence runs when the intro finishes. The tutorial step name depends on
    /// which player launched it.
    /// </summary>
    private void StartJinRaiIntro()
    {
        JinRai jinrai = FighterManager.instance.Fighters[(int)player].LifeFighter.GetJinRai(slotIndex);

        JinRaiType jinRaiType = GameManager.instance.JinraiTypes.GetFromId(jinrai.typeId);

        _fightSystem.jinraiAnimationManger.InstantiateJinRaiAnimation(jinRaiType, jinrai.id, player, StartJinRaiSequence);

        if (player == Player.Player1)
        {
            TutorialManager.TutorialNextStep("JinraiP1Launching");
        }
        else
        {
            TutorialManager.TutorialNextStep("JinraiP2Launching");
        }
    }

    /// <summary>
    /// Plays currentAnimation, the slot chosen by MoveNextSequence; the animation passed in by the
    /// intro manager is not used.
    /// </summary>
    private void StartJinRaiSequence(SpiritAnimation animation)
    {
        PlayAnimation(currentAnimation);
    }

    /// <summary>
    /// Fades to white over 0.25 seconds, lifts the fighter to y 100, then fades back over 0.25
    /// seconds. It then takes the invocation object from the pool using the first particle of the
    /// first group and launches it at the opponent.
    /// </summary>
    private IEnumerator StartInvocation()
    {
        FaderIO.instance.Fade(FaderIO.FadeType.In, Color.white, 0.25f);
        transform.position = new Vector3(transform.position.x, 100, transform.position.z);
        yield return new WaitForSeconds(0.25f);
        FaderIO.instance.Fade(FaderIO.FadeType.Out, Color.white, 0.25f);
        yield return new WaitForSeconds(0.25f);
        InfoText.instance.Show("Invocation", false);
        InvocationManager.instance.invocation = objectPooler.GetObject(currentAnimation.action, currentAnimation.particles[0].particleList[0], player);
        InvocationManager.instance.Launch(opponent);
    }

    /// <summary>
    /// Re-enables the invocation limits and tries to close the slot; it is called from the
    /// opponent's handler when its SuperHurt state ends.
    /// </summary>
    public void EndInvocation()
    {
        InvocationManager.instance.limits.SetActive(true);
        CheckIsEndSequence();
    }

    /// <summary>
    /// Ignores events for the other player and everything after endFight. Every accepted event
    /// clears inSubSequence before NextSubSequence can set it again.
    /// </summary>
    void EventBehaviour_OnStateBehaviourHandler(Player player, SpiritAnimation.Animations animationType, StateBehaviour stateBehaviour, AnimatorStateInfo stateInfo, StateType stateType)
    {
        if (this.player == player && !endFight)
        {
            inSubSequence = false;
            switch (stateBehaviour)
            {
                case StateBehaviour.Enter:
                    // A Start state marks the next CorpToCorp particle as the first of its series.
                    if (stateType == StateType.Start)
                    {
                        _firstC2CParticle = true;
                    }
                    if (animationType == SpiritAnimation.Animations.Idle)
                    {
                        animator.SetBool("Chain", true);
                    }
                    else if (animationType == SpiritAnimation.Animations.Hurt)
                    {
                        // When the opponent announced a single hit, the hurt state leaves the
                        // chain without a hit loop; otherwise it keeps chaining with Hit set so
                        // further hits replay the hurt loop.
                        if (opponentCycle == 1)
                        {
                            animator.SetBool("Chain", false);
                            animator.SetBool("Hit", false);
                        }
                        else
                        {
                            animator.SetBool("Chain", true);
                            animator.SetBool("Hit", true);
                        }
                    }
                    else if (animationType == SpiritAnimation.Animations.Chain)
                    {
                        animator.SetBool("Hit", false);
                    }
                    else if (animationType == SpiritAnimation.Animations.CorpToCorp && stateType == StateType.Start)
                    {
                        animator.SetBool("Chain", false);
                    }
                    else if (animationType == SpiritAnimation.Animations.JinRaiAtk && stateType == StateType.Start)
                    {
                        // Each JinRaiAtk sub-step chooses from its infiniteLoop entry whether the
                        // animator keeps chaining.
                        if (currentAnimation.infiniteLoop[_iterator])
                            animator.SetBool("Chain", true);
                        else
                            animator.SetBool("Chain", false);
                    }
                    else if (animationType == SpiritAnimation.Animations.JinRaiMag && stateType == StateType.Start)
                    {
                        // A JinRaiMag start registers a one-hit hurt for this player in the
                        // current slot, except in debug mode.
                        if (!debug)
                            FighterManager.instance.LifeManager.StartHurt(1, player, slotIndex);
                    }
                    else if (animationType == SpiritAnimation.Animations.Ko)
                    {
                        SoundManager.PlayFX(SoundManager.FXSound.KO);
                    }
                    else if (currentAnimation.action == SpiritAnimation.Actions.Hammer && stateType == StateType.Cycle)
                    {
                        if (animationType == SpiritAnimation.Animations.HammerJump)
                        {
                            jumpBack = true;
                        }
                        else
                        {
                            returnToBase = true;
                            startMove = true;
                        }
                    }
                    else if (currentAnimation.action == SpiritAnimation.Actions.Hammer && stateType == StateType.Start)
                    {
                        initHammer = true;

                        if (animationType == SpiritAnimation.Animations.HammerJump)
                        {
                            jump = true;
                        }
                        else
                        {
                            moveToOpponent = true;
                            startMove = true;
                        }
                    }
                    else if (animationType == SpiritAnimation.Animations.Dash && !opponent.currentAnimation.isInvocation)
                    {
                        _hammerLayering.SetToHammerLayer();
                    }

                    currenState = animationType;
                    break;
                case StateBehaviour.Exit:
                    if (animationType == SpiritAnimation.Animations.Dash && stateType == StateType.End)
                    {
                        if (opponent.currentAnimation.isInvocation)
                        {
                            // When the opponent is invoking, the camera goes back to following
                            // once the dash ends.
                            FightCamera.instance.following = true;
                        }
                    }
                    else if (animationType == SpiritAnimation.Animations.DashBack)
                    {
                        _hammerLayering.SetToDefaultLayer();
                    }

                    if (stateType == StateType.End)
                    {
                        // StartCoroutine runs NextSubSequence up to its first yield before
                        // returning. If another sub-step exists, _iterator and inSubSequence are
                        // therefore already advanced when CheckIsEndSequence runs on the next
                        // line, and the slot stays open.
                        StartCoroutine(NextSubSequence());

                        if (currentAnimation.action == SpiritAnimation.Actions.Def || currentAnimation.action == SpiritAnimation.Actions.Hurt || currentAnimation.action == SpiritAnimation.Actions.Shield)
                        {
                            CheckIsEndSequence();
                            // For a defender hit by an invocation, the end of SuperHurt also ends
                            // the opponent's invocation.
                            if (opponent.currentAnimation.isInvocation && animationType == SpiritAnimation.Animations.SuperHurt)
                            {
                                opponent.EndInvocation();
                            }
                        }
                        else
                        {
                            CheckIsEndSequence();
                            // Magic and defensive jinrai also let the opponent try to close its
                            // slot, since the opponent may be waiting on this fighter.
                            if (currentAnimation.action == SpiritAnimation.Actions.JinRaiMag || currentAnimation.action == SpiritAnimation.Actions.JinRaiDef)
                            {
                                opponent.CheckIsEndSequence();
                            }
                        }
                    }
                    else if (stateType == StateType.Start)
                    {
                        // Leaving a dash Start state starts the movement. DashBack walks home;
                        // Dash approaches the opponent only for attacking actions. A Hurt, Def or
                        // Shield dash sets startMove but not a target.
                        if (animationType == SpiritAnimation.Animations.Dash || animationType == SpiritAnimation.Animations.DashBack)
                        {
                            if (animationType == SpiritAnimation.Animations.DashBack)
                            {
                                returnToBase = true;
                            }
                            else if (animationType == SpiritAnimation.Animations.Dash && currentAnimation.action != SpiritAnimation.Actions.Hurt && currentAnimation.action != SpiritAnimation.Actions.Def && currentAnimation.action != SpiritAnimation.Actions.Shield)
                            {
                                moveToOpponent = true;
                            }

                            startMove = true;
                        }
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Destroys the last spawned effect object, even if it came from the pool.
    /// </summary>
    public void StopParticle()
    {
        if (_currentParticle != null)
        {
            Destroy(_currentParticle.gameObject);
        }
    }

    /// <summary>
    /// Moves to the next sub-step of currentAnimation. Any active shield is hidden first. Atk
    /// sub-steps pick a random hit count from 1 to the sub-step's cycles; CorpToCorp and JinRaiAtk
    /// use the exact count. Other types pick a random count and fire the animator trigger of the
    /// same name. For example, types [Dash, Atk, DashBack] with cycles [1, 3, 1]: when Dash ends,
    /// _iterator becomes 1, cycleCount is 1 to 3 and Atk fires.
    /// </summary>
    private IEnumerator NextSubSequence()
    {
        _particleIterator = 0;

        if (_shield != null)
        {
            _shield.gameObject.SetActive(false);
            _shield = null;
        }

        if (_iterator < currentAnimation.animationsType.Count-1)
        {
            inSubSequence = true;
            _iterator++;
            if (currentAnimation.animationsType[_iterator] == SpiritAnimation.Animations.Atk || currentAnimation.animationsType[_iterator] == SpiritAnimation.Animations.CorpToCorp)
            {
                if (currentAnimation.animationsType[_iterator] == SpiritAnimation.Animations.CorpToCorp)
                {
                    cycleCount = currentAnimation.cycles[_iterator];
                }
                else
                {
                    cycleCount = RandomCycle(currentAnimation.cycles[_iterator]);
                }
                StartCoroutine(WaitOpponentReady(currentAnimation, _iterator));
            }
            else if (currentAnimation.animationsType[_iterator] == SpiritAnimation.Animations.JinRaiAtk)
            {
                // Holds the JinRaiAtk sub-step until the opponent's animator is back in Idle,
                // checking once per frame.
                while (opponent.currenState != SpiritAnimation.Animations.Idle)
                {
                    yield return new WaitForEndOfFrame();
                }
                cycleCount = currentAnimation.cycles[_iterator];
                StartCoroutine(WaitOpponentReady(currentAnimation, _iterator));
            }
            else
            {
                cycleCount = RandomCycle(currentAnimation.cycles[_iterator]);
                animator.SetTrigger(currentAnimation.animationsType[_iterator].ToString());
            }
        }
        else
        {
            // On the last sub-step nothing advances. A KO sequence alone rewinds to its first
            // step, so a later PlayAnimation or Revive starts from index 0.
            if (currentAnimation.animationsType!=null &&
                currentAnimation.animationsType.Count>0 && 
                currentAnimation.animationsType[0] == SpiritAnimation.Animations.Ko)
            {
                _iterator = 0;
            }
        }

        yield return null;
    }

    /// <summary>
    /// Closes the slot only when every condition holds: this is the last sub-step, this slot is the
    /// last one loaded into anims, the fighter is not KO, and no sub-step advance is in progress.
    /// It returns whether the slot was closed.
    /// </summary>
    private bool CheckIsEndSequence()
    {
        if (anims != null && currentAnimation != null && currentAnimation.animationsType != null && (_iterator == currentAnimation.animationsType.Count-1) && slotIndex == anims.Count-1 && animKO == null && !inSubSequence)
        {
            Init();
            receiveParticle = 1;
            _lastCycleDone = false;

            endSequence = true;

            // Moves slotIndex past the last loaded slot. MoveNextSequence then either waits for
            // InitAnimation to append more, or resets once both fighters are done.
            slotIndex++;

            _iterator = 0;
            _particleIterator = 0;

            // If this fighter acted while the opponent only waited, the opponent's own sequence is
            // stepped forward from here.
            if (currentAnimation.action != SpiritAnimation.Actions.Wait &&
                opponent.currentAnimation.action == SpiritAnimation.Actions.Wait)
            {
                StartCoroutine(opponent.NextSubSequence());
            }

            // When the opponent already finished this slot, both are done and Update may start the
            // next one.
            if (opponent.endSequence)
                isBothReady = true;

            return true;
        }

        return false;
    }

    /// <summary>
    /// Restores the default animator bools: chain on, no hit loop.
    /// </summary>
    private void Init()
    {
        animator.SetBool("Chain", true);
        animator.SetBool("Hit", false);
    }

    /// <summary>
    /// Deals 1 to 10 hits (RandomCycle(10)) to the opponent, flagging the last one, and waits twice
    /// timeToWait between hits. It then ends the chain.
    /// </summary>
    private IEnumerator CorpToCorp(float timeToWait)
    {
        cycleCount = RandomCycle(10);
        for (int i = 0; i < cycleCount; i++)
        {
            if (i < cycleCount - 1)
            {
                opponent.ParticleDamage(gameObject, true, false);
            }
            else
            {
                opponent.ParticleDamage(gameObject, true, true);
            }
            yield return new WaitForSeconds(timeToWait*2);
        }
        animator.SetBool("Chain", false);
        yield return null;
    }

    /// <summary>
    /// Spreads cycleCount hits evenly over maxTime. For example, maxTime 1.5 and cycleCount 3 give
    /// hits at 0, 0.5 and 1.0 seconds, each followed by a 0.5-second wait. A count of 0 deals no
    /// hits.
    /// </summary>
    public IEnumerator SetDamage(float maxTime)
    {
        for (int i = 0; i < cycleCount; i++)
        {
            if (i < cycleCount - 1)
            {
                opponent.ParticleDamage(gameObject, true, false);
            }
            else
            {
                opponent.ParticleDamage(gameObject, true, true);
            }
            yield return new WaitForSeconds(maxTime / (cycleCount));
        }
        yield return null;
    }

    void Update()
    {
        // The hammer arcs move both x and y; the walk branches below still run on the same frame.
        if (jump)
        {
            HammerJump();
        }
        else if (jumpBack)
        {
            HammerJumpBack();
        }
        
        if (returnToBase)
        {
            // MoveToStartMark returns true while the walk is pending, including before startMove
            // is set, so returnToBase stays set until the fighter arrives.
            returnToBase = MoveToStartMark();
        }
        else if (returnAfterInvoke)
        {
            returnAfterInvoke = MoveToStartMarkAfterInvoke();
        }
        else
        {
            if (!returnToBase && !jump && (moveToOpponent))
            {
                float tempSpeed = 0f;
                float percent = 0f;
                // Hammer approaches use jumpSpeed and stop at jumpheigthPercent units from the
                // opponent; other dashes use speed and stop at 5 units. The -1000 y keeps the
                // current height.
                if (currentAnimation.action == SpiritAnimation.Actions.Hammer)
                {
                    tempSpeed = jumpSpeed;
                    percent = jumpheigthPercent;
                }
                else
                {
                    tempSpeed = speed;
                    percent = 5f;
                }
                moveToOpponent = MoveToOpponent(-1000, tempSpeed, percent);
            }
        }

        if (opponent != null)
        {
            // Runs MoveNextSequence while the shared flag is set and both fighters are on the same
            // slot. The first fighter leaves the flag set because the opponent is still in its end
            // state; the second one clears it, so each fighter starts a slot once.
            if ((isBothReady.Value) && slotIndex == opponent.slotIndex)
            {
                MoveNextSequence();
            }
        }
        else
        {
            try
            {
                // Until the opponent exists, looks it up each frame in FighterManager by swapping
                // index 0 and 1. Lookup errors are ignored and retried next frame.
                opponent = FighterManager.instance.Fighters[(int)player == 0 ? 1 : 0].fighterGo.GetComponent<Fighterz>();
            }
            catch (Exception e)
            {
            }
        }
        if (debug && play)
        {
            play = false;
            PlayAnimation(currentAnimation);
        }
    }

    /// <summary>
    /// Started by the attacker on the defender. It polls every 0.1 seconds until the defender has
    /// left its end state, then plays a Shield action. MoveNextSequence does not start Shield
    /// actions itself.
    /// </summary>
    private IEnumerator PlayCurrentAnimToEndSequence()
    {
        while (endSequence)
            yield return new WaitForSeconds(0.1f);
        if (currentAnimation.action == SpiritAnimation.Actions.Shield)
        {
            PlayAnimation(currentAnimation);
        }
    }

    /// <summary>
    /// Starts the next slot: it computes the hurt values and selects anims[slotIndex]. Jinrai
    /// actions go through their intro. Actions containing Atk, CorpToCorp or Boost, and Hammer and
    /// Tap actions, play at once. Defensive and hurt actions wait for the first incoming hit in
    /// ParticleDamage.
    /// </summary>
    private void MoveNextSequence()
    {
        if (anims != null && anims.Count > 0 && slotIndex < anims.Count)
        {
			FighterManager.instance.LifeManager.CalculateHurt (slotIndex);
            currentAnimation = anims[slotIndex];

            if (currentAnimation.action == SpiritAnimation.Actions.JinRaiAtk || currentAnimation.action == SpiritAnimation.Actions.JinRaiDef || currentAnimation.action == SpiritAnimation.Actions.JinRaiMag || currentAnimation.action == SpiritAnimation.Actions.JinRaiClass)
            {
                StartJinRaiIntro();
            }
            else if (currentAnimation.animationsType.Contains(SpiritAnimation.Animations.Atk) ||
                currentAnimation.animationsType.Contains(SpiritAnimation.Animations.CorpToCorp) ||
                currentAnimation.animationsType.Contains(SpiritAnimation.Animations.Boost) ||
                currentAnimation.action == SpiritAnimation.Actions.Hammer ||
                currentAnimation.action == SpiritAnimation.Actions.Tap)
            {
                PlayAnimation(currentAnimation);
            }

            endSequence = false;
            if (!opponent.endSequence)
                isBothReady = false;
        }
        else if (animKO == null && anims != null && slotIndex >= anims.Count && isBothReady.Value)
        {
            isBothReady = false;
            Reset();
            opponent.Reset();
        }
    }

    /// <summary>
    /// Marks the fighter idle at the end of the queue and hands control back through callback.
    /// </summary>
    private void Reset()
    {
        endSequence = true;
        _iterator = 0;
        
        callback();  
    }

    /// <summary>
    /// Starts a sequence from its first sub-step. The branch is chosen from currentAnimation's
    /// first animation type; the passed animation supplies the trigger name in the Ko and default
    /// branches. The Ko branch also replaces currentAnimation.
    /// </summary>
    private void PlayAnimation(SpiritAnimation animation)
    {
        _iterator = 0;
        if (!currentAnimation.isInvocation)
        {
            if (currentAnimation.animationsType[_iterator] == SpiritAnimation.Animations.Atk ||
                currentAnimation.animationsType[_iterator] == SpiritAnimation.Animations.HammerJump ||
                currentAnimation.animationsType[_iterator] == SpiritAnimation.Animations.HammerDash ||
                currentAnimation.animationsType[_iterator] == SpiritAnimation.Animations.CorpToCorp)
            {
                if (currentAnimation.animationsType[_iterator] == SpiritAnimation.Animations.CorpToCorp)
                {
                    cycleCount = currentAnimation.cycles[_iterator];
                }
                else
                {
                    cycleCount = currentAnimation.cycles[_iterator];
                }
                StartCoroutine(WaitOpponentReady(animation, 0));
            }
            else if (currentAnimation.animationsType[_iterator] == SpiritAnimation.Animations.JinRaiAtk)
            {
                cycleCount = currentAnimation.cycles[_iterator];
                StartCoroutine(WaitOpponentReady(animation, 0));
            }
            else if (animation.animationsType[0] == SpiritAnimation.Animations.Ko)
            {
                currentAnimation = animation;
                animator.SetTrigger(animation.animationsType[0].ToString());
            }
            else
            {
                cycleCount = RandomCycle(currentAnimation.cycles[_iterator]);
                animator.SetTrigger(animation.animationsType[0].ToString());
            }
        }
        else
        {
            // Invocations skip the animator and run the fade and launch coroutine instead.
            cycleCount = currentAnimation.cycles[_iterator];
            StartCoroutine(StartInvocation());
        }

        // Attacking actions make the defender wait for its own slot to start and then raise its
        // shield, if its action is Shield.
        if (currentAnimation.action == SpiritAnimation.Actions.AtkNok || currentAnimation.action == SpiritAnimation.Actions.Atk || currentAnimation.action == SpiritAnimation.Actions.Hammer || currentAnimation.action == SpiritAnimation.Actions.JinRaiAtk)
        {
            StartCoroutine(opponent.PlayCurrentAnimToEndSequence());
        }
    }

    /// <summary>
    /// Fires the trigger named after the sub-step's animation type. HammerJump and HammerDash both
    /// map to the one "Hammer" trigger. It yields a single frame.
    /// </summary>
    private IEnumerator WaitOpponentReady(SpiritAnimation animation, int index)
    {
        string animationName = animation.animationsType[index].ToString();
        if (animationName == SpiritAnimation.Animations.HammerJump.ToString() || animationName == SpiritAnimation.Animations.HammerDash.ToString())
        {
            animationName = "Hammer";
        }

        animator.SetTrigger(animationName);

        yield return null;
    }

    /// <summary>
    /// Unity's integer Range excludes its upper bound, so the result is 1 to cycleMax inclusive.
    /// For example, cycleMax 3 gives 1, 2 or 3, and cycleMax 0 gives Range(1, 1), which is 1.
    /// </summary>
    private int RandomCycle(int cycleMax)
    {
        return UnityEngine.Random.Range(1, cycleMax + 1);
    }

    /// <summary>
    /// Slides only along x toward the opponent, optionally forcing a y. It returns true while the
    /// distance is at least stopDistance. On arrival it clears the movement flags and the chain. It
    /// returns false when startMove is unset, which clears moveToOpponent in Update.
    /// </summary>
    private bool MoveToOpponent(float posY = -1000, float jumpSpeed = -1000, float stopDistance = 5f)
    {
        if (startMove)
        {
            transform.position = Vector3.MoveTowards(
                new Vector3(transform.position.x, (posY != -1000 ? posY : transform.position.y),
                    transform.position.z),
                new Vector3(opponent.transform.position.x, transform.position.y, transform.position.z),
                jumpSpeed != -1000 ? jumpSpeed * Time.deltaTime : speed * Time.deltaTime);

            if ((Vector3.Distance(transform.position, new Vector3(opponent.transform.position.x, transform.position.y, transform.position.z)) >= stopDistance))
            {
                    return true;
            }
            else
            {
                startMove = false;
                moveToOpponent = false;
                animator.SetBool("Chain", false);
            }
        }
        return false;
    }

    private void HammerJump()
    {
        if (jump)
        {
            // On the first frame, the arc runs from the fighter's x to the opponent's x at the
            // fighter's base height. The endpoint on the opponent's side moves to the opponent's y
            // plus the offsets. The apex is jumpheigthPercent of the endpoint distance: endpoints
            // (0, 0) and (10, 0) at 20 percent give a control point of (5, 2).
            if (initHammer)
            {
                posYBase = transform.position.y;
                _min = new Vector2(Mathf.Min(transform.position.x, opponent.transform.position.x), posYBase);
                _max = new Vector2(Mathf.Max(transform.position.x, opponent.transform.position.x), posYBase);

                if (player == Player.Player1)
                {
                    _max.y = opponent.transform.position.y;

                    _max += opponent.hammerOffset;
                    _max += spiritTotalExtentsAtHammerHit;
                }
                else if(player == Player.Player2)
                {
                    _min.y = opponent.transform.position.y;

                    _min += opponent.hammerOffset;
                    _min += spiritTotalExtentsAtHammerHit;
                }

                posYMax = Vector3.Distance(_min, _max) * jumpheigthPercent / 100f;
                // The control point's y is the apex value itself, not an offset from posYBase.
                _mid = new Vector2(_min.x + (_max.x - _min.x) / 2f, posYMax);

                initHammer = false;
            }

            var height = transform.position.y;

            // Progress along x from 0 to 1, measured from the start side; Player2 starts at _max,
            // so its value is inverted.
            var distance = (transform.position.x - _min.x) / (_max.x - _min.x);
            if (player == Player.Player2)
            {
                distance = 1f - distance;
            }

            float distanceThreshold = 0.9f;

            // The jump ends at 90 percent of the way. The chain bool is cleared there so the
            // animator moves to the hit.
            if (distance >= distanceThreshold)
            {
                animator.SetBool("Chain", false);
                jump = false;
            }
            else
            {
                var loc = Vector3.zero;
                var newStart = (player == Player.Player1) ? _min : _max;
                var newEnd = (player == Player.Player1) ? _max : _min;

                // Quadratic Bezier y: (1-t)²·start + 2(1-t)t·mid + t²·end. With the example arc at
                // t = 0.5, the result is 0.25·0 + 0.5·2 + 0.25·0 = 1.
                height =
                    (Mathf.Pow(1.0f - distance, 2) * newStart +
                     2.0f * (1.0f - distance) * (distance) * (_mid) +
                     Mathf.Pow(distance, 2) * newEnd).y;

                // x advances toward the end point at jumpSpeed, or at speed when jumpSpeed is
                // -1000; y is then replaced by the arc height.
                loc = Vector3.MoveTowards(transform.position, newEnd, jumpSpeed != -1000 ? jumpSpeed * Time.deltaTime : speed * Time.deltaTime);
                loc.y = (height != -1000 ? height : transform.position.y);
                transform.position = loc;
            }
        }
    }

    public void EnableHammerTimeScaling()
    {
    }

    public void RestoreHammerTimeScaling()
    {
    }
    
    public void SimpleCameraShake()
    {
        FightCamera.instance.SimpleShake();
    }

    /// <summary>
    /// Follows the forward arc in reverse, reusing _min, _max and _mid from HammerJump. Progress is
    /// measured from the end side. When it reaches 1, the fighter is back at the start and the
    /// chain resumes.
    /// </summary>
    private void HammerJumpBack()
    {
        if (jumpBack)
        {
            var height = transform.position.y;

            var distance = 1f-(transform.position.x - _min.x) / (_max.x - _min.x);
            if (player == Player.Player2)
            {
                distance = 1f - distance;
            }

            var loc = Vector3.zero;
            var newStart = (player == Player.Player1) ? _min : _max;
            var newEnd = (player == Player.Player1) ? _max : _min;

            height =
                (Mathf.Pow(1.0f - distance, 2)*newEnd +
                 2.0f*(1.0f - distance)*(distance)*(_mid) +
                 Mathf.Pow(distance, 2)*newStart).y;

            loc = Vector3.MoveTowards(transform.position, newStart, jumpSpeed * Time.deltaTime);
            loc.y = height;
            transform.position = loc;

            if (distance >= 1f)
            {
                animator.SetBool("Chain", true);
                jumpBack = false;
            }
        }
    }

    /// <summary>
    /// DisplayHammer and HideHammer switch the hammer together with the matching render layer.
    /// </summary>
    public void DisplayHammer()
    {
        hammer.SetActive(true);
        _hammerLayering.SetToHammerLayer();
    }

    public void HideHammer()
    {
        hammer.SetActive(false);
        _hammerLayering.SetToDefaultLayer();
    }

    /// <summary>
    /// Walks along x toward ownMark. Player1 keeps going while it is right of the mark, Player2
    /// while it is left of it. Once the fighter reaches or passes the mark, x snaps onto it and the
    /// method returns false. It returns true when startMove is unset, so the walk stays pending.
    /// </summary>
    private bool MoveToStartMark()
    {
        if (startMove)
        {
            transform.position = Vector3.MoveTowards(new Vector3(transform.position.x, transform.position.y, transform.position.z), new Vector3(ownMark.position.x, transform.position.y, transform.position.z), speed * Time.deltaTime);
            bool playerCondition1 = (player == Player.Player1) && transform.position.x > ownMark.transform.position.x;
            bool playerCondition2 = (player == Player.Player2) && transform.position.x < ownMark.transform.position.x;
            if (playerCondition1 || playerCondition2)
            {
                return true;
            }

            startMove = false;
            animator.SetBool("Chain", false);
            transform.position = new Vector3(ownMark.position.x, transform.position.y, transform.position.z);

            return false;
        }

        return true;
    }

    /// <summary>
    /// Same walk, but it approaches the mark from the other side: Player1 while left of it, Player2
    /// while right of it. On arrival it also clears the invoke and approach flags. It returns false
    /// when startMove is unset.
    /// </summary>
    private bool MoveToStartMarkAfterInvoke()
    {
        if (startMove)
        {
            transform.position = Vector3.MoveTowards(new Vector3(transform.position.x, transform.position.y, transform.position.z), new Vector3(ownMark.transform.position.x, transform.position.y, transform.position.z), speed * Time.deltaTime);
            bool playerCondition1 = (player == Player.Player1) && transform.position.x < ownMark.transform.position.x;
            bool playerCondition2 = (player == Player.Player2) && transform.position.x > ownMark.transform.position.x;
            if (playerCondition1 || playerCondition2)
            {
                return true;
            }

            startMove = false;
            animator.SetBool("Chain", false);
            returnAfterInvoke = false;
            moveToOpponent = false;
            transform.position = new Vector3(ownMark.position.x, transform.position.y, transform.position.z);

            return false;
        }

        return false;
    }

    /// <summary>
    /// Spawns the effects of the current sub-step whose keyEvent matches. With key 0, the
    /// sequential _particleIterator is used as the key; any other key must match exactly. Def
    /// actions spawn nothing while a shield is active.
    /// </summary>
    public void LaunchParticule(int key)
    {
        Vector3 posi = Vector3.zero;

        bool conditions = ((currentAnimation.action == SpiritAnimation.Actions.Def && _shield == null) || currentAnimation.action != SpiritAnimation.Actions.Def);
        
        if (_iterator >= 0 && currentAnimation.particles != null && currentAnimation.particles.Count > 0 && conditions)
        {
            try
            {
                for (int j = 0; j < currentAnimation.particles[_iterator].particleList.Count; j++)
                {
                    // Several entries may share a key event, so every matching entry spawns in one
                    // call, each replacing _currentParticle in turn.
                    if ((currentAnimation.particles[_iterator].particleList[j].keyEvent == _particleIterator &&
                         key == 0) || (currentAnimation.particles[_iterator].particleList[j].keyEvent == key && key != 0))
                    {
                        Projectile projectileComponent = null;
                        CorpToCorp corpToCorp = null;
                        Follow follow = null;
                        Shield shield = null;
                        PlayerFXAdapter playerAdapter = null;
                        Curse curseComponent = null;
                        DamageDealsEnabler damageDealsEnabler = null;
                        FightCameraControler srFCC = null;

                        if (currentAnimation.particles[_iterator].particleList.Count > 0)
                        {
                            if (!currentAnimation.particles[_iterator].particleList[j].denyBone)
                            {
                                posi = currentAnimation.particles[_iterator].particleList[j].position;
                                    
                                // Offsets are authored for Player1's facing; Player2 mirrors the
                                // x.
                                if (player == Player.Player2)
                                {
                                    posi = posi.Reverse(VectorExtension.Axe.X);
                                }

                                if (debug)
                                {
                                    _currentParticle =
                                        Instantiate(currentAnimation.particles[_iterator].particleList[j].Particle);
                                }
                                else
                                {
                                    _currentParticle = objectPooler.GetObject(currentAnimation.action, currentAnimation.particles[_iterator].particleList[j], player);
                                }

                                _currentParticle.SetActive(true);

                                Vector3 bonePosition = GetComponent<SkeletonUtility>().GetBoneTransform(currentAnimation.particles[_iterator].particleList[j].bone).position;

                                // Attached effects are parented to the bone. Because SetParent
                                // keeps the world transform, the local scale and rotation are
                                // captured beforehand and restored afterward; the offset then
                                // becomes the local position.
                                if (currentAnimation.particles[_iterator].particleList[j].attached)
                                {
                                    Vector3 localScale = _currentParticle.transform.localScale;
                                    Quaternion localRotation = _currentParticle.transform.localRotation;

                                    _currentParticle.transform.SetParent(GetComponent<SkeletonUtility>().GetBoneTransform(currentAnimation.particles[_iterator].particleList[j].bone), true);
                                    _currentParticle.transform.localPosition = new Vector3(posi.x, posi.y, posi.z);
                                    _currentParticle.transform.localScale = localScale;
                                    _currentParticle.transform.localRotation = localRotation;
                                }
                                else
                                {
                                    if (currentAnimation.action != SpiritAnimation.Actions.Shield)
                                    {
                                        _currentParticle.transform.position = bonePosition + posi;
                                    }
                                    else
                                    {
                                        // Shields ignore the authored offset and use the fighter's
                                        // configured shield position, with x negated for odd
                                        // player values, plus a fixed rotation and scale.
                                        if ((int)player % 2 == 1)
                                        {
                                            _currentParticle.transform.position = bonePosition + new Vector3(-shieldPosition.x, shieldPosition.y, shieldPosition.z);
                                        }
                                        else
                                        {
                                            _currentParticle.transform.position = bonePosition + shieldPosition;
                                        }
                                        _currentParticle.transform.rotation = Quaternion.Euler(shieldRotation);
                                        _currentParticle.transform.localScale = shieldScale;
                                    }
                                }
                            }
                            else
                            {
                                // Bone-less entries are taken from the pool and keep whatever
                                // position the pool gives them.
                                _currentParticle = objectPooler.GetObject(currentAnimation.action, currentAnimation.particles[_iterator].particleList[j], player);
                            }

                            projectileComponent = _currentParticle.GetComponent<Projectile>();
                            follow = _currentParticle.GetComponent<Follow>();
                            shield = _currentParticle.GetComponent<Shield>();
                            playerAdapter = _currentParticle.GetComponent<PlayerFXAdapter>();
                            corpToCorp = _currentParticle.GetComponent<CorpToCorp>();
                            curseComponent = _currentParticle.GetComponent<Curse>();
                            damageDealsEnabler = _currentParticle.GetComponent<DamageDealsEnabler>();
                            srFCC = _currentParticle.GetComponent<FightCameraControler>();

                            if (playerAdapter != null)
                            {
                                playerAdapter.Init(player);
                            }

                            if (projectileComponent != null)
                            {
                                projectileComponent.player = player;
                                projectileComponent.target = opponent;
                                projectileComponent.AttachSpirit(gameObject);
                                SoundManager.PlayFX(projectileComponent.soundName);
                            }

                            if (corpToCorp != null)
                            {
                                corpToCorp.player = player;
                                corpToCorp.target = opponent;
                                // CorpToCorp effects learn the sub-step's hit count and whether
                                // they start a new series; the flag is then spent.
                                corpToCorp.InitCycles(currentAnimation.cycles[_iterator], _firstC2CParticle);
                                _firstC2CParticle = false;
                            }

                            if (srFCC != null)
                            {
                                srFCC.player = player;
                            }

                            if (follow != null)
                            {
                                follow.target = GetComponent<SkeletonUtility>().GetBoneTransform(currentAnimation.particles[_iterator].particleList[j].bone);
                            }

                            if (shield != null)
                            {
                                shield.SetPlayer(player);
                                // ShieldEnded removes this handler when the defense ends, so each
                                // shield adds at most one pending subscription.
                                FighterManager.instance.Fighters[(int)player].LifeFighter.defenseEnded += ShieldEnded;
                            }

                            if (curseComponent != null)
                            {
                                curseComponent.Init(opponent, currentAnimation.particles[_iterator].particleList[j].bone, posi);
                            }

                            if (currentAnimation.action == SpiritAnimation.Actions.Shield)
                            {
                                ShieldPicker shp = _currentParticle.GetComponent<ShieldPicker>();
                                if (shp != null)
                                {
                                    shp.SetShieldPlayer(player);
                                    // Only a ShieldPicker effect becomes the tracked shield that
                                    // NextSubSequence later hides.
                                    _shield = _currentParticle;
                                }
                            }

                            if (damageDealsEnabler != null)
                            {
                                damageDealsEnabler.opponent = opponent;
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // An error is logged and the remaining matching entries are skipped for this call.
                Debug.LogError("ERROR particle " + exc.Message + "\n" + exc.StackTrace);
            }
            
        }

        // In the CorpToCorp state, the key cursor walks through the effect list. When it reaches
        // the list length it wraps to 0 and counts a completed cycle, and the cycle counter wraps
        // at cycleCount. The cursor only advances when the action has more than one effect group.
        if (currenState == SpiritAnimation.Animations.CorpToCorp)
        {
            if (currentAnimation.particles[_iterator].particleList.Count == _particleIterator)
            {
                _particleIterator = 0;
                _cycleCounter++;
            }
            if (_cycleCounter == cycleCount)
                _cycleCounter = 0;

            if (_particleIterator < currentAnimation.particles[_iterator].particleList.Count && currentAnimation.particles.Count > 1)
            {
                _particleIterator++;
            }
            else
            {
                _particleIterator = 0;
            }
        }
        else if (currenState == SpiritAnimation.Animations.JinRaiAtk)
        {
            _particleIterator++;
        }
    }

    private void ShieldEnded()
    {
        FighterManager.instance.Fighters[(int)player].LifeFighter.defenseEnded -= ShieldEnded;
    }

    /// <summary>
    /// While the fighter is more than 0.1 units from its side limit, it is pushed away from the
    /// opponent with an impulse scaled by bigRecoil and the frame time. StopRecoil zeroes the
    /// velocity 0.125 seconds later.
    /// </summary>
    public void Recoil()
    {
        if (Vector3.Distance(new Vector3(limit.position.x, transform.position.y, transform.position.z), transform.position) > 0.1f)
        {
            Vector3 test = (this.transform.position - opponent.transform.position);
            GetComponent<Rigidbody>().AddForce(test * (bigRecoil * Time.deltaTime), ForceMode.Impulse);
        }
        if (!beginRecoil)
        {
            beginRecoil = true;
            StartCoroutine(StopRecoil());
        }
    }

    /// <summary>
    /// Steps the fighter 0.125 units along +x after each 0.125-second wait. Each step adds one
    /// frame's Time.deltaTime to the elapsed total.
    /// </summary>
    public IEnumerator Recoil(float time)
    {
        float elapsedTime = 0;

        while (elapsedTime < time)
        {
            transform.position = new Vector3(transform.position.x + 0.125f, transform.position.y, transform.position.z);

            elapsedTime += Time.deltaTime;

            yield return new WaitForSeconds(0.125f);
        }

    }

    private IEnumerator StopRecoil()
    {
        yield return new WaitForSeconds(0.125f);
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        recoil = false;
        beginRecoil = false;

    }

    /// <summary>
    /// Clears the chain bool so the animator leaves its current loop.
    /// </summary>
    public void ExitChain()
    {
        animator.SetBool("Chain", false);
    }

    /// <summary>
    /// Handles one incoming hit; other is the projectile or the attacker that caused it. Once the
    /// attacker's hit count is known, hits after the last one, or after this fighter closed its
    /// slot, are dropped. Only receiving states react: Shield, Def, Hurt, EqNok actions and Dash or
    /// DashBack states. Hits from the fighter itself or its own current effect are ignored.
    /// </summary>
    public void ParticleDamage(GameObject other, bool playAnim, bool dokiAnim)
    {
        if (opponentCycle != 0)
        {
            if (_lastCycleDone || endSequence) return;
        }

        if (currentAnimation.action == SpiritAnimation.Actions.Shield ||
            currentAnimation.action == SpiritAnimation.Actions.Def ||
            currentAnimation.action == SpiritAnimation.Actions.Hurt ||
            currenState == SpiritAnimation.Animations.Dash ||
            currenState == SpiritAnimation.Animations.DashBack ||
            currentAnimation.action == SpiritAnimation.Actions.EqNok)
        {
            if (other.gameObject != this.gameObject && other != _currentParticle)
            {
                var impactPosition = (Vector3.zero);
                if (other.GetComponent<Fighterz>() == null)
                {
                    impactPosition = other.transform.position;
                    Projectile projectile = other.GetComponent<Projectile>();

                    if (projectile != null)
                        impactPosition += (player == Player.Player1) ? new Vector3(projectile.xDecalImpact, 0, 0) : new Vector3(-projectile.xDecalImpact, 0, 0);
                }
                else
                {
                    impactPosition = this.transform.position;
                }

                // The first hit of a volley records how many hits the attacker announced, starts
                // the defender's animation (except Shield and EqNok) and registers the hurt for
                // the current slot.
                if (receiveParticle == 1)
                {
                    opponentCycle = opponent.cycleCount;

                    if (((playAnim && currentAnimation.action != SpiritAnimation.Actions.Shield) && (currentAnimation.action != SpiritAnimation.Actions.EqNok)))
                    {
                        PlayAnimation(currentAnimation);
                    }

                    FighterManager.instance.LifeManager.StartHurt(opponentCycle, player, _fightSystem.CurrentSlot);
                }
                animator.speed = 1f;
                opponent.animator.speed = 1f;

                // damageDeals fires only on the hit that brings the count to the announced total.
                if (receiveParticle == opponentCycle && damageDeals != null)
                {
                    damageDeals();
                }

                bool conditionsAtkOk = opponent.currentAnimation.action == SpiritAnimation.Actions.AtkOk;
                conditionsAtkOk |= opponent.currentAnimation.action == SpiritAnimation.Actions.AtkNok;
                bool conditionsEqOk = (opponent.currentAnimation.action == SpiritAnimation.Actions.EqOk);
                conditionsEqOk |= (opponent.currentAnimation.action == SpiritAnimation.Actions.EqNok);
                bool isCalqueOperation = (currentAnimation.action == SpiritAnimation.Actions.EqNok) || (currentAnimation.action == SpiritAnimation.Actions.EqOk);

                // Impact effects need a particle on the group's first entry, and an attacker whose
                // action is AtkOk, AtkNok, EqOk or EqNok. The entry used depends on the pairing:
                // AtkNok against Hurt uses entry 1, AtkNok against Shield uses entry 2, a mirrored
                // Eq exchange uses the last entry, and every other case uses entry 0.
                if (currentAnimation.particles[_iterator].particleList[0].Particle != null)
                {
                    if (conditionsAtkOk || conditionsEqOk)
                    {
                        GameObject InstantiatedParticle = null;
                        if (opponent.currentAnimation.action == SpiritAnimation.Actions.AtkNok && currentAnimation.action == SpiritAnimation.Actions.Hurt)
                        {
                            ParticleAnimation particleAnimation = currentAnimation.particles[_iterator].particleList[1];
                            if (particleAnimation.Particle != null)
                            {
                                InstantiatedParticle = objectPooler.GetObject(currentAnimation.action, particleAnimation, player);
                            }
                            particleAnimation = null;
                        }
                        else if (opponent.currentAnimation.action == SpiritAnimation.Actions.AtkNok && currentAnimation.action == SpiritAnimation.Actions.Shield)
                        {
                            ParticleAnimation particleAnimation = currentAnimation.particles[_iterator].particleList[2];
                            if (particleAnimation.Particle != null)
                            {
                                InstantiatedParticle = objectPooler.GetObject(currentAnimation.action, particleAnimation, player);
                            }
                            particleAnimation = null;
                        }
                        else if (isCalqueOperation && conditionsEqOk)
                        {
                            ParticleAnimation particleAnimation = currentAnimation.particles[_iterator].particleList[currentAnimation.particles[_iterator].particleList.Count - 1];
                            if (particleAnimation.Particle != null)
                            {
                                InstantiatedParticle = objectPooler.GetObject(currentAnimation.action, particleAnimation, player);
                            }
                            particleAnimation = null;
                        }
                        else
                        {
                            InstantiatedParticle = objectPooler.GetObject(currentAnimation.action, currentAnimation.particles[_iterator].particleList[0], player);
                        }

                        if (InstantiatedParticle != null)
                        {
                        PlayerFXAdapter skin = InstantiatedParticle.GetComponent<PlayerFXAdapter>();
                        if (skin != null)
                        {
                            skin.Init(player);
                        }

                        Vector3 loc = currentAnimation.particles[_iterator].particleList[0].position;

                        if (player == Player.Player2)
                        {
                            loc = loc.Reverse(VectorExtension.Axe.X);
                        }

                        // The impact is placed at half the fighter's bounds height, offset by
                        // entry 0's position, with x mirrored for Player2.
                        InstantiatedParticle.transform.position = this.transform.position+new Vector3(0,thisBounds.size.y/2f,0)+loc;

                        InstantiatedParticle.SetActive(true);
                        }
                    }
                }

                if (playAnim)
                {
                    SpiritAnimation.Actions actionType = currentAnimation.action;
                    SpiritAnimation.Actions opponentActionType = opponent.currentAnimation.action;

                    // The last hit ends the chain, except for EqNok. A Hurt or EqNok defender hit
                    // between its first and last hit sets Hit instead, so the hurt loop replays.
                    if (receiveParticle == opponentCycle && actionType != SpiritAnimation.Actions.EqNok)
                    {
                        ExitChain();
                    }
                    else
                    {
                        if (actionType == SpiritAnimation.Actions.Hurt || actionType == SpiritAnimation.Actions.EqNok)
                        {
                            if (receiveParticle != 1 && receiveParticle < opponentCycle)
                            {
                                animator.SetBool("Hit", true);
                            }
                        }
                    }

                    // Hurt and EqNok defenders get a "ShockM" camera shake from hammers and
                    // "Shock" from Atk or EqOk. Other defenders shake only for hammers.
                    if (actionType == SpiritAnimation.Actions.Hurt || actionType == SpiritAnimation.Actions.EqNok)
                    {
                        if (opponentActionType == SpiritAnimation.Actions.Hammer)
                        {
                            animatorCam.SetTrigger("ShockM");
                        }
                        else if (opponentActionType == SpiritAnimation.Actions.Atk || opponentActionType == SpiritAnimation.Actions.EqOk)
                        {
                            animatorCam.SetTrigger("Shock");
                        }
                    }
                    else
                    {
                        if (opponentActionType == SpiritAnimation.Actions.Hammer)
                        {
                            animatorCam.SetTrigger("Shock");
                        }
                    }
                }

                if (receiveParticle > 1)
                    FighterManager.instance.LifeManager.NextHurt(player);

                if (opponent.currentAnimation.action == SpiritAnimation.Actions.Hammer)
                {
                    Transform spineHeadTransform = GetComponent<SkeletonUtility>().GetBoneTransform("Particle_Head");
                    OnomatopoeiaManager.StartRandomAnimation(spineHeadTransform.position,player == Player.Player2);
                }

                // Moves the received-hit counter forward. For example, an announced total of 3
                // goes from 1 to 2 to 3, and the third hit sets _lastCycleDone so a fourth is
                // dropped. With a single announced hit the counter stays at 1.
                if (opponentCycle != 1 && receiveParticle < opponentCycle)
                {
                    receiveParticle++;
                    _lastCycleDone = false;
                }
                else if (opponentCycle != 1 && receiveParticle == opponentCycle)
                {
                    _lastCycleDone = true;
                }
            }
        }
        // Impact sound chosen by this fighter's action, played for every call that gets past the
        // early return.
        if (currentAnimation.action == SpiritAnimation.Actions.Shield)
        {
            SoundManager.PlayFX(SoundManager.FXSound.ShieldImpact, false, false, true);
        }
        else if (currentAnimation.action == SpiritAnimation.Actions.Def)
        {
            SoundManager.PlayFX(SoundManager.FXSound.HitDefended, false, false, true);
        }
        else if (currentAnimation.action == SpiritAnimation.Actions.Hurt || currentAnimation.action == SpiritAnimation.Actions.EqNok)
        {
            SoundManager.PlayFX(SoundManager.FXSound.Hit, false, false, true);
        }
    }
    /// <summary>
    /// The first call stores the sequence list and the callback; later calls append their slots and
    /// keep the first callback. Once the opponent also has sequences, the shared flag lets Update
    /// start the first slot. The opponent must already be assigned.
    /// </summary>
    public void InitAnimation(Dictionary<int, SpiritAnimation> anims, Action callback)
    {
        if (this.anims == null)
        {
            this.anims = anims.Values.ToList();
            this.callback = callback;
        }
        else
            this.anims.AddRange(anims.Values.ToList());

        if (opponent.anims != null && opponent.anims.Count > 0)
        {
            isBothReady = true;
        }
    }

    public void Printf(string _Message)
    {
    }

    /// <summary>
    /// Removes the static event subscription and, only if Init ran, the kill subscription, then
    /// drops references. It also nulls the flag shared with the other fighter; the next fighter's
    /// Awake sets it back to false.
    /// </summary>
    void OnDestroy()
    {
        EventBehaviour.OnStateBehaviourHandler -= EventBehaviour_OnStateBehaviourHandler;
        if (_init && FighterManager.instance != null)
            FighterManager.instance.Fighters[(int)player].LifeFighter.fighterKilled -= LifeFighter_fighterKilled;
        objectPooler = null;
        currentAnimation = null;
        animTest = null;
        anims = null;
        _currentParticle = null;
        opponent = null;
        _fightSystem = null;
        isBothReady = null;
        animator = null;
        for (int i = 0; i < bones.Length; i++)
            bones[i] = null;
        bones = null;
        ownMark = null;
        limit = null;
        animatorCam = null;
        animKO = null;
        callback = null;
        objectPooler = null;
        _shield = null;
        hammer = null;

        darkAura = null;

        damageDeals = null;
        spiritInitialized = null;

        _hammerLayering = null;
    }

    /// <summary>
    /// Delegate signature for setting an animator state together with a cycle count and a speed.
    /// </summary>
    public delegate void SetState(Animator animator,SpiritAnimation.Animations animation, int cycle, float speed);
}

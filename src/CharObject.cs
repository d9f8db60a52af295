/*
 * Base class for Spine-animated characters: it maps each ECharStatus to a configured animation on
 * track 0, keeps live combat stats beside their defaults, and listens to the skeleton's animation
 * callbacks. A Spine event whose name equals the attack animation's name calls HandleEventAttack,
 * and the end of a non-looping animation returns the character to Idle and then calls
 * HandleEventAnimationState_Complete, so subclasses react through those overrides. Most combat
 * methods are empty virtual hooks. Delayed work is scheduled with UtilFunctions.WaitForSecond
 * keyed on this GameObject.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class CharObject : MonoBehaviour
{
    [SerializeField]
    [SpineAnimation]
    private string _idlAnimationName;
    [SerializeField]
    [SpineAnimation]
    private string _moveAnimationName;

    [SerializeField]
    [SpineAnimation]
    private string _attackAnimationName;
    [SerializeField]
    [SpineAnimation]
    private string _buffAnimationName;
    [SerializeField]
    [SpineAnimation]
    private string _stunAnimationName;

    protected SkeletonAnimation spineAnim;
    protected Spine.AnimationState spineAnimState;

    protected BaseEffectHandler effectHandler;
    protected List<EffectData> buffList = null;
    protected List<EffectData> debuffList = null;

    protected int ID;
    protected string Name;
    protected float defaultHP;
    [SerializeField]
    protected float HP;
    [SerializeField]
    protected float Dame;
    protected float defaultDame;
    [SerializeField]
    protected float Defense;
    protected float defaultDefense;
    protected float defaultCountDownReset;
    protected float CountDownReset;
    protected float CountDown;
    protected bool isBlockingCharAction;
    protected int currentLevel;

    [SerializeField]
    protected ECharStatus _currentStatus;

    public CharObjectType charObjectType;
    protected bool isCanATK;

    public ECharStatus CurrentStatus
    {
        get
        {
            return _currentStatus;
        }
    }
    public virtual float CurrentHP { get { return HP; } set { HP = value; } }
    public float DefaultHP
    {
        get
        {
            return defaultHP;
        }
    }

    protected virtual void Awake()
    {
        // If no SkeletonAnimation is found, spineAnimState stays null and PlayAnimations and
        // IsFinishedCurrentAnimation take their early returns.
        spineAnim = GetComponent<SkeletonAnimation>();

        if (null != spineAnim)
        {
            spineAnimState = spineAnim.AnimationState;

            if (spineAnim.AnimationState != null)
            {
                //Delegate callback cho sự kiện animation ở đây
                spineAnim.AnimationState.Event += HandleEvent;
                // Spine raises Complete at the end of each loop of a looping animation too;
                // AnimationState_Complete filters those out.
                spineAnim.AnimationState.Complete += AnimationState_Complete;
            }
        }


    }

    public GameObject SelfGo()
    {
        return gameObject;
    }

    public Transform SelfTrans()
    {
        return transform;
    }

    public Vector3 GetPos()
    {
        return new Vector3(transform.position.x, transform.position.y, transform.position.z);
    }

    /// <summary>
    /// Subclasses check this before calling into effectHandler, which this class does not assign.
    /// </summary>
    protected bool IsEffectValid { get { return null != effectHandler; } }

    public virtual void UpdateCharStatus(ECharStatus inputStatus, float timeScale = 1f)
    {
        switch (inputStatus)
        {
            case ECharStatus.Idle:
                PlayAnimations(_idlAnimationName, true, 0, timeScale);
                break;
            case ECharStatus.Attack:
                PlayAnimations(_attackAnimationName, false, 0, timeScale);
                break;
            case ECharStatus.Moving:
                // Moving loops, so it restarts only on a change of status; repeating Moving every
                // frame keeps the walk cycle running instead of snapping back to its first frame.
                // Other statuses restart their animation on every call.
                if (_currentStatus != inputStatus)
                {
                    PlayAnimations(_moveAnimationName, true, 0, timeScale);
                }
                break;
            case ECharStatus.Buff:
                PlayAnimations(_buffAnimationName, true, 0, timeScale);
                break;
            case ECharStatus.Stunned:
                PlayAnimations(_stunAnimationName, false, 0, timeScale);
                break;
        }
        // The status is recorded even when the matching animation name is empty and nothing plays.
        _currentStatus = inputStatus;
    }

    public virtual void Init(GamePlayController control, object data, CharObjectType type)
    {
        charObjectType = type;
        // Each Init creates fresh, empty buff and debuff lists; stats are left to the subclass.
        buffList = new List<EffectData>();
        debuffList = new List<EffectData>();
    }

    public virtual void Init(GamePlayController control, float inputHP, float inputDmg, float inputDefense, float inputCountdownReset, CharObjectType type)
    {
        charObjectType = type;
        CurrentHP = inputHP;
        Dame = inputDmg;
        Defense = inputDefense;
        // Only the live values are set here; defaultHP, defaultDame and defaultDefense, which
        // ResetGame restores, are left as they were.
        defaultCountDownReset = inputCountdownReset;
        CountDownReset = inputCountdownReset;
        isCanATK = false;
        // Starting at the full reset value makes the first attack wait one whole cooldown.
        CountDown = CountDownReset;
    }
    public virtual void SetTimeScale(float timeScale)
    {
        spineAnimState.TimeScale = timeScale;
    }

    #region Animation Handler

    private void PlayAnimations(string animationName, bool isLoop, float delay = 0, float timeScale = 1f)
    {
        if (spineAnimState == null)
        {
            return;
        }
        if (!string.IsNullOrEmpty(animationName))
        {
            // The time scale is applied at once even when the animation itself is delayed.
            spineAnimState.TimeScale = timeScale;
            if (delay != 0)
            {
                UtilFunctions.WaitForSecond(delay, gameObject, delegate ()
                {
                    spineAnimState.SetAnimation(0, animationName, isLoop);
                });
            }
            else
            {
                // SetAnimation on track 0 replaces whatever is playing there.
                spineAnimState.SetAnimation(0, animationName, isLoop);
            }
        }
    }

    public virtual void PlayBuffAnimation()
    {
        // Actions are blocked for a fixed 1 second regardless of the buff animation's length;
        // because this plays it without looping, its end also sends the character to Idle through
        // AnimationState_Complete.
        isBlockingCharAction = true;
        PlayAnimations(_buffAnimationName, false, 0, 1f);
        UtilFunctions.WaitForSecond(1, gameObject, delegate ()
        {
            isBlockingCharAction = false;
        });
    }

    public bool IsFinishedCurrentAnimation()
    {
        if (spineAnimState == null)
            return false;
        // No entry on track 0 counts as finished, while a character without a Spine state reports
        // unfinished.
        if (spineAnimState.GetCurrent(0) == null)
        {
            return true;
        }
        return spineAnimState.GetCurrent(0).IsComplete;
    }

    #endregion

    public virtual void Normal_Attack(object target) { }
    protected virtual void Aura() { }
    public virtual void Skill(object targets) { }
    public virtual void RecievedDame(float dame) { }
    public virtual void RecievedDame(float dame, ATK_Direction dir, bool isTransArmor) { }
    public virtual void ReceiveEffect() { }
    public virtual void ReceiveDebuff(EDebuff undeadDebuff, CharObjectType charGaveDebuff) { }
    public virtual void ApplyBuffs(EBuff inputBuff) { }
    public virtual void ApplyDebuff() { }
    public virtual void Die() { }

    public virtual void HandleEventAttack() { }
    public virtual void HandleEventAnimationState_Complete() { }

    public virtual void ResetGame()
    {
        HP = defaultHP;
        Dame = defaultDame;
        Defense = defaultDefense;
        // With CountDown at 0, a countdown check such as MotherTree.Normal_Attack treats the
        // attack as ready on its next call.
        CountDown = 0;
        isBlockingCharAction = false;
        currentLevel = 0;
        _currentStatus = ECharStatus.Idle;
        isCanATK = false;
    }

    private void HandleEvent(Spine.TrackEntry trackEntry, Spine.Event e)
    {
        // HandleEventAttack runs only if the attack animation carries a Spine event named exactly
        // like the animation.
        if (e.Data.Name == _attackAnimationName)
        {
            HandleEventAttack();
        }
    }

    private void AnimationState_Complete(Spine.TrackEntry trackEntry)
    {
        // Idle, Moving and Buff played through UpdateCharStatus loop and are skipped here; Attack
        // and Stunned end here. Status becomes Idle before the hook runs, so overrides already see
        // Idle.
        if (!trackEntry.Loop)
        {
            UpdateCharStatus(ECharStatus.Idle);
            HandleEventAnimationState_Complete();
        }
    }

    void OnDestroy()
    {
        // Passes this GameObject to UtilFunctions.KillWaiting, the same key the delayed callbacks
        // above were scheduled under.
        UtilFunctions.KillWaiting(gameObject);
    }
}

/*
 * An enemy unit built on CharObject. Init copies HP, attack, defense and attack cooldown from its
 * config item, and the position item decides the stop point it walks to. UpdateMovement applies
 * any push first and then walks the unit left until it reaches that stop; Normal_Attack runs the
 * cooldown and enters Attack status, and HandleEventAttack deals the hit. Incoming damage is cut
 * by defense and by a guarded direction, and Die passes the unit to GamePlayController.UndeadDie
 * one second later. Undead 4, 6, 7 and 8 have their own rules.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Undead : CharObject
{
    /// <summary>
    /// Added to the position on each Init, before the stop position copies its y.
    /// </summary>
    [SerializeField]
    private Vector3 offsetPosition;
    private ConfigUndeadItem_Parse mData;
    private ConfigUndeadsPositionItem_Parse mPositionData;
    private GamePlayController gameControl;

    /// <summary>
    /// Point the unit walks left to; UpdateMovement puts x back on it whenever the unit is found
    /// left of it.
    /// </summary>
    [SerializeField]
    private Vector3 stopPosition;
    private float moveSpeed;

    /// <summary>
    /// isSkill7Actived limits undead 7's self-destruct to one use; isDead blocks walking, attacks,
    /// skills and a second Die.
    /// </summary>
    private bool isSkill7Actived;
    private bool isDead;
    /// <summary>
    /// Added to both CurrentDef and CurrentDame; each Aura buff adds 50, and only the death of
    /// undead 8 sets it back to 0.
    /// </summary>
    private float AuraBonus;
    private CharObject mTarget;

    public ConfigUndeadItem_Parse UndeadData => this.mData;
    public float MoveSpeed { 
        get { return moveSpeed; }
        set {
            moveSpeed = value;
        }
    }

    public int GetID { get { return this.mData.ID; } }

    public bool IsCanContinueMove
    {
        get { return mPositionData.ContinueMove_P; }
    }

    /// <summary>
    /// The slow takes a share of the current speed, and its restore callback adds back that same
    /// amount: -2 slowed 50% twice goes to -1 and then -0.5 (amounts -1 and -0.5), and both
    /// restores bring it back to -2. A 100% slow stops the unit and shows the stun, which any
    /// restore hides.
    /// </summary>
    public void SlowDownEffect(float percent, float time)
    {
        // Reduce speed
        float slowdownAmount = MoveSpeed * percent / 100f;
        MoveSpeed -= slowdownAmount;

        if (percent >= 100)
        {
            effectHandler.PlayDebuffEffect(EDebuff.Stun, true);
        }

        UtilFunctions.WaitForSecond(time, gameObject, () =>
        {
            MoveSpeed += slowdownAmount;
            effectHandler.PlayDebuffEffect(EDebuff.Stun, false);
        });
    }

    private bool _hideFromPlantAttack;
    public bool HideFromPlantAttack
    {
        get => _hideFromPlantAttack;
        set => _hideFromPlantAttack = value;
    }

    /// <summary>
    /// Write-only; each set lowers Defense by value percent of defaultDame, e.g. 20 with
    /// defaultDame 50 lowers it by 10, and repeated sets add up.
    /// </summary>
    public float MinusDefPercent
    {
        set => this.Defense -= value * defaultDame / 100f;
    }

    public float CurrentDef
    {
        get
        {
            return this.Defense + AuraBonus;
        }
    }

    public float CurrentDame
    {
        get
        {
            return this.Dame + AuraBonus;
        }
    }

    // Global Control Functions
    public void ChangeCountdownTime(float time)
    {
        CountDown = time;
    }
    public UnDeadType GetUndeadType()
    {
        return mData.Type_P;
    }
    public void ChangeUndeadType(UnDeadType inputType)
    {
        this.mData.Type_P = inputType;
    }
    /// <summary>
    /// On null data only the animation is hidden and no stats are set. SetUpMovement reads
    /// mPositionData, so that must be set before this runs, as the four-argument Init does.
    /// </summary>
    public override void Init(GamePlayController control, object data, CharObjectType type)
    {
        base.Init(control, data, type);

        if (data == null)
        {
            spineAnim?.gameObject.SetActive(false);
            return;
        }
        spineAnim.gameObject.SetActive(true);

        this.effectHandler = GetComponentInChildren<UndeadEffectHandler>();
        this.gameControl = control;
        this.mData = (ConfigUndeadItem_Parse)data;
        isCanATK = false;
        defaultHP = mData.Hp;
        defaultDame = mData.ATK;
        defaultDefense = mData.DEF;
        this.CurrentHP = mData.Hp;
        this.Dame = mData.ATK;
        this.Defense = mData.DEF;
        defaultCountDownReset = mData.CD_ATK;
        CountDownReset = mData.CD_ATK;
        CountDown = 0;

        effectHandler.OnFinishPlayAttackEffect_Delegate = OnFinishPlayAttackEffect_Handler;

        transform.position = transform.position + offsetPosition;
        this.SetUpMovement(this.mData, this.mPositionData);
    }
    /// <summary>
    /// Stores the position item before the base Init reads it, starts the unit Moving and resets
    /// the once-per-life flags.
    /// </summary>
    public void Init(GamePlayController control, ConfigUndeadItem_Parse data, ConfigUndeadsPositionItem_Parse positionData, CharObjectType type)
    {
        this.mPositionData = positionData;
        this.Init(control, data, type);
        UpdateCharStatus(ECharStatus.Moving);
        // CancelInvoke drops repeats from an earlier Init, so undead 8 runs one auto-die check,
        // first after 3 seconds and then each second.
        CancelInvoke();
        if (this.mData.ID == 8) // KaElTon auto die if he is the last undead on field
        {
            InvokeRepeating(nameof(CheckUndeadAutoDie), 3f, 1f);
        }
        // Skill7: Can only be activated 1 times
        isSkill7Actived = false;
        isDead = false;
    }

    void CheckUndeadAutoDie()
    {
        // Dies once CurrentActiveUndeads holds no undead with another ID, which includes several
        // 8s left on their own.
        var otherUndead = ManualSingletonMono<GamePlayController>.Instance.CurrentActiveUndeads.Find(x => x.GetID != 8);
        if (otherUndead == null)
            Die();
    }

    public int GetEnergyGain
    {
        get{
            return this.mData.Energy;
        }
    }

    // Movement Section ******************************************
    private void SetUpMovement(ConfigUndeadItem_Parse data, ConfigUndeadsPositionItem_Parse positionData)
    {
        this.LoadStopPositionFromConfig();

        // e.g. SLOT_WIDTH 2 and Movement 4 give -0.5 units per second.
        this.MoveSpeed = GamePlayConst.SLOT_WIDTH / data.Movement * -1; // Speed left
    }

    /// <summary>
    /// A ground unit whose path is blocked stops 1.5 units right of the blocker, so it halts behind
    /// it while walking left; the new stop has z 0.
    /// </summary>
    public void UpdateStopPosition(Vector3 inputPosition)
    {
        if (this.IsObstruct(inputPosition))
        {
            stopPosition = new Vector3(inputPosition.x + 1.5f, inputPosition.y);
        }
    }

    /// <summary>
    /// StopPos "0.5" means one step (1.94) left of slot 0, or four steps for air units; other
    /// values are 1-based slot numbers, so "3" reads UndeadSlotPosition(2), and a non-integer makes
    /// Int32.Parse throw.
    /// </summary>
    public void LoadStopPositionFromConfig()
    {
        if ("0.5" == this.mPositionData.StopPos)
        {
            stopPosition = this.gameControl.UndeadSlotPosition(0);
            if (this.IsFlyType())
            {
                this.stopPosition.x = this.stopPosition.x - 1.94f * 4;
            }
            else
            {
                this.stopPosition.x = this.stopPosition.x - 1.94f;
            }
        }
        else
        {
            this.stopPosition = this.gameControl.UndeadSlotPosition(Int32.Parse(this.mPositionData.StopPos) - 1);
        }
        this.stopPosition.y = this.gameObject.transform.position.y;
    }

    /// <summary>
    /// Blocked when the remaining walk is at least the gap between the stop and the input: at x 10
    /// with stop 2 the walk is 8, so an input at 5 (gap 3) blocks. Air units are never blocked.
    /// </summary>
    public bool IsObstruct(Vector3 inputPosition)
    {
        float autoMoveDist = UtilFunctions.DistanceIgnoreYZ(this.gameObject.transform.position, this.stopPosition);
        float distToObstruct = UtilFunctions.DistanceIgnoreYZ(this.stopPosition, inputPosition);
        if (!this.IsFlyType() && autoMoveDist >= distToObstruct)
        {
            return true;
        }
        return false;
    }

    public bool CanMove()
    {
        // True while more than one frame's step remains; otherwise UpdateMovement snaps to the
        // stop instead of overshooting.
        float moveStep = this.MoveSpeed * Time.deltaTime;
        return UtilFunctions.DistanceIgnoreYZ(this.gameObject.transform.position, this.stopPosition) > Mathf.Abs(moveStep);
    }

    public bool IsFlyType()
    {
        return this.mData != null && this.mData.Type_P == UnDeadType.Air;
    }

    public void UpdateMovement()
    {
        // A unit left of its stop, such as after a push, is put back on it and idled.
        if (this.gameObject.transform.position.x < this.stopPosition.x)
        {
            this.gameObject.transform.position = new Vector3(this.stopPosition.x, transform.position.y, this.gameObject.transform.position.z);
            UpdateCharStatus(ECharStatus.Idle);
        }

        // Pushes run before the status checks, so they move the unit even when it is dead, blocked
        // or not Moving.
        UpdateMovementByExternalForce();

        // Skip update based on character status
        if (isBlockingCharAction || isDead) return;
        this.CheckIsCanContinueMove();
        if (ECharStatus.Moving != this.CurrentStatus) return;

        // Within 0.1 of the stop, ground units go Idle while air units stay Moving without taking
        // a step.
        if (Mathf.Abs(UtilFunctions.DistanceIgnoreYZ(transform.position, stopPosition)) < 0.1f)
        {
            if (IsFlyType())
            {
                // Air type always moving around the stop position
                UpdateCharStatus(ECharStatus.Moving);
                return;
            }
            UpdateCharStatus(ECharStatus.Idle);
            return;
        }
        float moveStep = this.MoveSpeed * Time.deltaTime;
        if (!this.CanMove())
        {
            UpdateCharStatus(ECharStatus.Idle);
            this.gameObject.transform.position = new Vector3(this.stopPosition.x, transform.position.y, this.gameObject.transform.position.z);
        }
        else
        {
            this.gameObject.transform.position = new Vector3(this.gameObject.transform.position.x + moveStep, transform.position.y, this.gameObject.transform.position.z);
        }
    }

    #region External Force Section

    private float _externalForce_Strength = 12;
    public bool IsMovingByExternalForce()
    {
        return _externalForce_isAffect;
    }

    bool _externalForce_isAffect;
    Vector3 _externalForce_Position;
    /// <summary>
    /// Starts or retargets a push; only the target x is used, from the next UpdateMovement on.
    /// </summary>
    public void MoveToPositionByExternalForce(Vector3 externalPosition, float externalForceStrength = 12)
    {
        _externalForce_isAffect = true;
        _externalForce_Position.x = externalPosition.x;
        _externalForce_Position.y = externalPosition.y;
        _externalForce_Position.z = this.transform.position.z;
        _externalForce_Strength = externalForceStrength; // Strength of whirlpool
    }

    private void UpdateMovementByExternalForce()
    {
        if (!_externalForce_isAffect) return;
        // e.g. strength 12 at 50 frames per second moves 0.24 per frame, so a 3-unit push takes
        // about 13 frames.
        var moveStep = _externalForce_Strength * Time.deltaTime;
        // Only x is moved, so only the x distance decides the finish; y is left as it is.
        if (UtilFunctions.DistanceIgnoreYZ(this.gameObject.transform.position, _externalForce_Position) <= Mathf.Abs(moveStep))
        {
            Debug.Log("Reach external force stop position");
            this.gameObject.transform.position = new Vector3(_externalForce_Position.x, transform.position.y, transform.position.z);
            _externalForce_isAffect = false;
            UpdateCharStatus(ECharStatus.Moving);
        }
        else
        {
            this.gameObject.transform.position = new Vector3(
                this.gameObject.transform.position.x + moveStep * Mathf.Sign(_externalForce_Position.x - transform.position.x),
                this.gameObject.transform.position.y,
                this.gameObject.transform.position.z);
        }
    }
    #endregion

    /// <summary>
    /// Sets Lock directly; UpdateMovement walks only Moving units and CheckIsCanContinueMove only
    /// wakes Idle ones, so the unit stays put until Unfreeze.
    /// </summary>
    public void Freeze()
    {
        this._currentStatus = ECharStatus.Lock;
        StartCoroutine(UpdateFreezePosition());
    }

    /// <summary>
    /// After 1.5 seconds the unit sinks toward 2 below its height at Freeze time, easing a share of
    /// the gap each frame; once the status leaves Lock it rises back at a quarter of that rate and
    /// ends on the original height. An Unfreeze within the first 1.5 seconds skips the sink.
    /// </summary>
    private IEnumerator UpdateFreezePosition()
    {
        // reduce y
        float originalHeight = this.transform.position.y;
        float freezeHeight = this.transform.position.y - 2f;
        
        // wait for a second
        yield return new WaitForSeconds(1.5f);
        
        while(_currentStatus == ECharStatus.Lock)
        {
            yield return new WaitForEndOfFrame();

            if (Mathf.Abs(this.transform.position.y - freezeHeight) < 0.1f)
            {
                this.transform.position = new Vector3(this.transform.position.x, freezeHeight, this.transform.position.z);
            }
            else
            {
                var yTo = Mathf.Lerp(this.transform.position.y, freezeHeight, Time.deltaTime * 4f);
                this.transform.position = new Vector3(this.transform.position.x, yTo, this.transform.position.z);
            }
        }

        while (Mathf.Abs(this.transform.position.y - originalHeight) > 0.1f)
        {
            yield return new WaitForEndOfFrame();
            var yTo = Mathf.Lerp(this.transform.position.y, originalHeight, Time.deltaTime * 1f);
            this.transform.position = new Vector3(this.transform.position.x, yTo, this.transform.position.z);
        }

        this.transform.position = new Vector3(this.transform.position.x, originalHeight, this.transform.position.z);
    }

    public void Unfreeze()
    {
        this._currentStatus = ECharStatus.Moving;
    }

    public bool IsCurrentTargetInsideAttackRange(CharObject inputTarget)
    {
        float charXPos = GetPos().x;
        float targetXPos = inputTarget.GetPos().x;
        float distanceX = charXPos - targetXPos;
        // Reach is ATK_Range slots in x, e.g. ATK_Range 2 with SLOT_WIDTH 2 gives 4 units; range 0
        // means contact, met within OFFSET_MOTHERTREE_UNDEAD of the target.
        float dameRange = this.mData.ATK_Range * GamePlayConst.SLOT_WIDTH;
        if (
            (dameRange == 0 && Mathf.Abs(UtilFunctions.DistanceIgnoreYZ(transform.position, inputTarget.GetPos())) < GamePlayConst.OFFSET_MOTHERTREE_UNDEAD)
            || Mathf.Abs(distanceX) <= dameRange)
        {
            return true;
        }
        return false;
    }

    public void CheckIsCanContinueMove()
    {
        if (this.CurrentStatus != ECharStatus.Idle) return;

        // Only range-0 units still farther than OFFSET_MOTHERTREE_UNDEAD from the mother tree are
        // woken.
        if (this.mData.ATK_Range == 0 && Mathf.Abs(UtilFunctions.DistanceIgnoreYZ(transform.position, ManualSingletonMono<GamePlayController>.Instance.CurrentMotherTree.GetPos())) > GamePlayConst.OFFSET_MOTHERTREE_UNDEAD) // Mother Tree is easy, Our Undead Is Bomb
        {
            if (IsCanContinueMove)
            {
                // It resumes only if no active ground undead is held in place by its config, with
                // a new stop one step (1.94) left of slot 0.
                var otherBlockingCanContinueMoveUndead = ManualSingletonMono<GamePlayController>.Instance
                    .CurrentActiveUndeads.Find(x => x != null && !x.IsFlyType() && !x.IsCanContinueMove);
                if (otherBlockingCanContinueMoveUndead == null)
                {
                    Debug.Log("Switch to moving");
                    stopPosition = gameControl.UndeadSlotPosition(0);
                    stopPosition.x -= 1.94f;
                    UpdateCharStatus(ECharStatus.Moving);
                }
            }
            if(this.mData.ID == 6)
            {
                UpdateCharStatus(ECharStatus.Moving);
            }
        }
    }

    public override void Normal_Attack(object target)
    {
        if (isBlockingCharAction || isDead) return;
        if (this.mData == null || target == null || this.mData.CD_ATK <= 0)
        {
            return;
        }
        base.Normal_Attack(target);

        // The cooldown runs on every call, target or not: at 0 it reloads to CountDownReset and
        // arms, otherwise it drops by deltaTime. Init sets CountDown to 0, so the first call arms;
        // with CD_ATK 2 the next arm comes about 2 seconds later.
        if (this.CountDown <= 0)
        {
            CountDown = CountDownReset;
            isCanATK = true;
        }
        else
        {
            CountDown -= Time.deltaTime;
        }
        if (!isCanATK) return;

        mTarget = target as CharObject;
        // An armed attack waits for a CharObject target in range; this only enters Attack status,
        // and HandleEventAttack deals the damage.
        if (mTarget == null || !IsCurrentTargetInsideAttackRange(mTarget)) return;

        isCanATK = false;

        UpdateCharStatus(ECharStatus.Attack);
        Debug.Log("Undead -> ATK");
    }

    public override void Skill(object targets)
    {
        if (this.mData == null || isDead)
        {
            return;
        }
        base.Skill(targets);

        mTarget = targets as CharObject;

        if (IsEffectValid)
        {
            // 4 has no skill here, 7 self-destructs, and other IDs go to the effect handler with
            // the current level.
            switch (this.mData.ID)
            {
                case 4: // Bird
                    break;
                case 7: //RandomDie - MiniBomb
                    {
                        if (this.mData.ID == 7 && isSkill7Actived)
                            return;
                        // Undead 7 acts once within 0.1 of its stop: the effect shows its current
                        // HP, and 0.8 seconds later, if still alive, it deals its HP at that
                        // moment and dies; e.g. 300 shown but hit down to 120 meanwhile deals 120.
                        if (Mathf.Abs(UtilFunctions.DistanceIgnoreYZ(transform.position, this.stopPosition)) < 0.1f)
                        {
                            isSkill7Actived = true;
                            CharObject motherTree = targets as CharObject;
                            PlayFXATK(motherTree, new DameData() { dame = CurrentHP });
                            UtilFunctions.WaitForSecond(0.8f, gameObject, () =>
                            {
                                if (this.CurrentHP > 0 && motherTree != null)
                                {
                                    motherTree.RecievedDame(this.CurrentHP);
                                    this.Die();
                                }
                            });
                        }
                    }
                    break;
                default:
                    effectHandler.DoSkillAttack(this.mData.ID, targets, currentLevel);
                    break;
            }
        }
    }

    public override void RecievedDame(float dame)
    {
        var previousHP = CurrentHP;
        // Defense is taken from each hit. A hit below CurrentDef does nothing, and the hit effect
        // plays only when HP actually fell.
        this.CurrentHP -= (dame - this.CurrentDef);
        // e.g. 30 damage against CurrentDef 10 removes 20 HP; 5 damage would add 5 and is undone
        // here.
        if (this.CurrentHP > previousHP) this.CurrentHP = previousHP;
        if (previousHP - CurrentHP > 0)
        {
            PlayFXRecievedDamged(previousHP - CurrentHP);
        }
        if (CurrentHP <= 0)
        {
            Die();
        }
    }

    public void ReceiveHeal(float heal)
    {
        // The effect shows the requested heal even when capped: 900 of 1000 HP healed by 200 ends
        // at 1000 and shows 200.
        if (CurrentHP >= DefaultHP) return;

        this.CurrentHP += heal;
        if (CurrentHP > DefaultHP)
        {
            CurrentHP = DefaultHP;
        }

        ((UndeadEffectHandler)effectHandler).PlayReceivedHealEffect(heal);
    }

    public override void RecievedDame(float dame, ATK_Direction dir, bool isTransArmor)
    {
        var previousHP = CurrentHP;
        // Pierced hits ignore defense. A hit from the direction the undead guards gives back 100
        // HP, which can cancel the hit but never heal.
        this.CurrentHP -= (dame - (isTransArmor ? 0 : this.CurrentDef));
        // e.g. 150 damage, CurrentDef 20, from the guarded front: 130 lost, 100 given back, net
        // 30. A pierced 50-damage hit from the guarded side would gain 50, is cut to 0 below, and
        // plays no effect.
        switch (dir)
        {
            case ATK_Direction.Front:
                if (this.mData.DEF_MOD_P == UndeadDefence.Front) this.CurrentHP += 100;
                break;
            case ATK_Direction.Back:
                if (this.mData.DEF_MOD_P == UndeadDefence.Back) this.CurrentHP += 100;
                break;
            case ATK_Direction.Top:
                if (this.mData.DEF_MOD_P == UndeadDefence.Top) this.CurrentHP += 100;
                break;
            case ATK_Direction.Bottom:
                if (this.mData.DEF_MOD_P == UndeadDefence.Bottom) this.CurrentHP += 100;
                break;
        }
        if (this.CurrentHP > previousHP) this.CurrentHP = previousHP;
        if (previousHP - CurrentHP > 0)
        {
            PlayFXRecievedDamged(previousHP - CurrentHP);
        }
        if (CurrentHP <= 0)
        {
            Die();
        }
    }

    public override void Die()
    {
        // Runs once per life; the undead stops acting at once. Removal is delayed by one second for
        // the death presentation. Killing undead 8 resets every undead's aura bonus, including
        // bonuses from other sources.
        if (isDead) return;
        isDead = true;
        // Status becomes Moving, but isDead keeps UpdateMovement, Normal_Attack and Skill from
        // acting.
        UpdateCharStatus(ECharStatus.Moving);
        UtilFunctions.WaitForSecond(1f, gameObject, () =>
        {
            this.gameControl.UndeadDie(this);
            if (this.mData.ID == 8)
            {
                foreach(var item in ManualSingletonMono<GamePlayController>.Instance.CurrentActiveUndeads)
                {
                    item.AuraBonus = 0;
                }
            }
        });
    }

    private void PlayFXATK(CharObject target, DameData dameData)
    {
        if (this.mData == null) return;

        if (IsEffectValid)
        {
            effectHandler.PlayNormalAttackEffect(this.mData.ID, target.gameObject, dameData);
        }
    }

    private void PlayFXRecievedDamged(float dame)
    {
        if (this.mData == null) return;
        if (IsEffectValid)
        {
            effectHandler.PlayRecievedNormalAttackEffect(dame); // Only Receive dame when dame>0
        }
    }

    private void OnFinishPlayAttackEffect_Handler()
    {
        Debug.Log("Finish play attack effect!!!");
    }

    /// <summary>
    /// Speed doubles MoveSpeed and calls SetTimeScale(2) for 5 seconds, Heal restores up to 200 HP,
    /// and Aura adds 50 to CurrentDef and CurrentDame. The effect starts after the switch for any
    /// buff; the Speed and Aura callbacks stop it, but Aura's bonus stays.
    /// </summary>
    public override void ApplyBuffs(EBuff inputBuff)
    {
        base.ApplyBuffs(inputBuff);
        switch (inputBuff)
        {
            case EBuff.Speed:
                MoveSpeed *= 2f;
                SetTimeScale(2f);
                UtilFunctions.WaitForSecond(5f, gameObject, () =>
                {
                    MoveSpeed /= 2f;
                    SetTimeScale(1f);
                    effectHandler.PlayBuffEffect(inputBuff, false);
                });
                break;
            case EBuff.Heal:
                ReceiveHeal(200f);
                break;
            case EBuff.Aura:
                AuraBonus += 50f;
                UtilFunctions.WaitForSecond(3f, gameObject, () =>
                {
                    effectHandler.PlayBuffEffect(inputBuff, false);
                });
                break;
        }
        effectHandler.PlayBuffEffect(inputBuff, true);
    }

    public override void ApplyDebuff()
    {
        base.ApplyDebuff();
    }

    public override void HandleEventAttack()
    {
        base.HandleEventAttack();
        if (this.mTarget == null) return;
        // Bird only plays the effect, carrying a third of CurrentDame (Dame 90 plus Aura 50 gives
        // 46.7); other IDs play an effect without data and call the one-argument RecievedDame with
        // the full CurrentDame.
        switch (this.mData.ID)
        {
            case 4: // Bird
                PlayFXATK(this.mTarget, new DameData() { dame = CurrentDame / 3f });
                break;
            default:
                PlayFXATK(this.mTarget, null);
                this.mTarget.RecievedDame(CurrentDame);
                break;
        }
    }
}

/*
 * Base component for a character's visual effects: it holds serialized particle and
 * disposable-effect references plus a skill countdown, and exposes virtual hooks that subclasses
 * override per character. Here only PlayAttackFX and the countdown do work; the attack, skill,
 * received-hit, buff and debuff hooks are empty. UpdateCoundown subtracts the frame time on each
 * call, so it relies on being called once per frame. OnFinishPlayNormalAttackEffect forwards to
 * whatever listener was assigned to OnFinishPlayAttackEffect_Delegate.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Spine.Unity;
using Spine;
using System;
using FileHelpers;
using Random = UnityEngine.Random;
using DoozyUI;

public class BaseEffectHandler : MonoBehaviour
{
    [SerializeField]
    protected float normalAttackEffectDuration = 1f;

    [SerializeField]
    protected float CountDownSkill = 5f;
    [SerializeField]
    protected float CountDownReset = 5f;

    public System.Action OnFinishPlayAttackEffect_Delegate;

    [SerializeField]
    protected ParticleSystem normalAttackEffect;
    [SerializeField]
    protected List<DisposableEffect> normalAttactEffect_Disposable;
    [SerializeField]
    protected ParticleSystem skillEffect;
    [SerializeField]
    protected GameObject skillEffect_Disposable;
    [SerializeField]
    protected DisposableEffect skillEffectToMotherTree;

    protected int _currentWave = -1;
    protected bool canActivateSkill = false;

    protected virtual void Awake()
    {
    }

    protected virtual void OnFinishPlayNormalAttackEffect()
    {
        // The null check lets the effect finish silently when no listener has been assigned.
        if (OnFinishPlayAttackEffect_Delegate != null)
        {
            OnFinishPlayAttackEffect_Delegate();
        }
    }

    /// <summary>
    /// With CountDownReset 5, each call subtracts the frame time; the call after the value reaches
    /// zero reloads 5 and raises canActivateSkill. Nothing in this class sets the flag back to
    /// false.
    /// </summary>
    protected void UpdateCoundown()
    {
        if (CountDownSkill <= 0)
        {
            CountDownSkill = CountDownReset;
            canActivateSkill = true;
        }
        else
        {
            CountDownSkill -= Time.deltaTime;
        }
    }

    public virtual void PlayAttackFX(GameObject target = null, float delayTime = 0)
    {
        if (null != normalAttackEffect)
        {
            if (null != target)
            {
                // Keeps the effect's own x and y and sets z half a unit below the target's z; the
                // move happens at once, while Play waits for delayTime.
                normalAttackEffect.transform.position = new Vector3(normalAttackEffect.transform.position.x, normalAttackEffect.transform.position.y, target.transform.position.z - 0.5f);
            }
            UtilFunctions.WaitForSecond(delayTime, gameObject, delegate ()
            {
                normalAttackEffect.Play();
            });
        }
    }

    public virtual void PlayNormalAttackEffect(int attackID, GameObject target, DameData dameData, float slowDownPercent = 0f, float slowDownTime = 0, int moveBack = 0, bool isCrit = false, object extraData = null)
    {

    }

    public virtual void DoSkillAttack(int skillID, object targets, int skillLevel)
    {

    }

    public virtual void PlaySkillAttackEffect(int skillID, object target)
    {

    }

    public virtual void PlayRecievedNormalAttackEffect(float dame)
    {

    }

    public virtual void PlayRecievedSkillAttackEffect(float dame, EDebuff inputDebuff)
    {

    }

    public virtual void PlayBuffEffect(EBuff inputBuff, bool isActive = true)
    {

    }

    public virtual void PlayDebuffEffect(EDebuff inputDebuff, bool isActive = true)
    {

    }
}

/*
 * Plays the visual and sound effects for an undead unit, and its skill logic. Normal attacks spawn
 * disposable hit effects beside the target. DoSkillAttack runs skills by ID: a speed buff for all
 * active undeads, a heal for the weakest one, and an aura for every damage dealer. Speed and aura
 * are limited to once per wave, while heal is limited by the cooldown. Incoming damage and heals
 * appear as floating numbers, and the buff and debuff handlers switch the matching marker objects
 * on or off.
 */
using DG.Tweening;
using UnityEngine;

public class UndeadEffectHandler : BaseEffectHandler
{
    /// <summary>
    /// The stun marker is shared by the skill-hit and debuff handlers, so either one can switch it.
    /// </summary>
    [SerializeField]
    private GameObject stunEffect;
    [SerializeField]
    private GameObject buffSpeedEffect;
    [SerializeField]
    private GameObject buffHeal;
    [SerializeField]
    private GameObject buffAura;
    [SerializeField]
    private GameObject dmgDisplay;
    [SerializeField]
    private GameObject healDisplay;
    [SerializeField]
    private AudioClip skillSound;
    [SerializeField]
    private AudioClip atkSound;
    [SerializeField]
    private AudioClip buffSound;

    public override void PlayNormalAttackEffect(int attackID, GameObject target, DameData dameData, float slowDownPercent = 0f, float slowDownTime = 0f, int moveBack = 0, bool isCrit = false, object extraData = null)
    {
        PlayAttackFX(target);
        // Disposable effects run only when the list has at least one entry.
        if (normalAttactEffect_Disposable != null && normalAttactEffect_Disposable.Count > 0)
        {
            // Attack 4 spawns every effect in the list; any other ID spawns only the first.
            if (attackID == 4)
            {
                foreach (DisposableEffect effect in normalAttactEffect_Disposable)
                {

                    var effectTemp = Instantiate(effect, transform);
                    effectTemp.StartEffect(normalAttackEffectDuration, target, dameData);
                    // Each effect is started, then moved under the shared holder so it does not
                    // follow this unit, and placed 0.5 lower in z than the target.
                    effectTemp.transform.parent = ManualSingletonMono<GamePlayController>.Instance.InstantiateObjHolder;
                    effectTemp.transform.position = new Vector3(effectTemp.transform.position.x, effectTemp.transform.position.y, target.transform.position.z - 0.5f);
                }
            }
            else
            {
                var effectTemp = Instantiate(normalAttactEffect_Disposable[0], transform);
                effectTemp.StartEffect(normalAttackEffectDuration, target, dameData);
                effectTemp.transform.parent = ManualSingletonMono<GamePlayController>.Instance.InstantiateObjHolder;
                effectTemp.transform.position = new Vector3(effectTemp.transform.position.x, effectTemp.transform.position.y, target.transform.position.z - 0.5f);
            }
        }
        // Attack 7 also shows the extra effect at a fixed z layer; it stays parented to this unit.
        if (normalAttackEffect != null && attackID == 7)
        {
            var effectTemp = Instantiate(normalAttackEffect.gameObject, transform);
            effectTemp.transform.position = new Vector3(effectTemp.transform.position.x, effectTemp.transform.position.y, Constant.LAYER_EFFECT_ABOVE_UNDEAD);
            effectTemp.SetActive(true);
        }
        if(atkSound != null)
        {
            SoundManager.Instance.PlaySound(atkSound, 0.75f);
        }
    }

    public override void DoSkillAttack(int skillID, object targets, int skillLevel)
    {
        base.DoSkillAttack(skillID, targets, skillLevel);
        // Negative IDs still reach the base handler, but no skill runs.
        if (skillID < 0)
        {
            return;
        }
        switch (skillID)
        {
            default:
                break;
            case 5: // speed skill, apply for every cat
                {
                    // Comparing against the stored wave makes the speed skill fire once per wave;
                    // repeat calls in the same wave return early.
                    if (_currentWave == ManualSingletonMono<GamePlayController>.Instance.CurrentWave)
                    {
                        return;
                    }
                    _currentWave = ManualSingletonMono<GamePlayController>.Instance.CurrentWave;  // mỗi đợt spawn chỉ áp dụng 1 lần skill

                    var undead = transform.parent.GetComponent<Undead>();
                    undead.PlayBuffAnimation();
                    // The buff animation plays first, and only after 1.5 s do the effect and speed
                    // buffs apply; the sound plays straight away. The null check skips the status
                    // reset if the unit is gone by then.
                    UtilFunctions.WaitForSecond(1.5f, gameObject, () =>
                    {
                        if (undead != null)
                        {
                            undead.UpdateCharStatus(ECharStatus.Moving);
                        }
                        skillEffect.Play(true);
                        foreach (var t in ManualSingletonMono<GamePlayController>.Instance.CurrentActiveUndeads)
                        {
                            t.ApplyBuffs(EBuff.Speed);
                        }
                    });
                    if (buffSound != null)
                    {
                        SoundManager.Instance.PlaySound(buffSound, 0.75f);
                    }
                }
                break;
            case 6: // heal skill  apply for cat need heal the most
                    {
                        // The cooldown is refreshed first, and the skill runs only when it reports
                        // ready; it is then consumed at once.
                        UpdateCoundown();
                        if (!canActivateSkill)
                        {
                            return;
                        }

                        canActivateSkill = false;
                        var undead = transform.parent.GetComponent<Undead>();
                        undead.PlayBuffAnimation();
                        UtilFunctions.WaitForSecond(1.5f, gameObject, () =>
                        {
                            // The list is read again after the delay and may be empty by then.
                            if (ManualSingletonMono<GamePlayController>.Instance.CurrentActiveUndeads.Count == 0)
                            {
                                return;
                            }
                            skillEffect.Play(true);
                            var minHPUndead =
                                ManualSingletonMono<GamePlayController>.Instance.CurrentActiveUndeads[0];
                            foreach (var t in ManualSingletonMono<GamePlayController>.Instance.CurrentActiveUndeads)
                            {
                                // The strict comparison keeps the earliest unit on ties. Example:
                                // HP values 30, 12, 12 pick the second unit.
                                if (t.CurrentHP < minHPUndead.CurrentHP)
                                {
                                    minHPUndead = t;
                                }
                            }

                            minHPUndead.ApplyBuffs(EBuff.Heal);
                        });
                        if (skillSound != null)
                        {
                            SoundManager.Instance.PlaySound(skillSound, 0.75f);
                        }
                    }
                break;
            case 8:  // apply buff attack for all cats
                {
                    // Same once-per-wave rule as the speed skill, but without the delay or the
                    // buff animation.
                    if (_currentWave == ManualSingletonMono<GamePlayController>.Instance.CurrentWave)
                    {
                        return;
                    }
                    _currentWave = ManualSingletonMono<GamePlayController>.Instance.CurrentWave;
                    // apply skill aura for all cat
                    skillEffect.Play(true);
                    foreach (var t in ManualSingletonMono<GamePlayController>.Instance.CurrentActiveUndeads)
                    {
                        // Only units with nonzero damage get the aura.
                        if (t.CurrentDame != 0)
                        {
                            t.ApplyBuffs(EBuff.Aura);
                        }
                    }
                    if (skillSound != null)
                    {
                        SoundManager.Instance.PlaySound(skillSound, 0.75f);
                    }
                }
                break;
        }
    }

    public override void PlayRecievedNormalAttackEffect(float dame)
    {
        var undead = GetComponentInParent<Undead>();
        // The number appears only if this unit is still in the active list, matched by ID.
        if (undead != null &&
            ManualSingletonMono<GamePlayController>.Instance.CurrentActiveUndeads.Find(x => x.GetID == undead.GetID))
        {
            var dmgDisplay_Instance = PoolManager.SpawnObject(dmgDisplay);
            dmgDisplay_Instance.transform.position = new Vector3(transform.position.x, transform.position.y, Constant.LAYER_DAME);
            dmgDisplay_Instance.transform.localScale = new Vector3(1.7f,1.7f,1);
            dmgDisplay_Instance.SetActive(true);
            // Damage is cut to an integer, so 12.9 displays as "-12"; the pooled object returns
            // after 0.7 s.
            dmgDisplay_Instance.GetComponentInChildren<TextMesh>().text = "-" + ((int)dame).ToString();
            UtilFunctions.WaitForSecond(.7f, gameObject, () =>
            {
                PoolManager.ReleaseObject(dmgDisplay_Instance);
            });
        }
    }
    public void PlayReceivedHealEffect(float healAmount)
    {
        // The instance is created under this unit to take its position, one unit lower in z.
        // SetParent then keeps that world position while detaching it, so it stays in place if the
        // unit moves. 7.6 shows as "+7", and the object is destroyed after 2 s.
        var healDisplay_Instance = Instantiate(healDisplay, transform);
        healDisplay_Instance.transform.localPosition = new Vector3(0,0, -1);
        healDisplay_Instance.SetActive(true);
        healDisplay_Instance.GetComponentInChildren<TextMesh>().text =  "+" + ((int)healAmount).ToString();
        Destroy(healDisplay_Instance, 2f);
        healDisplay_Instance.transform.SetParent(ManualSingletonMono<GamePlayController>.Instance.InstantiateObjHolder);
    }

    public override void PlayRecievedSkillAttackEffect(float dame, EDebuff inputDebuff)
    {
        base.PlayRecievedSkillAttackEffect(dame, inputDebuff);

        switch (inputDebuff)
        {
            // Stun shows the marker and None hides it; any other debuff leaves it as it was.
            case EDebuff.Stun:
                stunEffect.SetActive(true);
                break;

            case EDebuff.None:
                stunEffect.SetActive(false);
                break;
        }
    }

    public override void PlayBuffEffect(EBuff inputBuff, bool isActive = true)
    {
        base.PlayBuffEffect(inputBuff);
        switch (inputBuff)
        {
            case EBuff.Speed:
                buffSpeedEffect.SetActive(isActive);
                break;
            case EBuff.Heal:
                buffHeal.SetActive(isActive);
                // Turning the heal on also restarts its particles, so repeated heals replay the
                // burst.
                if (isActive)
                {
                    buffHeal.GetComponent<ParticleSystem>().Play();
                }
                break;
            case EBuff.Aura:
                buffAura.SetActive(isActive);
                // The aura is placed at local z 2 each time it is toggled.
                buffAura.transform.localPosition = new Vector3(0f, 0f, 2f);
                break;
            default:
                break;
        }
    }

    public override void PlayDebuffEffect(EDebuff inputDebuff, bool isActive = true)
    {
        base.PlayDebuffEffect(inputDebuff);

        // Only stun has a marker here; other debuffs change nothing in this handler.
        switch (inputDebuff)
        {
            case EDebuff.Stun:
                stunEffect.SetActive(isActive);
                break;
        }
    }
}

/*
 * Plays a plant's visual, sound and gameplay effects for normal attacks and skills, and applies
 * the skill results itself through the GamePlayController singleton. PlayNormalAttackEffect spawns
 * disposable effect prefabs at a target and can slow it or push it back. DoSkillAttack switches on
 * a skill ID to buff plants or the mother tree, spawn obstacles, or damage, freeze or kill undead.
 * The PeacePigeon attack and the per-wave skills share the inherited _currentWave field, so each
 * of them fires at most once per wave, while the cooldown skills go through UpdateCoundown and
 * canActivateSkill. Delayed steps run through UtilFunctions.WaitForSecond, keyed on a game object.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class PlantEffectHandler : BaseEffectHandler
{
    /// <summary>
    /// The Plant this handler acts for. Awake looks it up in the parents only if nothing has set it
    /// yet; the skill cases use its ID and its buff animation.
    /// </summary>
    protected Plant currentPlant;

    /// <summary>
    /// Played at volume 0.2, and only by the default branch of PlayNormalAttackEffect.
    /// </summary>
    [SerializeField] private AudioClip atkSound;
    [SerializeField] private AudioClip buffSound;
    [SerializeField] private AudioClip skillSound;

    /// <summary>
    /// Shown and hidden by BuffSameUnit; Awake shrinks its x and y scale.
    /// </summary>
    [SerializeField] private GameObject buffSameUnitFx;
    /// <summary>
    /// Shown for 1.5 by LevelUp; Awake shrinks its x and y scale.
    /// </summary>
    [SerializeField] private ParticleSystem lvUp;
    #region Unity functions

    /// <summary>
    /// base.Awake runs first, so anything the base class sets up is ready before this handler
    /// resolves its plant.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        if (null == currentPlant)
        {
            currentPlant = transform.GetComponentInParent<Plant>();
        }

        if (null != buffSameUnitFx)
        {
            // Divides x and y by 1.7 and forces z to 1, so a scale of (1.7, 1.7, 2) becomes (1, 1,
            // 1).
            buffSameUnitFx.transform.localScale = new Vector3(buffSameUnitFx.transform.localScale.x / 1.7f, buffSameUnitFx.transform.localScale.y / 1.7f, 1);
        }

        if (null != lvUp)
        {
            lvUp.transform.localScale = new Vector3(lvUp.transform.localScale.x / 1.7f, lvUp.transform.localScale.y / 1.7f, 1);
        }
    }

    #endregion

    /// <summary>
    /// Runs the optional hit effect, the slow and the prefab effects in that order. The PeacePigeon
    /// block at the end runs whether or not any normal-attack prefabs exist.
    /// </summary>
    public override void PlayNormalAttackEffect(int attackID, GameObject target, DameData dameData, float slowDownPercent = 0f, float slowDownTime = 0f, int moveBack = 0, bool isCrit = false, object extraData = null)
    {
        // An attackID of 0 skips PlayAttackFX, but the slow and the prefab effects below still
        // run.
        if (0 != attackID)
        {
            PlayAttackFX(target);
        }

        Undead targetUndead = target.GetComponent<Undead>();

        // The slow needs a non-zero percent and an Undead component on the target; any other
        // target is left as it is.
        if (slowDownPercent != 0f && targetUndead != null)
        {
            targetUndead.SlowDownEffect(slowDownPercent, slowDownTime);
        }

        if (null != normalAttactEffect_Disposable && normalAttactEffect_Disposable.Count > 0)
        {
            // TwoShot: Random.Range(0, 100) < 50 holds for 50 of the 100 values, so half the time
            // every prefab in the list is spawned, and otherwise only the first.
            if ((int)PlantNormalAttackType.TwoShot == attackID)
            {
                if (UnityEngine.Random.Range(0, 100) < 50)
                {
                    foreach (DisposableEffect fx in normalAttactEffect_Disposable)
                    {
                        // Each instance is created under this handler, so it starts at the plant's
                        // position, and is then moved under the shared InstantiateObjHolder.
                        // Setting transform.parent keeps the world position.
                        DisposableEffect effectTemp = Instantiate(fx, transform);
                        effectTemp.StartEffect(normalAttackEffectDuration, target, dameData);
                        effectTemp.transform.parent = ManualSingletonMono<GamePlayController>.Instance.InstantiateObjHolder;
                        // Keeps x and y and puts the effect at the target's z minus 0.5.
                        effectTemp.transform.position = new Vector3(effectTemp.transform.position.x, effectTemp.transform.position.y, target.transform.position.z - 0.5f);
                    }
                }
                else
                {
                    DisposableEffect effectTemp = Instantiate(normalAttactEffect_Disposable[0], transform);
                    effectTemp.StartEffect(normalAttackEffectDuration, target, dameData);
                    effectTemp.transform.parent = ManualSingletonMono<GamePlayController>.Instance.InstantiateObjHolder;
                    effectTemp.transform.position = new Vector3(effectTemp.transform.position.x, effectTemp.transform.position.y, target.transform.position.z - 0.5f);
                }
            }
            else if ((int)PlantNormalAttackType.BBQShot == attackID && moveBack != 0)
            {
                DisposableEffect effectTemp = Instantiate(normalAttactEffect_Disposable[0], transform);
                // The callback passed to StartEffect pushes the target 7.76 along +x, passing 12
                // to MoveToPositionByExternalForce. It returns early when the target had no Undead
                // component at hit time.
                effectTemp.StartEffect(normalAttackEffectDuration, target, dameData, true, () =>
                {
                    if (null == targetUndead)
                    {
                        return;
                    }
                    Undead undead = target.GetComponent<Undead>();
                    undead.MoveToPositionByExternalForce(undead.GetPos() + new Vector3(7.76f, 0f), 12f);
                });
                effectTemp.transform.parent = ManualSingletonMono<GamePlayController>.Instance.InstantiateObjHolder;
                effectTemp.transform.position = new Vector3(effectTemp.transform.position.x, effectTemp.transform.position.y, target.transform.position.z - 0.5f);
            }
            else
            {
                DisposableEffect effectTemp = Instantiate(normalAttactEffect_Disposable[0], transform);
                effectTemp.StartEffect(normalAttackEffectDuration, target, dameData);
                effectTemp.transform.parent = ManualSingletonMono<GamePlayController>.Instance.InstantiateObjHolder;
                // Unlike the other branches, this one uses the fixed LAYER_EFFECT_ABOVE_UNDEAD
                // depth rather than the target's z.
                effectTemp.transform.position = new Vector3(effectTemp.transform.position.x, effectTemp.transform.position.y, Constant.LAYER_EFFECT_ABOVE_UNDEAD);
                if (atkSound != null)
                {
                    if ((int)PlantNormalAttackType.Bee == attackID)
                    {
                        SingletonMono<SoundManager>.Instance.PlaySound(atkSound, 0.2f);
                    }
                    else
                    {
                        SingletonMono<SoundManager>.Instance.PlaySound(atkSound, 0.2f);
                    }
                }
            }
        }

        // PeacePigeon fires once per wave. Because _currentWave is the same field the wave-limited
        // skills use, the first of them to run in a wave blocks the others on this handler.
        if ((int)PlantNormalAttackType.PeacePigeon == attackID)
        {
            if (_currentWave == ManualSingletonMono<GamePlayController>.Instance.CurrentWave)
            {
                return;
            }

            _currentWave = ManualSingletonMono<GamePlayController>.Instance.CurrentWave;

            skillEffect.Play(true);

            if (null != skillEffect_Disposable)
            {
                // Spawns one skill effect on every undead that is active at this moment, at a
                // depth taken from the attacked target's z.
                foreach (Undead undeadTemp in ManualSingletonMono<GamePlayController>.Instance.CurrentActiveUndeads)
                {
                    GameObject fxTemp = Instantiate(skillEffect_Disposable, transform);
                    fxTemp.transform.parent = ManualSingletonMono<GamePlayController>.Instance.InstantiateObjHolder;
                    fxTemp.GetComponent<DisposableEffect>().StartEffect(0f, undeadTemp.gameObject, dameData);
                    fxTemp.transform.position = new Vector3(fxTemp.transform.position.x, fxTemp.transform.position.y, target.transform.position.z - 0.5f);
                }
            }
        }
    }

    /// <summary>
    /// base.DoSkillAttack always runs, even for negative IDs. targets is cast with as, so the cases
    /// that walk the list need a List&lt;Undead&gt;.
    /// </summary>
    public override void DoSkillAttack(int skillID, object targets, int skillLevel)
    {
        base.DoSkillAttack(skillID, targets, skillLevel);

        if (skillID < 0)
        {
            return;
        }

        List<Undead> _currentUndeadList = targets as List<Undead>;
        List<Undead> _undeadInRange = null;

        switch (skillID)
        {
            // Fire is wave-limited and reads _currentUndeadList[0] without a check, so it needs a
            // non-empty list.
            case (int)PlantSkillType.Fire:
                if (_currentWave == ManualSingletonMono<GamePlayController>.Instance.CurrentWave)
                {
                    return;
                }

                _currentWave = ManualSingletonMono<GamePlayController>.Instance.CurrentWave;

                if (null != skillEffect_Disposable)
                {
                    Undead closestUndead = _currentUndeadList[0];
                    float closestUndeadDistance = UtilFunctions.DistanceIgnoreYZ(gameObject.transform.position, closestUndead.transform.position);
                    foreach (Undead undead in _currentUndeadList)
                    {
                        // The comparison is strict, so on equal distances the earlier undead in
                        // the list is kept.
                        if (UtilFunctions.DistanceIgnoreYZ(gameObject.transform.position, undead.transform.position) < closestUndeadDistance)
                        {
                            closestUndead = undead;
                            closestUndeadDistance = UtilFunctions.DistanceIgnoreYZ(gameObject.transform.position, undead.transform.position);
                        }
                    }

                    GameObject fxTemp = Instantiate(skillEffect_Disposable, ManualSingletonMono<GamePlayController>.Instance.InstantiateObjHolder);
                    fxTemp.SetActive(true);
                    fxTemp.GetComponent<DisposableEffect>().StartEffectWithoutDmgData(1f, closestUndead.gameObject.transform.position, false);
                    // The fixed position is set after StartEffectWithoutDmgData, so the effect
                    // sits at (10, -5.7) below the undead, whatever undead position was passed in.
                    fxTemp.transform.position = new Vector3(10f, -5.7f, Constant.LAYER_EFFECT_BELOW_UNDEAD);
                    fxTemp.GetComponent<FireRing>().Init(skillLevel);
                }

                break;
            // Aura is wave-limited and needs currentPlant. The wave is claimed at once, even
            // though the buff only comes after the delay of 30.
            case (int)PlantSkillType.Aura:
                if (null == currentPlant)
                {
                    Debug.Log("Invalid plant!!! Quit activate skill ID 0!!!");
                    return;
                }

                if (_currentWave == ManualSingletonMono<GamePlayController>.Instance.CurrentWave)
                {
                    return;
                }

                _currentWave = ManualSingletonMono<GamePlayController>.Instance.CurrentWave;

                UtilFunctions.WaitForSecond(30, gameObject, () =>
                {
                    // If the game has left PlayingPhrase by the time the delay ends, nothing
                    // happens, and this wave's activation is still used up.
                    if (EGameplayState.PlayingPhrase != ManualSingletonMono<GamePlayController>.Instance.CurrentGameplayState)
                    {
                        return;
                    }
                    if (null != buffSound)
                    {
                        SingletonMono<SoundManager>.Instance.PlaySound(buffSound, 0.75f);
                    }

                    if (null != skillEffect)
                    {
                        skillEffect.Play(true);
                    }

                    // For example, skill level 2 gives 50 + 2 * 5 = 60.
                    float buffAmount = 50f + skillLevel * 5f;
                    ManualSingletonMono<GamePlayController>.Instance.AuraAddDameNears(currentPlant.GetID, buffAmount);

                    List<Plant> plantsBuffed = ManualSingletonMono<GamePlayController>.Instance.GetNearPlantsByID(currentPlant.GetID);
                    
                    foreach (Plant plant in plantsBuffed)
                    {
                        // One buff effect per plant returned by GetNearPlantsByID, placed at that
                        // plant's position.
                        GameObject buffFX = Instantiate(skillEffect_Disposable, plant.transform.position, Quaternion.identity, transform);
                        buffFX.SetActive(true);
                        buffFX.transform.parent = ManualSingletonMono<GamePlayController>.Instance.InstantiateObjHolder;
                    }

                    UtilFunctions.WaitForSecond(10, gameObject, () =>
                    {
                        // Adds the same captured amount with its sign flipped, which undoes the
                        // buff after the delay of 10.
                        ManualSingletonMono<GamePlayController>.Instance.AuraAddDameNears(currentPlant.GetID, buffAmount * -1f);
                    });
                });

                break;
            // Bomb is wave-limited. The obstacle spawns 1.94 to the right of undead slot 1.
            case (int)PlantSkillType.Bomb:
                if (_currentWave == ManualSingletonMono<GamePlayController>.Instance.CurrentWave)
                {
                    return;
                }

                _currentWave = ManualSingletonMono<GamePlayController>.Instance.CurrentWave;

                if (null != skillEffect_Disposable)
                {
                    Vector3 secondSlotPos = ManualSingletonMono<GamePlayController>.Instance.UndeadSlotPosition(1);
                    Vector3 effectSpawnPos = secondSlotPos + new Vector3(1.94f, 0f, 0f);

                    GameObject fxTemp = Instantiate(skillEffect_Disposable, effectSpawnPos, Quaternion.identity, transform);
                    fxTemp.transform.parent = ManualSingletonMono<GamePlayController>.Instance.InstantiateObjHolder;
                    fxTemp.SetActive(true);
                    fxTemp.transform.position = new Vector3(fxTemp.transform.position.x, fxTemp.transform.position.y, Constant.LAYER_EFFECT_BELOW_UNDEAD);
                    Obstacle obTemp = fxTemp.GetComponent<Obstacle>();
                    // The second value grows with skill level: level 3 passes 1000 + 300 = 1300.
                    // The obstacle is then registered through ObstacleCreated.
                    obTemp.Init(ManualSingletonMono<GamePlayController>.Instance, 1000f + skillLevel * 100f, 0f, 0f, 0f, CharObjectType.Obstacle);
                    ManualSingletonMono<GamePlayController>.Instance.ObstacleCreated(obTemp);
                }
                break;
            // Cooldown skill: canActivateSkill is read after UpdateCoundown and cleared on use, so
            // the case runs only while the flag is true.
            case (int)PlantSkillType.SlowUndead:
                UpdateCoundown();
                if (!canActivateSkill)
                {
                    return;
                }

                canActivateSkill = false;

                if (null != skillEffect)
                {
                    skillEffect.Play(true);
                }

                // Makes three random rolls. Each roll has a 50% chance to speed up the mother
                // tree; otherwise it picks a random slot in [0, slot count) and speeds up its plant.
                for (int i = 0; i < 3; i++)
                {
                    // Each of the three rolls uses the same amount, 50 + level * 5, and each
                    // speed-up is given a duration of 15.
                    float buffAmount = 50f + skillLevel * 5f;

                    // make mother tree move faster or not
                    int moveFastMotherTree = UnityEngine.Random.Range(0, 2) == 1 ? 1 : 0;

                    // The roll is an index below the count, but the dictionary is looked up by
                    // key. With keys {0, 2}, the roll is 0 or 1, and a roll of 1 finds no plant,
                    // so that roll does nothing.
                    int fastPlantSlotID = UnityEngine.Random.Range(0, ManualSingletonMono<GamePlayController>.Instance.DicPlants.Count);

                    //move mother tree faster
                    if (moveFastMotherTree == 1)
                    {
                        DisposableEffect fxTemp = Instantiate(skillEffectToMotherTree, transform);
                        fxTemp.StartEffect(-1f, ManualSingletonMono<GamePlayController>.Instance.CurrentMotherTree.gameObject);
                        fxTemp.transform.parent = ManualSingletonMono<GamePlayController>.Instance.InstantiateObjHolder;

                        ManualSingletonMono<GamePlayController>.Instance.SkillAddMotherTreeSpeed(buffAmount, 15f);
                    }
                    else if (ManualSingletonMono<GamePlayController>.Instance.DicPlants.ContainsKey(fastPlantSlotID) && null != ManualSingletonMono<GamePlayController>.Instance.DicPlants[fastPlantSlotID])
                    {
                        //move plants faster
                        GameObject fxTemp = Instantiate(skillEffect_Disposable, transform);
                        fxTemp.GetComponent<DisposableEffect>().StartEffect(0f, ManualSingletonMono<GamePlayController>.Instance.DicPlants[fastPlantSlotID].gameObject);
                        fxTemp.transform.parent = ManualSingletonMono<GamePlayController>.Instance.InstantiateObjHolder;
                        ManualSingletonMono<GamePlayController>.Instance.SkillAddSpeed(ManualSingletonMono<GamePlayController>.Instance.DicPlants[fastPlantSlotID].GetID, buffAmount, 15f);
                    }
                }

                break;
            // Cooldown skill that gives only this plant a speed buff of 50 for 10. The cooldown
            // update happens before the plant check.
            case (int)PlantSkillType.SpeedPlantX2:
                UpdateCoundown();
                if (null == currentPlant)
                {
                    Debug.Log("Invalid plant!!! Quit activate skill ID 4!!!");
                    return;
                }

                if (!canActivateSkill)
                {
                    return;
                }

                canActivateSkill = false;

                if (null != skillEffect)
                {
                    skillEffect.Play(true);
                }

                ManualSingletonMono<GamePlayController>.Instance.SkillAddSpeed(currentPlant.GetID, 50f, 10f);
                break;
            // Wave-limited. After a delay of 1.0 it heals the mother tree by 1200 + level * 30, so
            // level 4 gives 1320.
            case (int)PlantSkillType.MoreHealthMotherTree:
                if (_currentWave == ManualSingletonMono<GamePlayController>.Instance.CurrentWave)
                {
                    return;
                }

                _currentWave = ManualSingletonMono<GamePlayController>.Instance.CurrentWave;

                if (null != skillEffect)
                {
                    skillEffect.Play(true);
                }

                currentPlant.PlayBuffAnimation();

                UtilFunctions.WaitForSecond(1.0f, gameObject, () =>
                {
                    DisposableEffect fxTemp = Instantiate(skillEffectToMotherTree, transform);
                    fxTemp.StartEffect(0.0f, ManualSingletonMono<GamePlayController>.Instance.CurrentMotherTree.gameObject);
                    fxTemp.transform.parent = ManualSingletonMono<GamePlayController>.Instance.InstantiateObjHolder;
                    ManualSingletonMono<GamePlayController>.Instance.SkillAddMotherTreeHealth(1200 + skillLevel * 30);
                });

                break;
            // Cooldown skill. The flag is cleared before the search, so the cooldown is used up
            // even when no air undead is present.
            case (int)PlantSkillType.FreezeAirUndead:
                UpdateCoundown();
                if (null == currentPlant)
                {
                    Debug.Log("Invalid plant!!! Quit activate skill ID 4!!!");
                    return;
                }

                if (!canActivateSkill)
                {
                    return;
                }

                canActivateSkill = false;

                currentPlant.PlayBuffAnimation();

                // Only the first Air undead in the list is affected, because the loop breaks after
                // it.
                foreach (Undead currentUndead in targets as List<Undead>)
                {
                    if (UnDeadType.Air == currentUndead.GetUndeadType())
                    {
                        GameObject fxTemp = Instantiate(skillEffect_Disposable, transform);
                        fxTemp.GetComponent<DisposableEffect>().StartEffect(0f, currentUndead.gameObject);
                        // The effect is parented to the undead so it follows it.
                        fxTemp.transform.parent = currentUndead.transform;
                        currentUndead.ChangeUndeadType(UnDeadType.Ground);
                        currentUndead.Freeze();

                        // After a delay of 10 the same undead becomes Air again and is unfrozen.
                        UtilFunctions.WaitForSecond(10, gameObject, () =>
                        {
                            currentUndead.ChangeUndeadType(UnDeadType.Air);
                            currentUndead.Unfreeze();
                        });
                        break;
                    }
                }
                // The skill sound plays whether or not an air undead was found.
                if (skillSound != null)
                {
                    SingletonMono<SoundManager>.Instance.PlaySound(skillSound, 0.75f);
                }
                break;
            // Wave-limited. After a delay of 20, and only while still in PlayingPhrase, it spawns
            // an effect 1.94 to the right of undead slot 1.
            case (int)PlantSkillType.ObstaclePathWave3:
                if (_currentWave == ManualSingletonMono<GamePlayController>.Instance.CurrentWave)
                {
                    return;
                }

                _currentWave = ManualSingletonMono<GamePlayController>.Instance.CurrentWave;

                UtilFunctions.WaitForSecond(20, gameObject, () =>
                {
                    if (EGameplayState.PlayingPhrase != ManualSingletonMono<GamePlayController>.Instance.CurrentGameplayState)
                    {
                        return;
                    }

                    currentPlant.PlayBuffAnimation();

                    Vector3 effectStartPos = ManualSingletonMono<GamePlayController>.Instance.UndeadSlotPosition(1);
                    Vector3 effectSpawnPos = effectStartPos + new Vector3(1.94f, 0f, 0f);

                    GameObject fxTemp = Instantiate(skillEffect_Disposable, transform);
                    fxTemp.GetComponent<DisposableEffect>().StartEffectWithoutDmgData(0f, effectSpawnPos, true);
                    fxTemp.transform.parent = ManualSingletonMono<GamePlayController>.Instance.InstantiateObjHolder;
                    fxTemp.transform.position = new Vector3(fxTemp.transform.position.x, fxTemp.transform.position.y, Constant.LAYER_EFFECT_BELOW_UNDEAD);
                });
                break;
            //SpiderInSpider
            case (int)PlantSkillType.SpiderInSpider:
                // Cooldown skill that also needs at least one active undead. That check comes
                // before canActivateSkill is cleared, so an empty field does not use up the
                // cooldown.
                UpdateCoundown();
                if (null == currentPlant)
                {
                    Debug.Log("Invalid plant!!! Quit activate skill ID 8!!!");
                    return;
                }

                if (!canActivateSkill || ManualSingletonMono<GamePlayController>.Instance.CurrentActiveUndeads.Count <= 0)
                {
                    return;
                }

                canActivateSkill = false;

                currentPlant.PlayBuffAnimation();

                GameObject cocoon = Instantiate(skillEffect_Disposable, transform);
                cocoon.transform.parent = ManualSingletonMono<GamePlayController>.Instance.InstantiateObjHolder;
                cocoon.SetActive(true);
                // Picks a random active undead; the skill waits above while there is none.
                Undead randomUndead = ManualSingletonMono<GamePlayController>.Instance.CurrentActiveUndeads[UnityEngine.Random.Range(0, ManualSingletonMono<GamePlayController>.Instance.CurrentActiveUndeads.Count)];
                // Attaches the orb to the chosen undead with the values 250 and the skill level.
                cocoon.GetComponent<ElectricOrb>().SetUpElectricOrb(randomUndead, 250, skillLevel);

                break;
            // Cooldown skill: the weakest undead within 7.76 of the plant is struck, along with
            // its neighbours.
            case (int)PlantSkillType.BeBeEmTrongLangTham:
                UpdateCoundown();
                if (null == currentPlant)
                {
                    Debug.Log("Invalid plant!!! Quit activate skill ID 9!!!");
                    return;
                }

                if (!canActivateSkill)
                {
                    return;
                }

                // Cleared before the range check, so finding no undead in range still uses up the
                // cooldown.
                canActivateSkill = false;

                _undeadInRange = new List<Undead>();

                foreach (Undead undead in _currentUndeadList)
                {
                    // z is zeroed on both points before DistanceIgnoreZ, so only x and y count.
                    if (UtilFunctions.DistanceIgnoreZ(new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, 0), new Vector3(undead.transform.position.x, undead.transform.position.y, 0)) <= 7.76f)
                    {
                        _undeadInRange.Add(undead);
                    }
                }

                if (_undeadInRange.Count <= 0)
                {
                    Debug.Log("Skill ID 9!!! No undead in range!!!");
                    return;
                }

                currentPlant.PlayBuffAnimation();

                UtilFunctions.WaitForSecond(1.0f, gameObject, () =>
                {
                    //Take the undead with lowest HP
                    Undead weakestUndead = _undeadInRange[0];
                    foreach (Undead undeadTemp in _undeadInRange)
                    {
                        // Strict comparison: on equal HP, the earlier undead in the list stays the
                        // target.
                        if (undeadTemp.CurrentHP < weakestUndead.CurrentHP)
                        {
                            weakestUndead = undeadTemp;
                        }
                    }

                    GameObject fxTemp = Instantiate(skillEffect_Disposable, transform);
                    fxTemp.GetComponent<DisposableEffect>().StartEffect(0f, weakestUndead.gameObject);
                    fxTemp.transform.parent = ManualSingletonMono<GamePlayController>.Instance.InstantiateObjHolder;

                    _undeadInRange.Clear();
                    _undeadInRange.Add(weakestUndead);
                    // Gathers undead within 3.88 units of that target. The target is already in the
                    // list, so this loop skips it and it gets one roll.
                    float range = GamePlayConst.SLOT_WIDTH;
                    //add undead in range of weakest undead
                    foreach (Undead undeadTemp in _currentUndeadList)
                    {
                        // Neighbours are taken from the whole target list as it stands when the
                        // delay ends, not only from the undead that were in range.
                        if (undeadTemp != weakestUndead && UtilFunctions.DistanceIgnoreZ(weakestUndead.GetPos(), undeadTemp.GetPos()) <= range)
                        {
                            _undeadInRange.Add(undeadTemp);
                        }
                    }

                    foreach (Undead undeadTemp in _undeadInRange)
                    {
                        // Random.Range(0, 100) <= 10 is true for 11 of the 100 values, an 11%
                        // chance. On success it kills undeadTemp.
                        if (UnityEngine.Random.Range(0, 100) <= 10)
                        {
                            undeadTemp.Die();
                        }
                        else
                        {
                            // With integer math the damage is 400 + 40 * level, so level 3 gives
                            // 400 + 12000 / 100 = 520.
                            undeadTemp.RecievedDame(400 + 400 * skillLevel * 10 / 100);
                        }
                    }
                });
                break;
            // Wave-limited. After a delay of 8 it kills the active undead with the highest
            // CurrentHP; on equal HP the first one is kept.
            case (int)PlantSkillType.DeletePower:
                if (_currentWave == ManualSingletonMono<GamePlayController>.Instance.CurrentWave)
                {
                    return;
                }

                _currentWave = ManualSingletonMono<GamePlayController>.Instance.CurrentWave;
                UtilFunctions.WaitForSecond(8, gameObject, () =>
                {
                    if (ManualSingletonMono<GamePlayController>.Instance.CurrentActiveUndeads.Count <= 0)
                    {
                        return;
                    }

                    Undead highestUndead = ManualSingletonMono<GamePlayController>.Instance.CurrentActiveUndeads[0];
                    foreach (Undead undead in ManualSingletonMono<GamePlayController>.Instance.CurrentActiveUndeads)
                    {
                        if (undead.CurrentHP > highestUndead.CurrentHP)
                        {
                            highestUndead = undead;
                        }
                    }

                    if (null != highestUndead)
                    {
                        highestUndead.Die();
                    }
                });
                break;
            // Wave-limited. The wave is claimed before the empty-list and no-rooted checks, so a
            // wave with no GroundRooted undead uses it up anyway.
            case (int)PlantSkillType.PlayDeadBingBoom:
                if (_currentWave == ManualSingletonMono<GamePlayController>.Instance.CurrentWave)
                {
                    return;
                }

                _currentWave = ManualSingletonMono<GamePlayController>.Instance.CurrentWave;

                if (_currentUndeadList.Count <= 0)
                {
                    return;
                }

                Undead rootedUndead = null;
                foreach (Undead undead in _currentUndeadList)
                {
                    if (UnDeadType.GroundRooted == undead.GetUndeadType())
                    {
                        rootedUndead = undead;
                        break;
                    }
                }

                if (null == rootedUndead)
                {
                    return;
                }

                // HP is read before the attack, so both the half-HP damage and the third-HP heal
                // use the value from before the hit.
                float currentHP = rootedUndead.CurrentHP;

                currentPlant.PlayFXATK(rootedUndead, new DameData() { dame = currentHP / 2f}, 100f, 15f, 0, false, null);
                rootedUndead.HideFromPlantAttack = true;

                // For example, 1000 HP deals 500 through PlayFXATK and heals the mother tree by
                // Mathf.RoundToInt(333.3) = 333.
                ManualSingletonMono<GamePlayController>.Instance.SkillAddMotherTreeHealth(Mathf.RoundToInt(currentHP / 3f));

                // HideFromPlantAttack is set right after the attack and cleared after a delay of
                // 15.
                UtilFunctions.WaitForSecond(15f, gameObject, () =>
                {
                    rootedUndead.HideFromPlantAttack = false;
                });
                break;
        }
    }

    /// <summary>
    /// Shows or hides the same-unit buff effect. Each call is logged at error level.
    /// </summary>
    public void BuffSameUnit(bool isShow)
    {
        buffSameUnitFx.SetActive(isShow);
        Debug.LogError("Buff: " + isShow.ToString());
    }

    /// <summary>
    /// Shows and restarts the level-up particles, then hides them again after 1.5.
    /// </summary>
    public void LevelUp()
    {
        lvUp.gameObject.SetActive(true);
        lvUp.Play(true);

        // Cancels only the effect's own pending hide, so it can restart its 1.5-second hide; the
        // skill timers such as the aura removal keep running.
        UtilFunctions.KillWaiting(lvUp.gameObject);

        UtilFunctions.WaitForSecond(1.5f, lvUp.gameObject, () =>
        {
            lvUp.gameObject.SetActive(false);
        });
    }
}

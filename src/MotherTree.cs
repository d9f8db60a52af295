/*
 * The player's mother tree: a CharObject configured from a ConfigMotherTreeItem whose ID selects
 * its aura, attack damage and effect direction. Normal_Attack counts down by frame time on each
 * call; when ready it picks the nearest undead in range and starts the Attack animation, and the
 * Spine attack event then reaches HandleEventAttack, which plays the effect for the cached target.
 * Every HP change is reported to GameplayScreen as a fraction of the configured HP. Child auras
 * and upgrades add percentages of the default stats, and the attack-speed properties reshape the
 * cooldown.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using FileHelpers;
using Random = UnityEngine.Random;
using DoozyUI;
using Unity.Jobs;

public class MotherTree : CharObject
{
    private ConfigMotherTreeItem mData = null;
    private GamePlayController gameControl;
    private int skillCount;

    List<Undead> targets = null;

    public int SkillCount { get { return skillCount; } }
    /// <summary>
    /// Any assigned value is ignored; the setter just zeroes the count.
    /// </summary>
    public int ResetSkillCount { set { skillCount = 0; } }
    public int GetUpgradeCost { get { return mData.Upgrade_Cost; } }
    public int GetID { get { return mData.ID; } }

    public override float CurrentHP
    {
        get
        {
            return base.CurrentHP;
        }
        set
        {
            base.CurrentHP = value;
            // HP 300 with mData.Hp 1000 reports 0.3; because this reads mData, CurrentHP must not
            // be set before mData is assigned.
            SingletonMono<GameplayScreen>.Instance.OnMotherTreeHPChange(HP / mData.Hp);
        }
    }

    public override void Init(GamePlayController control, object data, CharObjectType type)
    {
        // Aura runs for each plant as it enters the field (GamePlayController.SummonPlant).
        base.Init(control, data, type);
        if (data == null)//bỏ qua nếu là placeholder slot
        {
            // mData stays null for this case, which makes Aura, Skill and PlayFXATK return early.
            spineAnim?.gameObject.SetActive(false);
            return;
        }
        spineAnim.gameObject.SetActive(true);
        effectHandler = GetComponentInChildren<MotherTreeEffectHandler>();
        gameControl = control;
        // Assigned before CurrentHP below, since the CurrentHP setter divides by mData.Hp.
        mData = data as ConfigMotherTreeItem;
        isCanATK = false;
        defaultHP = mData.Hp;
        defaultDame = mData.Dame;
        defaultDefense = mData.DEF;
        CurrentHP = mData.Hp;
        defaultCountDownReset = mData.CD_ATK;
        CountDownReset = mData.CD_ATK;
        Dame = mData.Dame;
        Defense = mData.DEF;
        CountDown = CountDownReset;
    }

    public void Aura(Plant plant)
    {
        if (mData == null)
        {
            return;
        }
        base.Aura();
        // An ID outside 0 to 2 gives no aura.
        switch (mData.ID)
        {
            case 0:
                gameControl.AuraAddPlantDame(PlantType.Fire, 20f, plant);
                break;

            case 1:
                gameControl.AuraAddPlantDame(PlantType.Electro, 20f, plant);
                break;

            case 2:

                gameControl.AuraAddPlantDame(PlantType.All, 10f, plant);
                break;
        }
    }

    public override void Normal_Attack(object target)
    {
        base.Normal_Attack(target);

        // With CountDownReset 2, about 2 seconds of per-frame calls bring CountDown to zero; the
        // next call reloads it and checks the attack in that same call.
        if (CountDown <= 0)
        {
            CountDown = CountDownReset;

            isCanATK = true;
        }
        else
        {
            CountDown -= Time.deltaTime;
        }

        if (!isCanATK)
        {
            return;
        }

        // The ready flag is consumed before targeting, so a turn with no undead in range still
        // costs a full cooldown.
        isCanATK = false;

        // Targets are kept in a field because damage is dealt later, when the attack animation's
        // event calls HandleEventAttack.
        targets = FindTargetsATK(mData.Range, target as List<Undead>);

        if (targets.Count == 0)
        {
            return;
        }

        UpdateCharStatus(ECharStatus.Attack);
    }

    public override void Skill(object targets)
    {
        if (mData == null)
        {
            return;
        }

        base.Skill(targets);

        if (IsEffectValid)
        {
            effectHandler.DoSkillAttack(mData.ID, targets, currentLevel);
        }
    }

    List<Undead> FindTargetsATK(float range, List<Undead> allUndeads)
    {
        List<Undead> result = new List<Undead>();
        if (allUndeads.Count == 0)
        {
            return result;
        }

        foreach (var item in allUndeads)
        {
            // Distance is measured on x only, in slot widths: a range of 2 accepts undead within 2
            // * SLOT_WIDTH horizontally.
            if (Mathf.Abs(item.GetPos().x - GetPos().x) <= range * GamePlayConst.SLOT_WIDTH)
            {
                result.Add(item);
            }
        }

        if (result.Count > 0)
        {
            // The list is then cut to the single nearest undead; on equal distance the later one
            // in the list wins because the comparison is strict.
            Undead nearest = result.Aggregate((x, y) => Mathf.Abs(x.GetPos().x - GetPos().x) < Mathf.Abs(y.GetPos().x - GetPos().x) ? x : y);
            result.Clear();
            if (null != nearest)
            {
                result.Add(nearest);
            }
        }

        return result;
    }

    void PlayFXATK(Undead target, DameData dameData, float slowDownPercent = 0, float slowDownTime = 0, int moveBack = 0, bool isCrit = false)
    {
        if ( mData == null)
        {
            return;
        }
        if (IsEffectValid)
        {
            effectHandler.PlayNormalAttackEffect(mData.ID, target.gameObject, dameData);
        }
    }

    public override void RecievedDame(float dame)
    {
        Debug.Log("Mother tree!!! RecievedDame: " + dame);
        // Defense is subtracted flatly: 50 against Defense 20 removes 30 HP, and any hit at or
        // below Defense removes nothing.
        if (dame > Defense)
        {
            CurrentHP -= (dame - Defense);
        }

        // Checked even when no HP was lost.
        if (CurrentHP <= 0)
        {
            Die();
        }
    }

    public void RecievedAuraFromChild(float hp, float dame, float def)
    {
        // Bonuses are percentages of the default stats, so repeats add linearly: hp 10 with
        // DefaultHP 1000 adds 100 each time, with no cap here.
        CurrentHP += hp * DefaultHP / 100;
        Dame += dame * defaultDame / 100;
        Defense += def * defaultDefense / 100;
    }

    public override void Die()
    {
        base.Die();

        gameControl.MotherTreeDie();
    }

    public float PlusSpeedPercent
    {
        set
        {
            // Compounds on the current cooldown: 10 applied twice to 2 seconds gives 1.8, then
            // 1.62, and the countdown restarts from the new full value.
            CountDownReset -= value * CountDownReset / 100;
            CountDown = CountDownReset;
        }
    }

    public float AttackSpeed
    {
        get
        {
            return CountDownReset;
        }
        set
        {
            // Assignment adds a delta to the cooldown rather than replacing it; the getter returns
            // seconds between attacks, so a larger value is slower.
            CountDownReset += value;
            if (CountDown > CountDownReset)
            {
                CountDown = CountDownReset;
            }

            // Keeps the animation in step with the cooldown: default 2 and current 1.5 play Spine
            // at about 1.33 times speed.
            spineAnim.timeScale = defaultCountDownReset / CountDownReset;
        }
    }

    public void Upgrade()
    {
        // Upgrade_HP 10 with DefaultHP 1000 adds 100 HP, reported to the screen through the
        // CurrentHP setter.
        CurrentHP += mData.Upgrade_HP * DefaultHP / 100;
        Dame += mData.Upgrade_ATK * defaultDame / 100;
        Defense += mData.Upgrade_DEF * defaultDefense / 100;
    }

    public override void HandleEventAttack()
    {
        base.HandleEventAttack();

        foreach (Undead item in targets)
        {
            // ID 0 passes the current Dame, ID 1 a fifth of it, and ID 2 the configured
            // mData.Dame, which leaves out bonuses from child auras and upgrades; other IDs play
            // nothing.
            switch (mData.ID)
            {
                case 0:
                    PlayFXATK(item, new DameData { dame = Dame, dir = ATK_Direction.Front });
                    break;
                case 1:
                    PlayFXATK(item, new DameData { dame = Dame / 5, dir = ATK_Direction.Top });
                    break;
                case 2:
                    PlayFXATK(item, new DameData { dame = mData.Dame, dir = ATK_Direction.Bottom });
                    break;
                default:
                    break;
            }
        }

    }

}

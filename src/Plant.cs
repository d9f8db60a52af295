/*
 * Drives one plant on the board: Init loads its config rows, sets base damage and attack interval,
 * and applies its aura; Normal_Attack is then called repeatedly to run down the countdown, pick
 * targets and start the attack. Attack IDs 2, 5, 6 and 8 deal damage straight from Normal_Attack,
 * while the other listed IDs deal it in HandleEventAttack from the targets field that
 * Normal_Attack last stored. Buff setters change Dame and CountDownReset relative to the config
 * defaults and refuse to stack a second same-unit buff.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;

public class Plant : CharObject
{
    /// <summary>
    /// When true, Normal_Attack and Skill return at once.
    /// </summary>
    [SerializeField] private bool forceLock = false;
    [SerializeField] private TextMeshProUGUI txtLv;
    
    private GamePlayController gameControl;
    private ConfigPlantItem_Parse mData;
    private ConfigPlant_Normal_ATKItem_Parse mNormalATKData;
    private ConfigPlant_Aura_DefineItem mAuraData;
    private ConfigPlant_Skill_DefineItem mSkillData;
    /// <summary>
    /// Extra slow percent added to the 50% slow of attack case 2; zero means no same-unit slow buff
    /// is held.
    /// </summary>
    private int slowDownBonus;
    /// <summary>
    /// Shared by BuffSameUnitDame and BuffSameUnitSpeed, so whichever is applied first blocks the
    /// other until it is cleared with a non-positive value.
    /// </summary>
    private float buffSameUnit;
    /// <summary>
    /// Written by Normal_Attack and read later by HandleEventAttack; null until the first attack
    /// finds targets.
    /// </summary>
    private List<Undead> targets;
    
    public int GetUpgradeCost
    {
        get => mData.UpgradeCost;
    }
    public int GetUpgradeDame
    {
        get => mNormalATKData.UpgradeDame;
    }
    public int BuffSameUnitSlowdownPercent
    {
        set
        {
            // A positive value applies only if no bonus is held, so a second positive value is
            // ignored rather than replacing the first; zero or less clears it.
            if (value > 0)
            {
                if (slowDownBonus > 0)
                    return;
                slowDownBonus = value;
                if(IsEffectValid)
                    (effectHandler as PlantEffectHandler).BuffSameUnit(true);
            }
            else if (slowDownBonus > 0)
            {
                slowDownBonus = 0;
                if (IsEffectValid)
                    (effectHandler as PlantEffectHandler).BuffSameUnit(false);
            }
        }
    }
    public int GetID
    {
        get => mData.ID;
    }
    public string GetName
    {
        get => mData.Name;
    }
    public PlantType GetPlantType
    {
        get => mData.Unit_P;
    } 
    public float PlusDamePercent
    {
        // Adds a percent of defaultDame, not of the current Dame, so calls add up linearly:
        // defaultDame 100, two calls with 20 give +40, and nothing here removes it.
        set => Dame += value*defaultDame/100;
    }
    public float BuffSameUnitDame
    {
        set
        {
            if(value > 0)
            {
                if (buffSameUnit > 0)
                    return;
                buffSameUnit = value;
                // Example: defaultDame 80 with value 25 adds 20 to Dame.
                Dame += value * defaultDame / 100;
                if(IsEffectValid)
                    (effectHandler as PlantEffectHandler).BuffSameUnit(true);
            }
            else if(buffSameUnit > 0)
            {
                // Takes back the bonus granted on the positive branch, from the kept percentage.
                Dame -= buffSameUnit * defaultDame / 100;
                buffSameUnit = 0;
                if (IsEffectValid)
                    (effectHandler as PlantEffectHandler).BuffSameUnit(false);
            }
        }
    }//buff dame other unit
    public float BuffSameUnitSpeed
    {
        set
        {
            if (value > 0)
            {
                if (buffSameUnit > 0)
                    return;
                buffSameUnit = value;
                // Cuts the interval by a percent of its current value: 2.0 s with 25 becomes 1.5
                // s, and the clearing branch divides 1.5 by 0.75 to get 2.0 back.
                CountDownReset -= value * CountDownReset / 100;
                if (IsEffectValid)
                    (effectHandler as PlantEffectHandler).BuffSameUnit(true);
            }
            else if (buffSameUnit > 0)
            {
                // Undoes the cut made on the positive branch, from the kept percentage.
                CountDownReset /= 1 - buffSameUnit / 100;
                buffSameUnit = 0;
                if (IsEffectValid)
                    (effectHandler as PlantEffectHandler).BuffSameUnit(false);
            }
        }
    }//buff speed other unit
    public float PlusSpeedPercent
    {
        set
        {
            // Each call cuts the current interval, so cuts compound: two 10% calls leave 0.81 of
            // the start value; CountDown is then reset so the new interval starts now.
            CountDownReset -= value * CountDownReset / 100;
            Debug.Log("Countdown reset: " + CountDownReset);
            CountDown = CountDownReset;
        }
    }
    public float AttackSpeed
    {
        get => CountDownReset;

        set
        {
            // Adds seconds, so a positive value slows the plant; CountDown is clamped so a shorter
            // interval takes effect at once.
            CountDownReset += value;
            if (CountDown > CountDownReset)
                CountDown = CountDownReset;

            // Keeps the animation in step with the interval: default 2.0 s and current 2.5 s give
            // a time scale of 0.8.
            spineAnim.timeScale = defaultCountDownReset/ CountDownReset;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        if(txtLv != null)
            txtLv.gameObject.SetActive(false);
    }
    public override void Init(GamePlayController control, object data, CharObjectType type)
    {
        base.Init(control, data, type);

        // With no data the slot only hides its animation and returns before mData is assigned,
        // leaving the null checks in Aura, Normal_Attack, Skill and PlayFXATK to decide.
        if(data == null)
        {
            spineAnim?.gameObject.SetActive(false);
            return;
        }
        spineAnim.gameObject.SetActive(true);
        UpdateCharStatus(ECharStatus.Idle);
        
        effectHandler = GetComponentInChildren<PlantEffectHandler>();
        gameControl = control;
        mData = (ConfigPlantItem_Parse)data;
        mNormalATKData = AvConfigManager.configPlantNormalATK.GetItem(mData.Normal_ATK_ID);
        mAuraData = AvConfigManager.configPlant_Aura_Define.GetItem(mData.Aura_ID);
        mSkillData = AvConfigManager.configPlant_Skill_Define.GetItem(mData.Skill_ID);
        // With isCanATK false and CountDown full, the first attack waits one whole interval.
        isCanATK = false;
        defaultDame = mNormalATKData.Dame;
        Dame = mNormalATKData.Dame;
        defaultCountDownReset = mNormalATKData.CoutdownTime;
        CountDownReset = mNormalATKData.CoutdownTime;
        CountDown = CountDownReset;
        // A positive upgrade cost marks the plant as upgradable; the label shows currentLevel + 1,
        // so level 0 reads "lv. 1".
        if(mData.UpgradeCost > 0)
        {
            txtLv.gameObject.SetActive(true);
            txtLv.text = "<size=100%>lv. <size=140%>" + (currentLevel + 1);
        }
        else
        {
            txtLv.gameObject.SetActive(false);
        }
        // Runs after Dame and CountDownReset are set, so aura cases 2 and 5 scale from the config
        // values.
        Aura();
    }
    protected override void Aura()
    {
        // A negative Aura_ID means no aura; IDs without a case below, such as 3, do nothing after
        // base.Aura.
        if (mData == null ||mData.Aura_ID < 0)
            return;
        base.Aura();
        switch (mData.Aura_ID)
        {
            case 0:
                gameControl.AuraAddDameElectro();
                break;
            case 1:
                gameControl.AuraAddDameNears(mData.ID, 10);
                break;
            case 2:
                // Example: defaultDame 50 adds 10.
                Dame += 20 * defaultDame / 100;
                break;
            case 8:
                gameControl.AuraAddSpeedWind();
                break;
            case 4:
                gameControl.AuraAddSpeedNears(mData.ID, 10);
                break;
            case 5:
                // Example: an interval of 2.0 s becomes 1.6 s.
                CountDownReset -= 20 * CountDownReset / 100;
                CountDown = CountDownReset;
                break;
            case 6:
                gameControl.AuraMinusDefUndeads();
                break;
            case 7:
                gameControl.AuraMotherTree();
                break;
        }
    }
    public override void Normal_Attack(object targets)
    {
        if (mData == null || targets == null || forceLock)
            return;

        base.Normal_Attack(targets);
        // Plants with a Non_ATK type never count down or attack.
        if (mNormalATKData.Type == ATK_Type.Non_ATK) return;
        // The frame that finds CountDown at or below zero resets it and arms the attack, so
        // attacks come one interval plus about one frame apart.
        if (CountDown <= 0)
        {
            CountDown = CountDownReset;
            isCanATK = true;
        }
        else
        {
            CountDown -= Time.deltaTime;
        }
        if (!isCanATK) return;
        // The armed attack is spent even when no target is in range, so the plant then waits a
        // full interval before trying again.
        isCanATK = false;
        this.targets = FindTargetsATK(mNormalATKData.Type, mNormalATKData.Range, (List<Undead>)targets);
        if (this.targets.Count == 0)
            return;
        
        // hot fix mother tree
        if(mData.Normal_ATK_ID == 0)
        {
            effectHandler.PlayAttackFX();
            UtilFunctions.WaitForSecond(0.1f, gameObject, () => {
                UpdateCharStatus(ECharStatus.Attack);
            });
        }
        else
        {
            UpdateCharStatus(ECharStatus.Attack);            
        }
        // Only these IDs deal damage here; other IDs rely on HandleEventAttack using the stored
        // targets.
        switch (mData.Normal_ATK_ID)
        {
            //bắn 1 vùng xung quanh
            case 2://chrysan
                foreach (var tg in this.targets)
                {
                    if(!tg.HideFromPlantAttack)
                        PlayFXATK(tg, new DameData { dame = Dame, dir = mNormalATKData.Direction, isTransArmor = mNormalATKData.TransArmor }, 50 + slowDownBonus, 3F);
                }
                break;
            //bắn 1 đường dọc phía trước
            case 5:
                foreach (var tg in this.targets)
                {
                    if (!tg.HideFromPlantAttack)
                        PlayFXATK(tg, new DameData { dame = Dame, dir = mNormalATKData.Direction, isTransArmor = mNormalATKData.TransArmor });
                }
                break;
            //bắn 1 đường thẳng phía trước, 30% giựt 2 ô về phía sau
            case 6:
                foreach (var tg in this.targets)
                {
                    if (!tg.HideFromPlantAttack)
                    {
                        // Range(0, 100) with ints returns 0 to 99, so values below 30 give a 30%
                        // chance.
                        if (UnityEngine.Random.Range(0, 100) < 30)
                        {
                            tg.ChangeCountdownTime(4);
                        }
                        PlayFXATK(tg, new DameData { dame = Dame, dir = mNormalATKData.Direction, isTransArmor = mNormalATKData.TransArmor });
                    }
                }
                break;
            //bắn 1 đường thẳng phía trước bỏ qua thiết giáp
            case 8:
                foreach (var tg in this.targets)
                {
                    if (!tg.HideFromPlantAttack)
                        PlayFXATK(tg, new DameData { dame = Dame, dir = mNormalATKData.Direction, isTransArmor = mNormalATKData.TransArmor });
                }
                break;
        }
    }
    public override void Skill(object targets)
    {
        if (mData == null || mData.Skill_ID < 0 || forceLock)
            return;
        base.Skill(targets);
        if (IsEffectValid)
            effectHandler.DoSkillAttack(mData.Skill_ID, targets, currentLevel);
    }
    /// <summary>
    /// Measures distance on x only, in slot widths; Single keeps the closest target and, on a tie,
    /// the later one in the list, because the comparison is strict. Full keeps all of them, and any
    /// other type returns an empty list.
    /// </summary>
    private List<Undead> FindTargetsATK(ATK_Type type, float range, List<Undead> allUndeads)
    {
        var tgs = new List<Undead>();

        if (allUndeads.Count == 0)
            return tgs;
        foreach (Undead u in allUndeads)
        {
            if (u.gameObject.activeSelf && Mathf.Abs(u.GetPos().x - GetPos().x) <= range * GamePlayConst.SLOT_WIDTH)
                tgs.Add(u);
        }

        if (tgs.Count == 0)
            return tgs;

        var result = new List<Undead>();
        switch (type)
        {
            case ATK_Type.Single:
                var nearest = tgs.Aggregate((x, y) => Mathf.Abs(x.GetPos().x - GetPos().x) < Mathf.Abs(y.GetPos().x - GetPos().x) ? x : y);
                if(nearest != null)
                    result.Add(nearest);
                break;
            case ATK_Type.Full:
                result = tgs;
                break;
        }
        return result;
    }
    /// <summary>
    /// Forwards damage, slow, push-back and crit to the effect handler keyed by the attack config
    /// ID; nothing happens if the effect handler is not valid.
    /// </summary>
    public void PlayFXATK(Undead target, DameData dameData, float slowDownPercent = 0, float slowDownTime = 0, int moveBack = 0, bool isCrit = false, object extraData = null)
    {
        if (mData == null)
            return;
        if(IsEffectValid)
            effectHandler.PlayNormalAttackEffect(mNormalATKData.ID, target.gameObject, dameData, slowDownPercent, slowDownTime,moveBack, isCrit, extraData);
    }

    public void UpgradeSkill()
    {
        // Only the level and label change here; Dame and the interval are left as they are.
        currentLevel++;
        if (mData.UpgradeCost > 0)
        {
            txtLv.text = "<size=100%>lv. <size=140%>" + (currentLevel + 1);
        }
        else
        {
            // A plant that cannot be upgraded hides its label.
            txtLv.gameObject.SetActive(false);
        }
        if (IsEffectValid)
            (effectHandler as PlantEffectHandler).LevelUp();
    }
    public override void HandleEventAttack()
    {
        base.HandleEventAttack();
        // Works on the targets chosen by the last Normal_Attack.
        if(targets == null || targets.Count <= 0)
            return;
        foreach (var tg in targets)
        {
            if (tg.HideFromPlantAttack)
                continue;
            switch (mNormalATKData.ID)
            {
                //bắn 1 vùng xung quanh
                case 0://mother tree
                    // The lambda reads Dame when it fires 0.65 s later, so a buff change in
                    // between alters the hit.
                    UtilFunctions.WaitForSecond(0.65f, gameObject, ()=> {
                        PlayFXATK(tg, new DameData { dame = Dame, dir = mNormalATKData.Direction, isTransArmor = mNormalATKData.TransArmor });
                    });
                    break;
                case 1://rbac_b1
                    PlayFXATK(tg, new DameData { dame = Dame, dir = mNormalATKData.Direction, isTransArmor = mNormalATKData.TransArmor });
                    break;
                case 3://mushroom
                    bool isSlow = UnityEngine.Random.Range(0, 100) < 10;
                    // A 10% chance to slow by 100% for 2 seconds.
                    PlayFXATK(tg, new DameData { dame = Dame, dir = mNormalATKData.Direction, isTransArmor = mNormalATKData.TransArmor },isSlow?100:0, isSlow ? 2 : 0);
                    break;
                //sát thương phát ra = 50% CSHP bị mất của target
                case 4://octopus
                    // Ignores Dame: DefaultHP 1000 and CurrentHP 600 give 400 lost and 200 damage,
                    // and a target at full HP takes 0.
                    float hpLostDame = Mathf.Abs(tg.DefaultHP - tg.CurrentHP);
                    PlayFXATK(tg, new DameData { dame = hpLostDame/2, dir = mNormalATKData.Direction, isTransArmor = mNormalATKData.TransArmor });
                    break;
                case 7://chilli
                    PlayFXATK(tg, new DameData { dame = Dame, dir = mNormalATKData.Direction, isTransArmor = mNormalATKData.TransArmor });
                    break;
                case 9:
                    // Air undead take 175%: Dame 40 gives 70.
                    float dame1 = tg.GetUndeadType() == UnDeadType.Air ? Dame + (75 * Dame/100) : Dame;
                    PlayFXATK(tg, new DameData { dame = dame1, dir = mNormalATKData.Direction, isTransArmor = mNormalATKData.TransArmor });
                    break;
                case 10://15% giảm 2 ô về phía sau
                    Debug.Log("15% giựt 2 ô Back");
                    bool moveBack = UnityEngine.Random.Range(0, 100) < 15;
                    // On a 15% chance the target is pushed back 2.
                    PlayFXATK(tg, new DameData { dame = Dame, dir = mNormalATKData.Direction, isTransArmor = mNormalATKData.TransArmor }, 0, 0,moveBack?2:0);
                    break;
                case 11:
                    PlayFXATK(tg, new DameData { dame = Dame, dir = mNormalATKData.Direction, isTransArmor = mNormalATKData.TransArmor });
                    break;
                case 16://tỷ lệ gây ST x3
                    // On a 20% chance the hit deals triple damage and is flagged as a crit for the
                    // effect.
                    bool isCrit = UnityEngine.Random.Range(0, 100) < 20;
                    float dameCrit = isCrit ? Dame *3:Dame;
                    PlayFXATK(tg, new DameData { dame = dameCrit, dir = mNormalATKData.Direction, isTransArmor = mNormalATKData.TransArmor }, 0,0,0, isCrit);
                    break;
            }
        }
    }
}

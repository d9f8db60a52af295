/// <summary>
/// Shared enums for character status, object kinds, game phase, plant kinds and skills, attack and
/// defence directions, buffs and game modes.
/// </summary>
public enum ECharStatus { Idle = 0, Attack, Moving, Buff, Stunned, Lock }

public enum CharObjectType { Plant, MotherTree, Undead, Obstacle }

public enum EGameplayState { PlayingPhrase, ManagePhrase, EndGame }

public enum EUndeadWaveAttribute { ATK, DEF, HP, Move, Counting }

/// <summary>
/// All is an alias of Normal: both have the value 0 and compare equal.
/// </summary>
public enum PlantType { Normal, Fire, Electro, Wind, Ice, All = Normal }

/// <summary>
/// Each member has an explicit value, so reordering these lines does not change any value.
/// </summary>
public enum PlantSkillType
{
    Aura = 0,
    Fire = 1,
    Bomb = 2,
    SlowUndead = 3,
    SpeedPlantX2 = 4,
    MoreHealthMotherTree = 5,
    FreezeAirUndead = 6,
    ObstaclePathWave3 = 7,
    SpiderInSpider = 8,
    BeBeEmTrongLangTham = 9,
    DeletePower = 10,
    PlayDeadBingBoom = 11
}

/// <summary>
/// The values are explicit and not consecutive (1, 9, 10, 11), so casting any other int gives an
/// unnamed value.
/// </summary>
public enum PlantNormalAttackType { TwoShot = 1, Bee = 9, BBQShot = 10, PeacePigeon = 11 }

public enum ATK_Direction { Front, Back, Top, Bottom }

public enum ATK_Type { Non_ATK, Single, Full }

public enum UnDeadType { Ground, Air, GroundRooted }

public enum UndeadDefence { None, Front, Back, Top, Bottom }

public enum EBuff { Speed, Heal, Aura }

public enum EDebuff { None, Stun }

/// <summary>
/// MenuScreen casts its button's int to this enum: 0 is Surviral, 1 is Arena_MyView and 2 is
/// Arena_OpponentView.
/// </summary>
public enum GMode { Surviral, Arena_MyView, Arena_OpponentView }

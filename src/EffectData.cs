/// <summary>
/// Records an applied effect's ID, when it was applied, and its duration.
/// </summary>
public class EffectData
{
public int effectID;
public float timeApplied;
public float duration;
}

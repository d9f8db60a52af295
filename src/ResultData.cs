/// <summary>
/// Holds a run's outcome: state code, waves completed, undead kills, tokens earned.
/// </summary>
public class ResultData
{
public int state;
public int waveCompleted;
public int undeadKills;
public float tokenEarned;
}

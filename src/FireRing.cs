/*
 * Deals instant area damage. Init hits every Undead in the current active list whose x-only
 * distance from the ring is within reach. Damage rises 10% per skill level. The ring does nothing
 * after Init.
 */
using UnityEngine;

public class FireRing : MonoBehaviour
{
    [SerializeField] private float reach = 7.76f;
    [SerializeField] private float dame = 300f;

    public void Init(int skillLevel)
    {
        foreach (Undead undead in ManualSingletonMono<GamePlayController>.Instance.CurrentActiveUndeads)
        {
            if (UtilFunctions.DistanceIgnoreYZ(transform.position, undead.transform.position) <= reach)
            {
                undead.RecievedDame(dame + dame * skillLevel * 10 / 100);
            }
        }
    }
}

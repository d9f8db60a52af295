/*
 * A homing projectile that deals one hit to an Undead. SetUpElectricOrb gives it a target and
 * damage. Each frame it moves straight toward the target in the x-y plane and hits when it gets
 * close enough. It destroys itself when it hits, or once the target is gone or inactive.
 */
using UnityEngine;

public class ElectricOrb : MonoBehaviour
{
    [SerializeField] private float speed = 12f;

    private Undead target;
    private float dame;

    public void SetUpElectricOrb(Undead target, float dame, int skillLevel)
    {
        this.target = target;
        // Damage rises 10% per skill level: dame 100 at level 3 gives 100 + 100 * 3 * 10 / 100 =
        // 130.
        this.dame = dame + dame * skillLevel * 10 / 100;
    }

    void Update()
    {
        if (target == null || !target.gameObject.activeInHierarchy)
        {
            Destroy(gameObject);
            return;
        }
        Vector3 pos = transform.position;
        Vector3 to = target.transform.position;
        float step = speed * Time.deltaTime;
        float distance = UtilFunctions.DistanceIgnoreZ(pos, to);
        // When this frame's step covers the remaining gap the orb hits now. Because of this check,
        // distance is always greater than step (which is at least 0) on the line below, so that
        // division is never by zero.
        if (distance <= step)
        {
            target.RecievedDame(dame);
            Destroy(gameObject);
            return;
        }
        // Moves exactly one step along the x-y line to the target and keeps its own z. For
        // example, 3 units away with a step of 0.5 it covers a sixth of each axis gap.
        transform.position = new Vector3(pos.x + (to.x - pos.x) * step / distance, pos.y + (to.y - pos.y) * step / distance, pos.z);
    }
}

/*
 * Controls the lock overlays of a row of slots and hides the Placeholder objects under this
 * layout. locksRenderers and preLocksRenderers are parallel lists indexed by slot ID, and SetLock
 * shows at most one of the two for a slot.
 */
using System.Collections.Generic;
using UnityEngine;

public class SlotLayout : MonoBehaviour
{
    public List<Transform> slots;
    public List<GameObject> locksRenderers;
    public List<GameObject> preLocksRenderers;

    public void DisableAllPlaceholder()
    {
        // GetComponentsInChildren also checks this object, but it skips inactive children.
        Placeholder[] placeholders = transform.GetComponentsInChildren<Placeholder>();

        foreach (Placeholder placeholder in placeholders)
        {
            placeholder.gameObject.SetActive(false);
        }
    }

    public void SetLock(int slotID, bool isLock, bool isPre)
    {
        // Only locksRenderers is bounds-checked, so preLocksRenderers must be at least as long.
        if (locksRenderers.Count - 1 < slotID)
        {
            return;
        }

        if (isLock)
        {
            if (isPre)
            {
                preLocksRenderers[slotID].SetActive(true);
                locksRenderers[slotID].SetActive(false);
            }
            else
            {
                preLocksRenderers[slotID].SetActive(false);
                locksRenderers[slotID].SetActive(true);
            }
        }
        else
        {
            preLocksRenderers[slotID].SetActive(false);
            locksRenderers[slotID].SetActive(false);
        }
    }

    public void DisableAll()
    {
        for (int i = 0; i < locksRenderers.Count; i++)
        {
            locksRenderers[i].SetActive(false);
            preLocksRenderers[i].SetActive(false);
        }
    }
}

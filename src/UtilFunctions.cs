/*
 * Helpers for delayed callbacks and distances. Delayed callbacks run as MEC coroutines tagged with
 * the owner's instance id, so they can be killed per owner or all at once. Two distance functions
 * drop one or two axes.
 */
using System;
using System.Collections.Generic;
using MEC;
using UnityEngine;

public static class UtilFunctions
{
    private const string WaitingTag = "UtilFunctions.Waiting.";

    public static void WaitForSecond(float time, GameObject owner, Action callback)
    {
        // The tag joins WaitingTag with the owner's instance id, so KillWaiting with the same
        // owner cancels every pending wait it started. CancelWith ties the coroutine to owner.
        Timing.RunCoroutine(Waiting(time, callback).CancelWith(owner), WaitingTag + owner.GetInstanceID());
    }

    private static IEnumerator<float> Waiting(float time, Action callback)
    {
        yield return Timing.WaitForSeconds(time);
        callback();
    }

    public static void KillWaiting(GameObject owner)
    {
        Timing.KillCoroutines(WaitingTag + owner.GetInstanceID());
    }

    public static void ClearAllWaiting()
    {
        // Kills every MEC coroutine, not just the waits started here.
        Timing.KillCoroutines();
    }

    public static float DistanceIgnoreZ(Vector3 a, Vector3 b)
    {
        // Ignores z: (0, 0, 5) to (3, 4, -2) gives 5.
        return Vector3.Distance(new Vector3(a.x, a.y), new Vector3(b.x, b.y));
    }

    public static float DistanceIgnoreYZ(Vector3 a, Vector3 b)
    {
        // Only the x gap: (1, 9) to (4, 0) gives 3.
        return Mathf.Abs(a.x - b.x);
    }
}

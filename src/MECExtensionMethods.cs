/*
 * Extension methods that wrap an MEC coroutine so it stops once any of the given GameObjects is
 * destroyed or inactive in the hierarchy.
 */
using System.Collections.Generic;
using System.Threading;
using MEC;
using UnityEngine;

/// <summary>
/// Helper methods for MEC coroutines
/// </summary>
public static class MECExtensionMethods
{	
	public static IEnumerator<float> CancelWith(this IEnumerator<float> coroutine, GameObject gameObject)
	{
		// Off the main thread the wrapper yields Current without advancing. On the main thread it
		// advances the inner coroutine only while the object is alive and active, and it ends when
		// the inner coroutine finishes.
		while (Timing.MainThread != Thread.CurrentThread || (gameObject && gameObject.activeInHierarchy && coroutine.MoveNext()))
		{
			yield return coroutine.Current;
		}
	}
	public static IEnumerator<float> CancelWith(this IEnumerator<float> coroutine, GameObject gameObject1, GameObject gameObject2)
	{
		// Same rule for two objects. Because && short-circuits, the inner coroutine isn't advanced
		// once either object fails the check.
		while (Timing.MainThread != Thread.CurrentThread || (gameObject1 && gameObject1.activeInHierarchy && gameObject2 && gameObject2.activeInHierarchy && coroutine.MoveNext()))
		{
			yield return coroutine.Current;
		}
	}
	public static IEnumerator<float> CancelWith(this IEnumerator<float> coroutine, GameObject gameObject1, GameObject gameObject2, GameObject gameObject3)
	{
		// Three-object form. All three must be alive and active before MoveNext runs.
		while (Timing.MainThread != Thread.CurrentThread || (gameObject1 && gameObject1.activeInHierarchy && gameObject2 && gameObject2.activeInHierarchy && gameObject3 && gameObject3.activeInHierarchy && coroutine.MoveNext()))
		{
			yield return coroutine.Current;
		}
	}
}

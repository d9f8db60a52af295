/*
 * A CharObject that loses HP when damaged, dies at zero or below, and reports its destruction to
 * the game controller.
 */
using UnityEngine;

public class Obstacle : CharObject
{
	[SerializeField] private bool _canBlockUndead;

	public bool CanBlockUndead => _canBlockUndead;

	public override void Init(GamePlayController control, float inputHP, float inputDmg, float inputDefense, float inputCountdownReset, CharObjectType type)
	{
		base.Init(control, inputHP, inputDmg, inputDefense, inputCountdownReset, type);
	}
	
	public override void RecievedDame(float dame)
	{
		base.RecievedDame(dame);
		// HP drops after the base call, so a hit of 30 on 20 HP leaves -10 and triggers Die.
		CurrentHP -= dame;
		PlayFXRecievedDamged(dame);
		
		if (CurrentHP <= 0)
		{
			Die();
		}
	}

	public override void Die()
	{
		base.Die();

		GamePlayController.Instance.ObstacleDestroyed(this);
	}

	public override void Normal_Attack(object target)
	{
		
	}
	
	private void PlayFXRecievedDamged(float dame)
	{

	}
}

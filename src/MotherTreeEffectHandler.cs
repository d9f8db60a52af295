/*
 * Plays a MotherTree's attack and skill effects and applies its skills to a list of Undead. Normal
 * attacks pick which disposable effect prefabs to spawn by attack ID. Skill 0 kills undead near
 * slot 0 once per wave. Skill 1 deals delayed damage to every listed undead. Skill 2 pushes every
 * listed undead along x.
 */
using System.Collections.Generic;
using UnityEngine;

public class MotherTreeEffectHandler : BaseEffectHandler
{
	protected MotherTree currentMotherTree;
	[SerializeField] private AudioClip skillSound;
	[SerializeField] private AudioClip atkSound;
	protected override void Awake()
	{
		base.Awake();
		// Keeps a tree assigned before Awake; otherwise takes the nearest MotherTree on this
		// object or its parents.
		if (null == currentMotherTree)
		{
			currentMotherTree = transform.GetComponentInParent<MotherTree>();
		}
	}
	public override void PlayNormalAttackEffect(int attackID, GameObject target, DameData dameData, float slowDownPercent = 0, float slowDownTime = 0, int moveBack = 0, bool isCrit = false, object extraData = null)
	{
		PlayAttackFX(target);
		
		// With no disposable effects configured, nothing spawns and no attack sound plays, but
		// PlayAttackFX has already run.
		if (normalAttactEffect_Disposable != null && normalAttactEffect_Disposable.Count > 0)
		{
			
			if (attackID == 2)
			{
				var _effect = Instantiate(normalAttactEffect_Disposable[0], transform);
				// Attack 2 spawns only the first prefab at undead slot 1, with z forced to 5 and
				// no damage data.
				var _pos = GamePlayController.Instance.UndeadSlotPosition(1);
				_pos.z = 5;
				_effect.StartEffectWithoutDmgData(normalAttackEffectDuration, _pos);
				_effect.transform.parent = GamePlayController.Instance.InstantiateObjHolder;
			}
			else if (attackID == 1)
			{
				
				// Attack 1 spawns every prefab, each carrying the same damage data.
				for (int i = 0; i < normalAttactEffect_Disposable.Count; i++)
				{
					var _effect = Instantiate(normalAttactEffect_Disposable[i], transform);
					_effect.StartEffect(normalAttackEffectDuration, target, dameData);
					_effect.transform.parent = GamePlayController.Instance.InstantiateObjHolder;
				}
			}
			else
			{
				var _effect = Instantiate(normalAttactEffect_Disposable[0], transform);
				_effect.StartEffect(normalAttackEffectDuration, target, dameData);
				_effect.transform.parent = GamePlayController.Instance.InstantiateObjHolder;

			}
			
			if (atkSound != null) {
				SoundManager.Instance.PlaySound(atkSound);
			}
		}
		
	}

	public override void DoSkillAttack(int skillID, object targets, int skillLevel)
	{
		base.DoSkillAttack(skillID, targets, skillLevel);
		// Negative IDs stop after the base handling.
		if(skillID < 0) return;
		List<Undead> _currentUndeadList = targets as List<Undead>;
		Debug.Log("Mother tree skill!!! " + skillID);
		switch (skillID)
		{
			case 0:
				// A second call in the same wave returns before any effect, kill or sound.
				if (_currentWave == GamePlayController.Instance.CurrentWave)
				{
					return;
				}

				_currentWave = GamePlayController.Instance.CurrentWave;
				
				
				var newSkillEffect = GameObject.Instantiate(skillEffect_Disposable, transform);
				newSkillEffect.SetActive(true);
				GameObject.Destroy(newSkillEffect, 5);
				newSkillEffect.transform.parent = GamePlayController.Instance.InstantiateObjHolder;
				newSkillEffect.transform.position = new Vector3(newSkillEffect.transform.position.x, newSkillEffect.transform.position.y, Constant.LAYER_EFFECT_ABOVE_UNDEAD);
				
				var attackPos = GamePlayController.Instance.UndeadSlotPosition(0);

				foreach (var item in _currentUndeadList)
				{
					// Undead within 1.94 units of slot 0, ignoring z, die outright: one at 1.9
					// dies, one at 2.0 survives.
					if(UtilFunctions.DistanceIgnoreZ(attackPos, item.GetPos()) <= 1.94f) item.Die();
				}

				if (skillSound != null) {
					SoundManager.Instance.PlaySound(skillSound);
				}
				
				break;
			case 1:
				var newSkillEffect1 = GameObject.Instantiate(skillEffect_Disposable, transform);
				newSkillEffect1.SetActive(true);
				GameObject.Destroy(newSkillEffect1, 5);
				newSkillEffect1.transform.parent = GamePlayController.Instance.InstantiateObjHolder;
				newSkillEffect1.transform.position = new Vector3(-2, 1, Constant.LAYER_EFFECT_ABOVE_UNDEAD);
				newSkillEffect1.transform.localScale = Vector3.one;

				// The 450 damage lands one second later on whatever the captured list holds then.
				UtilFunctions.WaitForSecond(1f, gameObject, () =>
				{
					foreach (var item in _currentUndeadList)
					{
						item.RecievedDame(450);
					}
				});

				if (skillSound != null) {
					SoundManager.Instance.PlaySound(skillSound);
				}
				
				break;
			case 2:
				var newSkillEffect2 = GameObject.Instantiate(skillEffect_Disposable, transform);
				newSkillEffect2.SetActive(true);
				GameObject.Destroy(newSkillEffect2, 10);
				newSkillEffect2.transform.parent = GamePlayController.Instance.InstantiateObjHolder;
				
				skillEffect.Play();

				// The looping skillEffect stops after five seconds, while the spawned copy is
				// destroyed after ten.
				UtilFunctions.WaitForSecond(5f, gameObject, () =>
				{
					skillEffect.Stop();
				});

				foreach (var item in _currentUndeadList)
				{
					// Each undead is sent 7.76 units along positive x from its current position.
					var newPos = item.GetPos() + new Vector3(7.76f, 0,0);
					item.MoveToPositionByExternalForce(newPos);
				}
				
				if (skillSound != null) {
					SoundManager.Instance.PlaySound(skillSound);
				}
				
				break;
		}
	}
}

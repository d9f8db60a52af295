/*
 * Test harness that loads all configs, waits one second, then sets up two plants and a list of
 * undead and lets both plants attack the undead every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TempTesting : MonoBehaviour
{
    public Plant testPlant;
    public Plant testPlant2;

    public List<Undead> testUndead;

    bool canUpdate = false;

    private void Start()
    {
        // load all configs
        Singleton<AvConfigManager>.Instance.LoadAll();

        StartCoroutine(InitAfterOneSecond());
    }

    IEnumerator InitAfterOneSecond()
    {
        // The wait comes before any Init, and canUpdate keeps Update idle until every Init below
        // has run.
        yield return new WaitForSeconds(1);

        testPlant.Init(null, AvConfigManager.configPlants.GetItem(0), CharObjectType.Plant);
        testPlant2.Init(null, AvConfigManager.configPlants.GetItem(6), CharObjectType.Plant);
        for (int i = 0; i < testUndead.Count; i++)
        {
            testUndead[i].Init(ManualSingletonMono<GamePlayController>.Instance, AvConfigManager.configUndeads.GetItem(i), AvConfigManager.configUndeadsPosition.GetItem(i), CharObjectType.Undead);
        }
        canUpdate = true;
    }

    private void Update()
    {
        if (!canUpdate) return;
        // FindAll builds a separate list, so removing dead undead from testUndead inside this loop
        // is allowed; the survivors are what both plants target.
        foreach (var undead in testUndead.FindAll(x => x.CurrentHP <= 0))
        {
            undead.gameObject.SetActive(false);
            testUndead.Remove(undead);
        }

        testPlant.Normal_Attack(testUndead);
        testPlant.Skill(testUndead);

        testPlant2.Normal_Attack(testUndead);
        testPlant2.Skill(testUndead);
    }
}

/*
 * Runs one battle map: eight plant slots, a mother tree, and waves of undeads that alternate with
 * a timed management phase. Start reads the saved map, fills dicPlants with empty slots, spawns
 * the mother tree and opens the first management phase. After prepareTime seconds,
 * OnEndManagementPhrase starts the StartNewWave coroutine, which spawns or reactivates undeads and
 * switches to PlayingPhrase. Update then drives plant, undead and mother tree attacks each frame,
 * and UndeadDie reopens management once no undead is active. Summons, swaps, unlocks and upgrades
 * all spend the shared currEnergy; dicSlots marks the slots locked this wave, and targetOfUndead
 * stacks what undeads attack.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class GamePlayController : ManualSingletonMono<GamePlayController>
{
    /// <summary>
    /// Maps slot index 0..7 to the Plant standing there, or null when the slot is empty. InitPlants
    /// creates the keys and nothing here removes them, so loops can index it as 0..Count-1. Slots
    /// 0-3 form the first row and 4-7 the second: left/right neighbours stay within a row, and
    /// front/back neighbours are 4 apart.
    /// </summary>
    Dictionary<int, Plant> dicPlants = new Dictionary<int, Plant>();

    private MotherTree mMotherTree;
    /// <summary>
    /// Cached top of targetOfUndead that undeads attack; setting it to null makes the next Update
    /// peek the stack again.
    /// </summary>
    private CharObject currentUndeadTarget;
    /// <summary>
    /// The mother tree is pushed first on each management phase and obstacles go above it, so
    /// undeads aim at the newest obstacle and fall back to the tree.
    /// </summary>
    private Stack<CharObject> targetOfUndead = new Stack<CharObject>();

    [SerializeField] private Transform plantContainer;
    [SerializeField] private Transform motherContainer;
    [SerializeField] private Transform undeadContainer;

    [SerializeField] private GameplayScreen gameplayUI;
    [SerializeField] private Transform instantiateObjHolder;

    private SlotLayout plantLayout;
    private SlotLayout undeadLayout;

    private MapInfoData gameMapData;
    private List<Undead> currentActiveUndeads = new List<Undead>();

    /// <summary>
    /// Start reaches OnStartManagementPhrase through InitUndeads, which switches this to
    /// ManagePhrase before the first Update runs.
    /// </summary>
    private EGameplayState _currentGameplayState = EGameplayState.PlayingPhrase;
    /// <summary>
    /// Incremented at the start of each management phase, so the first wave StartNewWave sees is 1.
    /// </summary>
    private int currentWave = 0;
    private int currEnergy = 30;
    private float prepareTime = 12f;

    /// <summary>
    /// Total default HP captured when a wave starts; Update divides current total HP by it to drive
    /// the undead HP bar.
    /// </summary>
    private float _sumDefaultUndeadHealth = 0;

    public Dictionary<int, Plant> DicPlants
    {
        get
        {
            return dicPlants;
        }
    }

    public MotherTree CurrentMotherTree
    {
        get
        {
            return mMotherTree;
        }
    }
    /// <summary>
    /// Builds a new list each call. Killed undeads are deactivated but stay in
    /// currentActiveUndeads, so this filter is what separates living from dead.
    /// </summary>
    public List<Undead> CurrentActiveUndeads
    {
        get
        {
            return currentActiveUndeads.FindAll(x => x.gameObject.activeSelf);
        }
    }

    public Transform InstantiateObjHolder
    {
        get
        {
            return instantiateObjHolder;
        }
    }

    public int CurrentWave
    {
        get
        {
            return currentWave;
        }
    }

    public EGameplayState CurrentGameplayState
    {
        get
        {
            return _currentGameplayState;
        }
    }

    private int totalUndeadsKilled = 0;
    public int GetTotalUndeadsKilled
    {
        get
        {
            return totalUndeadsKilled;
        }
    }

    /// <summary>
    /// Loads configs if needed and caches both SlotLayouts. It must also create dicSlots before
    /// Start, because InitPlants sizes dicPlants from dicSlots.Count.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        if (!AvConfigManager.IsInit)
        {
            Singleton<AvConfigManager>.Instance.LoadAll();
        }

        plantLayout = plantContainer.GetComponent<SlotLayout>();
        undeadLayout = undeadContainer.GetComponent<SlotLayout>();
        plantLayout.DisableAllPlaceholder();
        undeadLayout.DisableAllPlaceholder();

        // One lock flag per plant slot, all unlocked; the count of 8 matches the hard-coded slot
        // bounds used by the neighbour checks.
        dicSlots = new Dictionary<int, bool>();
        for (int i = 0; i < 8; i++)
        {
            dicSlots.Add(i, false);
        }
    }

    /// <summary>
    /// The map data must be read before InitGameMap, since InitMotherTree builds its prefab path
    /// and config lookup from gameMapData.MotherID.
    /// </summary>
    public void Start()
    {
        gameMapData = Singleton<SaveDataManager>.Instance.GetMap();
        InitGameMap();
        gameplayUI.SetUIEnergy(currEnergy, 0);
    }

    public void InitGameMap()
    {
        InitPlants();
        InitMotherTree();
        InitUndeads();
    }

    /// <summary>
    /// Creates one null entry per slot, so every later dicPlants[i] lookup for i in 0..7 finds a
    /// key.
    /// </summary>
    private void InitPlants()
    {
        for (int i = 0; i < dicSlots.Count; i++)
        {
            dicPlants.Add(i, null);
        }
    }

    private void InitMotherTree()
    {
        GameObject mPrefab = GameObjectUtils.LoadPrefab(Constant.PATH_MOTHERTREE + gameMapData.MotherID);
        if (mPrefab == null)
        {
            Debug.Log("InitPlants!!! Invalid prefab path: MotherTree/" + gameMapData.MotherID);
        }

        GameObject mGameObject = Instantiate(mPrefab, motherContainer);
        Vector3 mPos = mGameObject.transform.localPosition;
        // The z coordinate is used as draw order, so the tree is placed on its own layer value and
        // keeps its x and y from the prefab.
        mGameObject.transform.localPosition = new Vector3(mPos.x, mPos.y, Constant.LAYER_MOTHERTREE);

        mMotherTree = mGameObject.GetComponent<MotherTree>();
        ConfigMotherTreeItem motherTreeConfig = AvConfigManager.configMotherTrees.GetItem(gameMapData.MotherID);
        mMotherTree.Init(this, motherTreeConfig, CharObjectType.MotherTree);
    }

    /// <summary>
    /// No undeads are created here; the first spawn happens when the first management phase ends
    /// and StartNewWave runs with currentWave equal to 1.
    /// </summary>
    private void InitUndeads()
    {
        OnStartManagementPhrase();
    }

    /// <summary>
    /// Returns undeadCount IDs, each drawn uniformly from 0..configUndeads.count-1, with repeats
    /// allowed. For example, with count 4 each entry is 0, 1, 2 or 3, and the values are later used
    /// as prefab suffixes and config keys.
    /// </summary>
    private List<int> RandomUndeads(int undeadCount)
    {
        List<int> listUndeads = new List<int>();

        for (int i = 0; i < undeadCount; i++)
        {
            listUndeads.Add(UnityEngine.Random.Range(0, AvConfigManager.configUndeads.count));
        }

        return listUndeads;
    }

    /// <summary>
    /// With one start slot that slot is used; with several, one is picked uniformly; with an empty
    /// list the position stays at the origin. Only x is then jittered by up to one unit either way,
    /// for example slot x 5 gives any x in 5±1. Callers replace z with their own layer value.
    /// </summary>
    private Vector3 RandomUndeadPosition(ConfigUndeadsPositionItem_Parse inputData)
    {
        Vector3 result = Vector3.zero;

        if (inputData.StartPosList.Count == 1)
        {
            result = undeadLayout.slots[inputData.StartPosList[0]].position;
        }
        else if (inputData.StartPosList.Count > 1)
        {
            result = undeadLayout.slots[inputData.StartPosList[UnityEngine.Random.Range(0, inputData.StartPosList.Count)]].position;
        }

        result.x = UnityEngine.Random.Range(result.x - 1f, result.x + 1f);

        return result;
    }

    /// <summary>
    /// On wave 1 this instantiates an undead for each ID in the list. On later waves it ignores the
    /// list and reuses currentActiveUndeads, reactivating each one and rolling one random stat
    /// raise. It finishes by recording the HP total and entering PlayingPhrase.
    /// </summary>
    private IEnumerator StartNewWave(List<int> listUndeadsToSpawn)
    {
        yield return new WaitForEndOfFrame();
        // Used as z for draw order: it starts at LAYER_UNDEAD_TO, rises per undead, and wraps back
        // to LAYER_UNDEAD_TO once it passes LAYER_UNDEAD_FROM.
        float orderInLayer = Constant.LAYER_UNDEAD_TO;

        //First Time
        if (currentWave == 1)
        {
            for (int i = 0; i < listUndeadsToSpawn.Count; i++)
            {
                GameObject gPrefab = GameObjectUtils.LoadPrefab(Constant.PATH_UNDEAD + listUndeadsToSpawn[i]);
                var uInitData = AvConfigManager.configUndeads.GetItem(listUndeadsToSpawn[i]);
                var uStartPosInitData = AvConfigManager.configUndeadsPosition.GetItem(listUndeadsToSpawn[i]);

                // A missing prefab, stats row or position row ends the coroutine at once, so the
                // remaining IDs are not spawned and the final state switch below is not reached.
                if (null == gPrefab || uInitData == null || uStartPosInitData == null)
                {
                    Debug.Log("SpawnUndead!!! Invalid init data: Undead/" + listUndeadsToSpawn[i]);
                    yield break;
                }

                GameObject gUndeadGo = Instantiate(gPrefab, undeadContainer);
                var newPos = RandomUndeadPosition(uStartPosInitData);
                gUndeadGo.transform.position = new Vector3(newPos.x, newPos.y, orderInLayer);
                gUndeadGo.transform.localScale = new Vector3(1.7f, 1.7f, 1.7f);
                orderInLayer += 0.1f;
                if (orderInLayer > Constant.LAYER_UNDEAD_FROM)
                {
                    orderInLayer = Constant.LAYER_UNDEAD_TO;
                }

                var undeadScript = gUndeadGo.GetComponent<Undead>();
                undeadScript.Init(this, uInitData, uStartPosInitData, CharObjectType.Undead);
                currentActiveUndeads.Add(undeadScript);
            }
        }
        else if (currentWave > 1)
        {
            // Allows the Counting result to add at most one new undead per wave, however many
            // undeads roll it.
            bool spawnedNewUndead = false;
            // Count is re-read every pass, so an undead appended by the Counting case is reached
            // later in this same loop and is also reactivated, repositioned and given a roll.
            for (int i = 0; i < currentActiveUndeads.Count; i++)
            {
                // Reactivates undeads killed in the previous wave, since UndeadDie only
                // deactivates them.
                currentActiveUndeads[i].gameObject.SetActive(true);

                var uStartPosInitData = AvConfigManager.configUndeadsPosition.GetItem(currentActiveUndeads[i].GetID);
                var newPos = RandomUndeadPosition(uStartPosInitData);
                currentActiveUndeads[i].transform.position = new Vector3(newPos.x, newPos.y, orderInLayer);
                currentActiveUndeads[i].transform.localScale = new Vector3(1.7f, 1.7f, 1f);
                orderInLayer += 0.1f;
                if (orderInLayer > Constant.LAYER_UNDEAD_FROM)
                {
                    orderInLayer = Constant.LAYER_UNDEAD_TO;
                }

                var uInitData = currentActiveUndeads[i].UndeadData;
                // The attribute is drawn by index from the enum's value count. With 14 or more
                // undeads the last index is left out; for example, five values give draws 0..3
                // instead of 0..4.
                int randomCount = currentActiveUndeads.Count >= 14 ? System.Enum.GetValues(typeof(EUndeadWaveAttribute)).Length - 1 : System.Enum.GetValues(typeof(EUndeadWaveAttribute)).Length;
                var randomAttribute = (EUndeadWaveAttribute)(UnityEngine.Random.Range(0, randomCount));
                switch (randomAttribute)
                {
                    case EUndeadWaveAttribute.ATK:
                        // Adds the wave percentage, rounded. For example, ATK 50 with WaveUp3_ATK
                        // 10 gains RoundToInt(5.0) = 5 and becomes 55.
                        uInitData.ATK += Mathf.RoundToInt((uInitData.ATK * uInitData.WaveUp3_ATK) / 100f);
                        break;
                    case EUndeadWaveAttribute.DEF:
                        uInitData.DEF += Mathf.RoundToInt((uInitData.DEF * uInitData.WaveUp2_DEF) / 100f);
                        break;
                    case EUndeadWaveAttribute.HP:
                        uInitData.Hp += Mathf.RoundToInt((uInitData.Hp * uInitData.WaveUp1_HP) / 100f);
                        break;
                    case EUndeadWaveAttribute.Move:
                        // Movement is raised by the same percentage rule, but without rounding.
                        uInitData.Movement += (uInitData.Movement * uInitData.WaveUp4_Move) / 100f;
                        break;
                    case EUndeadWaveAttribute.Counting:
                        if (!spawnedNewUndead)
                        {
                            spawnedNewUndead = true;
                            // Weighted pick over all undead configs, using WaveUp5_Undead as the
                            // weight. With weights 2, 0, 3 the total is 5; a draw of 2 fails
                            // against the running sums 2 and 2 and stops at 5, so the third ID is
                            // chosen. A zero weight never matches, and newUndeadId stays 0 if no
                            // running sum exceeds the draw.
                            var totalLuckyNumber = 0;
                            for (int ud = 0; ud < AvConfigManager.configUndeads.count; ud++)
                            {
                                totalLuckyNumber += (int)(AvConfigManager.configUndeads.GetAllItems()[ud].WaveUp5_Undead);
                            }
                            var newLuckyNumberResult = UnityEngine.Random.Range(0, totalLuckyNumber);
                            var sumProbability = 0;
                            int newUndeadId = 0;
                            for (int ud = 0; ud < AvConfigManager.configUndeads.count; ud++)
                            {
                                sumProbability += (int)(AvConfigManager.configUndeads.GetAllItems()[ud].WaveUp5_Undead);
                                if (newLuckyNumberResult < sumProbability)
                                {
                                    newUndeadId = AvConfigManager.configUndeads.GetAllItems()[ud].ID;
                                    break;
                                }
                            }

                            Debug.LogError("new Undead: " + newUndeadId);

                            //spawn new Undead
                            GameObject newGPrefab = GameObjectUtils.LoadPrefab(Constant.PATH_UNDEAD + newUndeadId);
                            // Reassigning uInitData here only serves the new undead's Init; the
                            // current undead is re-initialised below from its own UndeadData.
                            uInitData = AvConfigManager.configUndeads.GetItem(newUndeadId);
                            uStartPosInitData = AvConfigManager.configUndeadsPosition.GetItem(newUndeadId);

                            if (null == newGPrefab || uInitData == null || uStartPosInitData == null)
                            {
                                Debug.Log("SpawnUndead!!! Invalid init data: Undead/" + newUndeadId);
                                yield break;
                            }

                            GameObject gUndeadGo = Instantiate(newGPrefab, undeadContainer);
                            newPos = RandomUndeadPosition(uStartPosInitData);
                            gUndeadGo.transform.position = new Vector3(newPos.x, newPos.y, orderInLayer);
                            gUndeadGo.transform.localScale = new Vector3(1.7f, 1.7f, 1f);
                            // This branch advances the layer by a whole unit rather than 0.1, then
                            // wraps the same way.
                            orderInLayer++;
                            if (orderInLayer > Constant.LAYER_UNDEAD_FROM)
                            {
                                orderInLayer = Constant.LAYER_UNDEAD_TO;
                            }

                            var undeadScript = gUndeadGo.GetComponent<Undead>();
                            undeadScript.Init(this, uInitData, uStartPosInitData, CharObjectType.Undead);
                            currentActiveUndeads.Add(undeadScript);
                        }
                        break;
                }
                // Re-initialises each reused undead with its own stats and position config, so it
                // starts the wave fresh.
                currentActiveUndeads[i].Init(this, currentActiveUndeads[i].UndeadData, AvConfigManager.configUndeadsPosition.GetItem(currentActiveUndeads[i].GetID), CharObjectType.Undead);
            }
        }

        // After one fixed step, the HP denominator is taken from the undeads now active, and only
        // then does Update begin running combat.
        yield return new WaitForFixedUpdate();
        _sumDefaultUndeadHealth = TotalUndeadHealth;
        _currentGameplayState = EGameplayState.PlayingPhrase;
    }

    /// <summary>
    /// Opens the between-waves phase. It advances the wave counter and schedules the end of the
    /// phase after prepareTime seconds. Two seconds later it shows the countdown, clears spawned
    /// effects, resets undead targets, enables map editing, releases last wave's locks and rolls
    /// new ones.
    /// </summary>
    private void OnStartManagementPhrase()
    {
        currentWave++;
        _currentGameplayState = EGameplayState.ManagePhrase;
        // Invoke looks the method up by its string name, so renaming OnEndManagementPhrase also
        // needs this string and the CancelInvoke in TimerEnd changed.
        Invoke("OnEndManagementPhrase", prepareTime);

        UtilFunctions.WaitForSecond(2f, gameObject, () =>
        {
            gameplayUI.EndWave(prepareTime - 1, currentWave);

            // Destroy is deferred, so childCount does not shrink during this loop and every child
            // is reached.
            for (int i = 0; i < instantiateObjHolder.childCount; i++)
            {
                Destroy(instantiateObjHolder.GetChild(i).gameObject, 0.1f);
            }
            targetOfUndead.Clear();
            // Leaves the mother tree as the only target, at the bottom of the stack.
            targetOfUndead.Push(mMotherTree);

            EditMap(true);

            foreach (var item in dicPlants)
            {
                // Clears every lock flag before LockTiles re-rolls them, and returns plants locked
                // last wave to Idle.
                dicSlots[item.Key] = false;
                if (item.Value != null)
                {
                    if (item.Value.CurrentStatus == ECharStatus.Lock) //has lock
                    {
                        item.Value.UpdateCharStatus(ECharStatus.Idle); //release
                    }
                }
            }

            plantLayout.DisableAll();
            // The lock roll uses the already-incremented wave number to pick its configLockTile
            // row.
            LockTiles(currentWave);
        });
    }

    /// <summary>
    /// Ends management and starts the wave. The rolled IDs matter only on wave 1, since later waves
    /// reuse existing undeads. On waves divisible by five StartNewWave is started one extra time,
    /// so each undead goes through the reposition and attribute roll once per run.
    /// </summary>
    private void OnEndManagementPhrase()
    {
        UtilFunctions.ClearAllWaiting();
        var newUndeads = RandomUndeads(GamePlayConst.DEFAULT_UNDEAD_COUNT);
        Debug.Log("ON START NEW WAVE!!! " + currentWave);

        if (CurrentWave % 5 == 0)
        {
            StartCoroutine(StartNewWave(newUndeads));
        }

        StartCoroutine(StartNewWave(newUndeads));
        // Slots whose pre-lock renderer is showing are passed to SetLock with the arguments (true,
        // false) as the wave begins.
        for (int i = 0; i < plantLayout.preLocksRenderers.Count; i++)
        {
            if (plantLayout.preLocksRenderers[i].activeSelf)
            {
                plantLayout.SetLock(i, true, false);
            }
        }
    }

    private void Update()
    {
        // The double-click check runs in every state; everything below it runs only during
        // PlayingPhrase.
        CheckMotherTreeDoubleClicked();

        if (EGameplayState.PlayingPhrase != _currentGameplayState)
        {
            return;
        }

        //update every plants
        foreach (var item in dicPlants)
        {
            if (item.Value != null)
            {
                if (ECharStatus.Lock != item.Value.CurrentStatus)
                {
                    item.Value.ApplyDebuff();
                    item.Value.Normal_Attack(CurrentActiveUndeads);
                    item.Value.Skill(CurrentActiveUndeads);
                }
            }
        }

        // For example, three undeads with 100 default HP each (denominator 300) and 150 HP left
        // report 0.5.
        SingletonMono<GameplayScreen>.Instance.OnAllUndeadsHPChange(TotalCurrentUndeadHealth / _sumDefaultUndeadHealth);

        if (currentUndeadTarget == null && targetOfUndead.Count > 0)
        {
            currentUndeadTarget = targetOfUndead.Peek();
        }

        // With no target, the undead loop and the mother tree's attack below are both skipped for
        // this frame.
        if (currentUndeadTarget == null)
        {
            return;
        }

        //update every undead
        foreach (var undead in currentActiveUndeads)
        {
            // Per undead, the order is debuffs, then movement, then skill, then normal attack, all
            // against the shared target.
            if (undead != null && undead.gameObject.activeSelf && ECharStatus.Lock != undead.CurrentStatus)
            {
                undead.ApplyDebuff();
                undead.UpdateMovement();
                undead.Skill(currentUndeadTarget);
                undead.Normal_Attack(currentUndeadTarget);
            }
        }

        if (mMotherTree != null)
        {
            mMotherTree.Normal_Attack(CurrentActiveUndeads);
        }
    }

    /// <summary>
    /// The function returns unless the undead is listed and still active, so a repeated call for
    /// the same undead grants energy and a kill only once. The undead is deactivated, not
    /// destroyed, so a later wave can reuse it.
    /// </summary>
    public void UndeadDie(Undead inputUndead)
    {
        if (currentActiveUndeads.Contains(inputUndead))
        {
            if (!inputUndead.gameObject.activeSelf)
            {
                return;
            }

            inputUndead.gameObject.SetActive(false);
            currEnergy += inputUndead.GetEnergyGain;
            gameplayUI.SetUIEnergy(currEnergy, inputUndead.GetEnergyGain);
            //if all undead die in current wave
            if (EGameplayState.PlayingPhrase == _currentGameplayState)
            {
                // Only in PlayingPhrase does the last death close the wave and open management.
                // Kills are still counted in other states.
                if (currentActiveUndeads.Find(x => x.gameObject.activeSelf) == null)
                {
                    gameplayUI.PlayFxTokenPvUDrop(inputUndead.transform.position);
                    SingletonMono<GameplayScreen>.Instance.OnAllUndeadsHPChange(0f);
                    OnStartManagementPhrase();
                }
            }

            totalUndeadsKilled++;
        }
    }

    /// <summary>
    /// The new obstacle becomes the top target. Blocking obstacles set a stop position on each
    /// active undead whose path they obstruct. Clearing currentUndeadTarget makes the next Update
    /// pick the obstacle.
    /// </summary>
    public void ObstacleCreated(Obstacle inputObstacle)
    {
        targetOfUndead.Push(inputObstacle);
        foreach (var undead in currentActiveUndeads)
        {
            if (undead != null && undead.gameObject.activeSelf)
            {
                if (inputObstacle.CanBlockUndead)
                {
                    if (undead.IsObstruct(inputObstacle.transform.position))
                    {
                        undead.UpdateStopPosition(inputObstacle.transform.position);
                    }
                }
            }
        }

        currentUndeadTarget = null;
    }

    public void ObstacleDestroyed(Obstacle inputObstacle)
    {
        Debug.LogError("ObstacleDestroyed");
        if (targetOfUndead.Contains(inputObstacle))
        {
            // Rebuilds the stack without the obstacle and keeps the order. For example,
            // bottom-to-top Mother, O1, O2 enumerates as O2, O1, Mother; removing O1 and reversing
            // gives Mother, O2, and pushing those in turn leaves O2 on top again.
            targetOfUndead = new Stack<CharObject>(targetOfUndead.Where(x => x != inputObstacle).Reverse());
            Destroy(inputObstacle.gameObject);

            foreach (var undead in currentActiveUndeads)
            {
                if (undead.gameObject.activeSelf)
                {
                    // Active undeads return to their configured stop positions and resume moving
                    // when CanMove allows it.
                    undead.LoadStopPositionFromConfig();
                    if (undead.CanMove())
                    {
                        undead.UpdateCharStatus(ECharStatus.Moving);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ends the game only from PlayingPhrase; once the state is EndGame, later calls do nothing.
    /// </summary>
    public void MotherTreeDie()
    {
        if (EGameplayState.PlayingPhrase == _currentGameplayState)
        {
            Debug.Log("MotherTreeDie: End game");
            _currentGameplayState = EGameplayState.EndGame;
            gameplayUI.EndGame();
        }
    }

    /// <summary>
    /// Ends the game in any state, cancels the pending end of the management phase, and kills waits
    /// registered on this GameObject, so no new wave starts.
    /// </summary>
    public void TimerEnd()
    {
        _currentGameplayState = EGameplayState.EndGame;
        CancelInvoke("OnEndManagementPhrase");
        UtilFunctions.KillWaiting(gameObject);
        gameplayUI.EndGame();
    }

    public Vector3 PlantSlotPosition(int slotIndex)
    {
        return plantLayout.slots[slotIndex].position;
    }

    public Vector3 UndeadSlotPosition(int slotIndex)
    {
        return undeadLayout.slots[slotIndex].position;
    }

    /// <summary>
    /// Sums CurrentHP of active undeads, returning 0 when none are active; this is the numerator of
    /// the HP bar ratio.
    /// </summary>
    public float TotalCurrentUndeadHealth
    {
        get
        {
            if (CurrentActiveUndeads == null || CurrentActiveUndeads.Count <= 0)
            {
                return 0;
            }
            float totalHP = 0;
            foreach (var undead in CurrentActiveUndeads)
            {
                if (undead.gameObject.activeSelf)
                {
                    totalHP += undead.CurrentHP;
                }
            }
            return totalHP;
        }
    }

    /// <summary>
    /// Sums DefaultHP of active undeads and returns 1 when none are active, so the HP ratio in
    /// Update never divides by zero in the empty case.
    /// </summary>
    public float TotalUndeadHealth
    {
        get
        {
            if (CurrentActiveUndeads == null || CurrentActiveUndeads.Count <= 0)
            {
                return 1f;
            }
            float totalHP = 0;
            foreach (var undead in CurrentActiveUndeads)
            {
                totalHP += undead.DefaultHP;
            }
            return totalHP;
        }
    }

    public void AuraAddDameElectro() // Hero Aura
    {
        AuraAddPlantDame(PlantType.Electro, 10);
    }

    public void AuraMotherTree() // Hero Aura
    {
        mMotherTree.RecievedAuraFromChild(20, 20, 20);
    }

    /// <summary>
    /// Assigns 10 to PlusSpeedPercent on every Wind plant currently placed; plants summoned
    /// afterwards are not covered.
    /// </summary>
    public void AuraAddSpeedWind()
    {
        foreach (var item in dicPlants)
        {
            if (item.Value != null)
            {
                if (item.Value.GetPlantType == PlantType.Wind)
                {
                    item.Value.PlusSpeedPercent = 10;
                }
            }
        }
    }

    /// <summary>
    /// Only undeads active at call time get the value; undeads reactivated later are not touched
    /// here.
    /// </summary>
    public void AuraMinusDefUndeads() // Hero Aura
    {
        foreach (var undead in currentActiveUndeads)
        {
            if (undead.gameObject.activeSelf)
            {
                undead.MinusDefPercent = 100;
            }
        }
    }

    /// <summary>
    /// Neighbour IDs are mapped back to plants by the first plant carrying that ID, so two plants
    /// with the same ID resolve to whichever the dictionary yields first.
    /// </summary>
    public void AuraAddDameNears(int plantID, float percentDame)
    {
        var nears = FindNearPlantsByID(plantID);
        foreach (var id in nears)
        {
            // The bare Unity object test is false for null or destroyed plants; GetID must also be
            // non-negative.
            Plant near = dicPlants.Values.ToList().Find(x => x != null && x.GetID == id);
            if (near && near.GetID >= 0)
            {
                near.PlusDamePercent = percentDame;
            }
        }
    }

    public List<Plant> GetNearPlantsByID(int plantID)
    {
        var nears = FindNearPlantsByID(plantID);
        var result = new List<Plant>();

        foreach (var id in nears)
        {
            Plant near = dicPlants.Values.ToList().Find(x => x != null && x.GetID == id);
            if (near && near.GetID >= 0)
            {
                result.Add(near);
            }
        }
        return result;
    }

    public void AuraAddSpeedNears(int plantID, float percentSpeed) // Hero Aura
    {
        var nears = FindNearPlantsByID(plantID);
        foreach (var id in nears)
        {
            Plant near = dicPlants.Values.ToList().Find(x => x != null && x.GetID == id);
            if (near && near.GetID >= 0)
            {
                near.PlusSpeedPercent = percentSpeed;
            }
        }
    }

    /// <summary>
    /// Takes percentSpeed of the current AttackSpeed, assigns its negation, and after duration
    /// seconds assigns the positive value. For example, AttackSpeed 2 with 50 gives 1, so it
    /// becomes -1 and later 1. A duration of 0 or less skips the second assignment.
    /// </summary>
    public void SkillAddSpeed(int plantID, float percentSpeed, float duration)
    {
        Plant target = dicPlants.Values.ToList().Find(x => x != null && x.GetID == plantID);
        if (target && target.GetID >= 0)
        {
            var newSpeedValue = target.AttackSpeed * percentSpeed / 100;
            target.AttackSpeed = newSpeedValue * -1;
            if (duration > 0)
            {
                UtilFunctions.WaitForSecond(duration, gameObject, () =>
                {
                    target.AttackSpeed = newSpeedValue;
                });
            }
        }
    }

    /// <summary>
    /// Same sequence as SkillAddSpeed, applied to the mother tree's AttackSpeed.
    /// </summary>
    public void SkillAddMotherTreeSpeed(float percentSpeed, float duration)
    {
        var newSpeedValue = mMotherTree.AttackSpeed * percentSpeed / 100;
        mMotherTree.AttackSpeed = newSpeedValue * -1;
        if (duration > 0)
        {
            UtilFunctions.WaitForSecond(duration, gameObject, () =>
            {
                mMotherTree.AttackSpeed = newSpeedValue;
            });
        }
    }

    /// <summary>
    /// Heals only when below full and caps at DefaultHP. For example, 90 of 100 plus 20 gives 110,
    /// which is clamped to 100.
    /// </summary>
    public void SkillAddMotherTreeHealth(int healthAmount)
    {
        if (mMotherTree.CurrentHP >= mMotherTree.DefaultHP)
        {
            return;
        }

        mMotherTree.CurrentHP += healthAmount;
        if (mMotherTree.CurrentHP > mMotherTree.DefaultHP)
        {
            mMotherTree.CurrentHP = mMotherTree.DefaultHP;
        }
    }

    /// <summary>
    /// Finds the slot of the first plant with this ID; slotID stays -1 when no placed plant has it,
    /// and is passed on as is.
    /// </summary>
    private List<int> FindNearPlantsByID(int plantID)
    {
        int slotID = -1;
        for (int i = 0; i < dicPlants.Count; i++)
        {
            if (dicPlants[i] != null && dicPlants[i].GetID == plantID)
            {
                slotID = i;
                break;
            }
        }

        return FindNearPlantsBySlotID(slotID);
    }

    /// <summary>
    /// For every unlocked plant whose config Unit_P matches, collects same-type unlocked neighbours
    /// into nears. Neighbours are up to three steps left or right in its row and one step front or
    /// back. With three or more IDs collected, each gets +10 and every other plant of the type gets
    /// -10; with fewer, all plants of the type get -10. For example, Fire in slots 0, 1 and 2
    /// gathers all three IDs and is buffed.
    /// </summary>
    private void BuffUnit(PlantType plantType)
    {
        // Holds plant IDs, not slot indices, so two plants sharing an ID count once toward the
        // threshold of 3.
        List<int> nears = new List<int>();
        int id;
        for (id = 0; id < 8; id++)
        {
            if (dicPlants[id] != null && dicPlants[id].CurrentStatus != ECharStatus.Lock && dicPlants[id].GetID >= 0)
            {
                var plant = AvConfigManager.configPlants.GetItem(dicPlants[id].GetID);
                if (plantType == plant.Unit_P)
                {
                    CheckPlantNearLeft(id, plantType, ref nears);
                    CheckPlantNearRight(id, plantType, ref nears);
                    CheckPlantNearFront(id, plantType, ref nears);
                    CheckPlantNearBack(id, plantType, ref nears);
                }
            }
        }

        bool isBuff = false;
        if (nears.Count >= 3)
        {
            isBuff = true;
            foreach (var item in nears)
            {
                Plant near = dicPlants.Values.ToList().Find(x => x != null && x.GetID == item);
                if (near != null)
                {
                    switch (plantType)
                    {
                        case PlantType.Fire:
                            near.BuffSameUnitDame = 10;
                            break;
                        case PlantType.Wind:
                            near.BuffSameUnitSpeed = 10;
                            break;
                        case PlantType.Ice:
                            near.BuffSameUnitSlowdownPercent = 10;
                            break;
                    }
                    Debug.Log("Buff: " + near.GetID + " $ " + plantType);
                }
            }
        }
        else
        {
            foreach (var item in dicPlants)
            {
                if (item.Value != null && item.Value.GetPlantType == plantType)
                {
                    switch (plantType)
                    {
                        case PlantType.Fire:
                            item.Value.BuffSameUnitDame = -10;
                            break;
                        case PlantType.Wind:
                            item.Value.BuffSameUnitSpeed = -10;
                            break;
                        case PlantType.Ice:
                            item.Value.BuffSameUnitSlowdownPercent = -10;
                            break;
                    }
                    Debug.Log("DE - Buff: " + item.Value.GetID + " $ " + plantType);
                }
            }
        }

        if (isBuff)
        {
            // Plants of the type that are outside the qualifying group have their buff set to -10.
            var reverselists = dicPlants.Values.ToList().FindAll(x => x != null && x.GetPlantType == plantType);
            if (reverselists != null && reverselists.Count > 0)
            {
                if (reverselists.Count > nears.Count)
                {
                    foreach (var target in reverselists)
                    {
                        if (!nears.Contains(target.GetID))
                        {
                            switch (plantType)
                            {
                                case PlantType.Fire:
                                    target.BuffSameUnitDame = -10;
                                    break;
                                case PlantType.Wind:
                                    target.BuffSameUnitSpeed = -10;
                                    break;
                                case PlantType.Ice:
                                    target.BuffSameUnitSlowdownPercent = -10;
                                    break;
                            }
                            Debug.Log("DE - Buff: " + target.GetID + " $ " + plantType);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Walks left from slot i and stops at the first slot that is empty, locked or of another type.
    /// Index 3 is excluded because it ends the first row and is not left of slot 4. For example, i
    /// 6 checks 5 and 4, then stops; i 2 checks 1 and 0.
    /// </summary>
    private void CheckPlantNearLeft(int i, PlantType plantType, ref List<int> nears)
    {
        if (i - 1 >= 0 && i - 1 != 3)
        {
            if (dicPlants[i - 1] == null || dicPlants[i - 1].CurrentStatus == ECharStatus.Lock || dicPlants[i - 1].GetPlantType != plantType)
            {
                return;
            }
            if (!nears.Contains(dicPlants[i - 1].GetID))
            {
                nears.Add(dicPlants[i - 1].GetID);
            }

            if (i - 2 >= 0 && i - 2 != 3)
            {
                if (dicPlants[i - 2] == null || dicPlants[i - 2].CurrentStatus == ECharStatus.Lock || dicPlants[i - 2].GetPlantType != plantType)
                {
                    return;
                }
                if (!nears.Contains(dicPlants[i - 2].GetID))
                {
                    nears.Add(dicPlants[i - 2].GetID);
                }

                if (i - 3 >= 0 && i - 3 != 3)
                {
                    if (dicPlants[i - 3] == null || dicPlants[i - 3].CurrentStatus == ECharStatus.Lock || dicPlants[i - 3].GetPlantType != plantType)
                    {
                        return;
                    }
                    if (!nears.Contains(dicPlants[i - 3].GetID))
                    {
                        nears.Add(dicPlants[i - 3].GetID);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Mirror of the left walk, excluding index 4 because it starts the second row. For example, i
    /// 1 checks 2 and 3, then stops before 4.
    /// </summary>
    private void CheckPlantNearRight(int i, PlantType plantType, ref List<int> nears)
    {
        if (i + 1 < 8 && i + 1 != 4)
        {
            if (dicPlants[i + 1] == null || dicPlants[i + 1].CurrentStatus == ECharStatus.Lock || dicPlants[i + 1].GetPlantType != plantType)
            {
                return;
            }
            if (!nears.Contains(dicPlants[i + 1].GetID))
            {
                nears.Add(dicPlants[i + 1].GetID);
            }

            if (i + 2 < 8 && i + 2 != 4)
            {
                if (dicPlants[i + 2] == null || dicPlants[i + 2].CurrentStatus == ECharStatus.Lock || dicPlants[i + 2].GetPlantType != plantType)
                {
                    return;
                }
                if (!nears.Contains(dicPlants[i + 2].GetID))
                {
                    nears.Add(dicPlants[i + 2].GetID);
                }

                if (i + 3 < 8 && i + 3 != 4)
                {
                    if (dicPlants[i + 3] == null || dicPlants[i + 3].CurrentStatus == ECharStatus.Lock || dicPlants[i + 3].GetPlantType != plantType)
                    {
                        return;
                    }
                    if (!nears.Contains(dicPlants[i + 3].GetID))
                    {
                        nears.Add(dicPlants[i + 3].GetID);
                    }
                }
            }
        }
    }

    /// <summary>
    /// One step to the other row; only slots 0-3 have a front neighbour.
    /// </summary>
    private void CheckPlantNearFront(int i, PlantType plantType, ref List<int> nears)
    {
        if (i + 4 < 8)
        {
            if (dicPlants[i + 4] == null || dicPlants[i + 4].CurrentStatus == ECharStatus.Lock || dicPlants[i + 4].GetPlantType != plantType)
            {
                return;
            }
            if (!nears.Contains(dicPlants[i + 4].GetID))
            {
                nears.Add(dicPlants[i + 4].GetID);
            }
        }
    }

    /// <summary>
    /// One step back to the first row; only slots 4-7 have a back neighbour.
    /// </summary>
    private void CheckPlantNearBack(int i, PlantType plantType, ref List<int> nears)
    {
        if (i - 4 >= 0)
        {
            if (dicPlants[i - 4] == null || dicPlants[i - 4].CurrentStatus == ECharStatus.Lock || dicPlants[i - 4].GetPlantType != plantType)
            {
                return;
            }
            if (!nears.Contains(dicPlants[i - 4].GetID))
            {
                nears.Add(dicPlants[i - 4].GetID);
            }
        }
    }

    /// <summary>
    /// Returns the IDs of the up-to-four occupied orthogonal neighbours in the order left, right,
    /// front, back. Unlike BuffUnit, it ignores lock status and type.
    /// </summary>
    private List<int> FindNearPlantsBySlotID(int slotID)
    {
        List<int> nearList = new List<int>();

        if (slotID - 1 >= 0 && slotID - 1 != 3)
        {
            if (dicPlants[slotID - 1] != null)
            {
                nearList.Add(dicPlants[slotID - 1].GetID);
            }
        }

        if (slotID + 1 < 8 && slotID + 1 != 4)
        {
            if (dicPlants[slotID + 1] != null)
            {
                nearList.Add(dicPlants[slotID + 1].GetID);
            }
        }

        if (slotID + 4 < 8)
        {
            if (dicPlants[slotID + 4] != null)
            {
                nearList.Add(dicPlants[slotID + 4].GetID);
            }
        }

        if (slotID - 4 >= 0)
        {
            if (dicPlants[slotID - 4] != null)
            {
                nearList.Add(dicPlants[slotID - 4].GetID);
            }
        }
        return nearList;
    }

    /// <summary>
    /// PlantType.Normal applies to every type, and a non-null plant limits the change to that one
    /// instance.
    /// </summary>
    public void AuraAddPlantDame(PlantType plantType, float percent, Plant plant = null) // Hero Aura
    {
        foreach (var item in dicPlants)
        {
            if (item.Value != null && (plant == null || item.Value == plant))
            {
                if (plantType == PlantType.Normal) //all
                {
                    item.Value.PlusDamePercent = percent;
                }
                else if (item.Value.GetPlantType == plantType)
                {
                    item.Value.PlusDamePercent = percent;
                }
            }
        }
    }

    public Dictionary<int, Plant> Plants
    {
        get { return dicPlants; }
    }

    /// <summary>
    /// Charges the wave's MoveCost from configLockTile before anything moves; without enough energy
    /// it shows a tooltip and changes nothing. Sprites tween over 0.3 s while dicPlants is updated
    /// at once. Either slot may be empty.
    /// </summary>
    public void SwapPlants(int A_SlotID, int B_SlotID)
    {
        var currWaveData = AvConfigManager.configLockTile.GetItem(currentWave);

        if (currEnergy >= currWaveData.MoveCost)
        {
            currEnergy -= (int)currWaveData.MoveCost;
            gameplayUI.SetUIEnergy(currEnergy, -(int)currWaveData.MoveCost);
        }
        else
        {
            SingletonMonoAwake<UIManager>.Instance.ShowTooltip("Not enough Energy", true);
            return;
        }

        var target_A = dicPlants[A_SlotID];
        var target_B = dicPlants[B_SlotID];
        // Target z is chosen by the destination row, so a plant changing rows is redrawn on its
        // new row's layer.
        var aPos = new Vector3(plantLayout.slots[A_SlotID].position.x, plantLayout.slots[A_SlotID].position.y, A_SlotID > 3 ? Constant.LAYER_PLANTS_ROW2 : Constant.LAYER_PLANTS_ROW1);
        var bPos = new Vector3(plantLayout.slots[B_SlotID].position.x, plantLayout.slots[B_SlotID].position.y, B_SlotID > 3 ? Constant.LAYER_PLANTS_ROW2 : Constant.LAYER_PLANTS_ROW1);

        if (target_A != null)
        {
            target_A.transform.DOMove(bPos, 0.3f);
        }

        if (target_B != null)
        {
            target_B.transform.DOMove(aPos, 0.3f);
        }

        dicPlants[A_SlotID] = target_B;
        dicPlants[B_SlotID] = target_A;

        // When exactly one of the two slots is locked, the plant arriving there becomes Lock and
        // the one leaving becomes Idle. For example, with A locked, target_A moves to B as Idle
        // and target_B moves to A as Lock. If both or neither slot is locked, no status changes.
        if (!dicSlots[A_SlotID] ||
            !dicSlots[B_SlotID])
        {
            if (dicSlots[A_SlotID])
            {
                if (target_A != null)
                {
                    target_A.UpdateCharStatus(ECharStatus.Idle);
                }

                if (target_B != null)
                {
                    target_B.UpdateCharStatus(ECharStatus.Lock);
                }
            }
            else if (dicSlots[B_SlotID])
            {
                if (target_A != null)
                {
                    target_A.UpdateCharStatus(ECharStatus.Lock);
                }

                if (target_B != null)
                {
                    target_B.UpdateCharStatus(ECharStatus.Idle);
                }
            }
        }

        // A move changes adjacency, so the same-type buffs are recomputed for all three types.
        CheckBuffSameUnit();
    }

    /// <summary>
    /// Slot index to locked-this-wave flag. LockTiles sets it, the start of each management phase
    /// clears it, and a paid unlock clears single slots.
    /// </summary>
    private Dictionary<int, bool> dicSlots;

    /// <summary>
    /// In ManagePhrase a locked plant is unlocked for the wave's DispellCost, while an unlocked one
    /// is upgraded. In PlayingPhrase only unlocked plants can be upgraded. An upgrade cost of 0 or
    /// less does nothing and shows no tooltip.
    /// </summary>
    public void OnPlantDoubleClicked(int slotID)
    {
        Plant selected = dicPlants[slotID];
        if (selected == null)
        {
            return;
        }

        Debug.Log("OnPlantDoubleClicked: " + selected.GetID + " state: " + selected.CurrentStatus);
        if (CurrentGameplayState == EGameplayState.ManagePhrase)
        {
            if (selected.CurrentStatus == ECharStatus.Lock)
            {
                //unlock
                var currWaveData = AvConfigManager.configLockTile.GetItem(currentWave);

                if (currEnergy >= currWaveData.DispellCost)
                {
                    currEnergy -= (int)currWaveData.DispellCost;
                    selected.UpdateCharStatus(ECharStatus.Idle);
                    plantLayout.SetLock(slotID, false, false);
                    dicSlots[slotID] = false;
                    gameplayUI.SetUIEnergy(currEnergy, -(int)currWaveData.DispellCost);
                }
                else
                {
                    SingletonMonoAwake<UIManager>.Instance.ShowTooltip("Not enough Energy", true);
                    return;
                }
            }
            else
            {
                //upgrade
                Debug.Log("Upgrade handle here");
                if (selected.GetUpgradeCost > 0 && currEnergy >= selected.GetUpgradeCost)
                {
                    currEnergy -= selected.GetUpgradeCost;
                    gameplayUI.SetUIEnergy(currEnergy, -selected.GetUpgradeCost);
                    // Assigns the upgrade damage percentage, using 0 in place of a negative value.
                    selected.PlusDamePercent = selected.GetUpgradeDame > 0 ? selected.GetUpgradeDame : 0;
                    selected.UpgradeSkill();
                }
                else if (currEnergy < selected.GetUpgradeCost)
                {
                    SingletonMonoAwake<UIManager>.Instance.ShowTooltip("Not enough Energy", true);
                }
            }
        }
        else if (CurrentGameplayState == EGameplayState.PlayingPhrase)
        {
            if (selected.CurrentStatus != ECharStatus.Lock)
            {
                Debug.Log("Upgrade handle here");
                if (selected.GetUpgradeCost > 0 && currEnergy >= selected.GetUpgradeCost)
                {
                    currEnergy -= selected.GetUpgradeCost;
                    gameplayUI.SetUIEnergy(currEnergy, -selected.GetUpgradeCost);
                    selected.PlusDamePercent = selected.GetUpgradeDame > 0 ? selected.GetUpgradeDame : 0;
                    selected.UpgradeSkill();
                }
                else if (currEnergy < selected.GetUpgradeCost)
                {
                    SingletonMonoAwake<UIManager>.Instance.ShowTooltip("Not enough Energy", true);
                }
            }
        }
    }

    public void OnPlantLongClicked(int slotID)
    {
        Plant selected = dicPlants[slotID];
        if (selected == null)
        {
            return;
        }

        // Opens the info panel for the plant by its ID.
        gameplayUI.OnbtnInforClicked(selected.GetID);
    }

    /// <summary>
    /// Rolls how many slots to lock for this wave from configLockTile's cumulative percentages,
    /// then picks that many slots at random. Waves past 100 reuse the row for 100, and a missing
    /// row locks nothing.
    /// </summary>
    public void LockTiles(int wave)
    {
        if (wave > 100)
        {
            wave = 100;
        }
        var waveData = AvConfigManager.configLockTile.GetItem(wave);
        int lockCount = 0;

        if (waveData != null)
        {
            // The roll is 0..99 against running sums. For example, Lock0 50, Lock1 30 and Lock2 20
            // give 0 locks for 0-49, 1 lock for 50-79 and 2 locks for 80-99. If the percentages
            // sum below 100, a roll above them leaves lockCount at 0.
            var lockRandom = UnityEngine.Random.Range(0, 100);
            var max1 = waveData.Lock0Tile;
            var max2 = max1 + waveData.Lock1Tile;
            var max3 = max2 + waveData.Lock2Tile;
            var max4 = max3 + waveData.Lock3Tile;
            var max5 = max4 + waveData.Lock4Tile;
            var max6 = max5 + waveData.Lock5Tile;

            if (lockRandom < max1)
            {
                lockCount = 0;
            }
            else if (lockRandom < max2)
            {
                lockCount = 1;
            }
            else if (lockRandom < max3)
            {
                lockCount = 2;
            }
            else if (lockRandom < max4)
            {
                lockCount = 3;
            }
            else if (lockRandom < max5)
            {
                lockCount = 4;
            }
            else if (lockRandom < max6)
            {
                lockCount = 5;
            }
            Debug.Log("Marlo: " + wave + " $ " + lockCount);
            if (lockCount > 0)
            {
                // Drawing without replacement guarantees distinct tiles, so lockCount locks always
                // hit lockCount different slots.
                List<int> tmpSlots = new List<int> { 0, 1, 2, 3, 4, 5, 6, 7 };
                for (int i = 0; i < lockCount; i++)
                {
                    var randomIndex = UnityEngine.Random.Range(0, tmpSlots.Count);
                    var index = tmpSlots[randomIndex];

                    tmpSlots.Remove(index);
                    // Marks the slot visually and in dicSlots and locks any plant already there;
                    // SummonPlant locks plants placed later into a flagged slot.
                    plantLayout.SetLock(index, true, true);
                    dicSlots[index] = true;

                    var plant = dicPlants[index];
                    if (plant != null)
                    {
                        plant.UpdateCharStatus(ECharStatus.Lock);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Expects a SwapPlants component on this same GameObject and toggles its IsEditMap.
    /// </summary>
    public void EditMap(bool isCanEdit)
    {
        GetComponent<SwapPlants>().IsEditMap = isCanEdit;
    }

    public void MotherTreeDoSkill()
    {
        // Passes the full list, including undeads that are deactivated.
        mMotherTree.Skill(currentActiveUndeads);
    }

    /// <summary>
    /// Pays the upgrade cost, upgrades, then reports the HP ratio capped at 1 to the UI; without
    /// enough energy it only shows a tooltip.
    /// </summary>
    public void MotherTreeUpgrade()
    {
        if (mMotherTree != null)
        {
            if (currEnergy >= mMotherTree.GetUpgradeCost)
            {
                currEnergy -= mMotherTree.GetUpgradeCost;
                gameplayUI.SetUIEnergy(currEnergy, -mMotherTree.GetUpgradeCost);
                mMotherTree.Upgrade();

                float hp = mMotherTree.CurrentHP / mMotherTree.DefaultHP;
                if (hp > 1)
                {
                    hp = 1;
                }
                SingletonMono<GameplayScreen>.Instance.OnMotherTreeHPChange(hp);
                SingletonMono<GameplayScreen>.Instance.OnMothreeUpgradeClicked();
            }
            else
            {
                SingletonMonoAwake<UIManager>.Instance.ShowTooltip("Not enough Energy", true);
            }
        }
    }

    /// <summary>
    /// Costs 10 energy and places a random plant from the map's list into a random empty slot. IDs
    /// already on the board are removed from listPlants first, so a placed ID is not drawn again. A
    /// full board returns before any energy is spent.
    /// </summary>
    public void SummonPlant()
    {
        List<int> emptyPos = new List<int>();
        List<int> listPlants = gameMapData.listPlants;

        for (int i = 0; i < dicPlants.Count; i++)
        {
            if (dicPlants[i] == null)
            {
                emptyPos.Add(i);
            }
            else
            {
                listPlants.Remove(dicPlants[i].GetID);
            }
        }

        if (emptyPos.Count == 0)
        {
            return;
        }

        if (currEnergy >= 10)
        {
            currEnergy -= 10;
            gameplayUI.SetUIEnergy(currEnergy, -10);
        }
        else
        {
            SingletonMonoAwake<UIManager>.Instance.ShowTooltip("Not enough Energy", true);
            return;
        }

        var emptyIndex = UnityEngine.Random.Range(0, emptyPos.Count);
        var luckyIndexID = UnityEngine.Random.Range(0, listPlants.Count);
        var randomEmptyPos = emptyPos[emptyIndex];
        var luckyPlantID = listPlants[luckyIndexID];

        GameObject mPrefab = GameObjectUtils.LoadPrefab(Constant.PATH_PLANT + luckyPlantID);
        if (mPrefab == null)
        {
            Debug.Log("InitPlants!!! Invalid prefab path: Plants/" + luckyPlantID);
        }

        GameObject mGameObject = Instantiate(mPrefab, plantContainer);
        var newPos = plantLayout.slots[randomEmptyPos].position;
        // As in SwapPlants, z follows the slot's row: slots above 3 use the second-row layer.
        mGameObject.transform.position = new Vector3(newPos.x, newPos.y, randomEmptyPos > 3 ? Constant.LAYER_PLANTS_ROW2 : Constant.LAYER_PLANTS_ROW1);

        mGameObject.transform.localScale = new Vector3(1.7f, 1.7f, 1f);

        Plant mPlant = mGameObject.GetComponent<Plant>();
        ConfigPlantItem_Parse plantConfig = AvConfigManager.configPlants.GetItem(luckyPlantID);
        if (plantConfig != null)
        {
            mPlant.Init(this, plantConfig, CharObjectType.Plant);
        }
        else
        {
            Debug.LogError("BUG");
        }

        dicPlants[randomEmptyPos] = mPlant;
        // The mother tree applies its aura to each new plant as it is placed.
        mMotherTree.Aura(mPlant);

        // A plant summoned into a slot locked this wave starts locked.
        if (dicSlots[randomEmptyPos])
        {
            mPlant.UpdateCharStatus(ECharStatus.Lock);
        }

        CheckBuffSameUnit();
    }

    /// <summary>
    /// Only Fire, Wind and Ice take part in same-unit buffs.
    /// </summary>
    private void CheckBuffSameUnit()
    {
        BuffUnit(PlantType.Fire);
        BuffUnit(PlantType.Wind);
        BuffUnit(PlantType.Ice);
    }

    /// <summary>
    /// Click count and elapsed seconds for detecting a double click on the mother tree.
    /// </summary>
    private int _countClick = 0;
    private float _timeDoubleClick = 0;
    /// <summary>
    /// Counts presses that hit the MotherTree layer, ignoring presses over UI. The timer starts on
    /// the first hit, and the count resets once 0.3 s pass. On release, exactly two hits inside the
    /// window upgrade the tree, and more than two reset the count. For example, presses at 0 and
    /// 0.2 s with release at 0.25 s upgrade; a second press at 0.35 s starts a new count.
    /// </summary>
    private void CheckMotherTreeDoubleClicked()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (SingletonMonoAwake<UIManager>.IsInstanceValid() && SingletonMonoAwake<UIManager>.Instance.IsPointerOverUIObject())
            {
                return;
            }

            Vector2 touchPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            LayerMask mask = LayerMask.GetMask("MotherTree");
            // A zero-direction cast only tests colliders under the touch point, limited to the
            // MotherTree layer.
            RaycastHit2D hit = Physics2D.Raycast(touchPos, Vector2.zero, 100, mask);
            if (hit.collider != null)
            {
                if (_countClick == 0)
                {
                    _timeDoubleClick = 0;
                }
                _countClick++;
            }
        }

        if (_countClick > 0)
        {
            _timeDoubleClick += Time.deltaTime;
            if (_timeDoubleClick >= 0.3f)
            {
                _countClick = 0;
                _timeDoubleClick = 0;
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            if (_countClick == 2)
            {
                if (_timeDoubleClick < 0.3f)
                {
                    MotherTreeUpgrade();
                }
                else
                {
                    _countClick = 0;
                    _timeDoubleClick = 0;
                }
            }
            else if (_countClick > 2)
            {
                _countClick = 0;
                _timeDoubleClick = 0;
            }
        }
    }
}

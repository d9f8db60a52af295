/*
 * Builds the garden from saved map data and keeps it in step with later edits. Awake loads the
 * map, and Start creates one plant object per filled slot and then the mother tree. ChangePlant
 * and SwapPlants then edit two shared records together: the saved list of plant ids and the
 * dictionary of live plant objects keyed by slot index. OnPlantLongClicked only reads the list and
 * hands the plant id to the home screen.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Owns the garden shown on the home screen. Slot index i in the saved plant list maps to
/// plantLayout.slots[i] and to key i in _dicPlantsInMap.
/// </summary>
public class MapManager : MonoBehaviour
{
    [SerializeField]
    private Transform plantContainer;
    [SerializeField]
    private Transform motherContainer;
    private SlotLayout plantLayout;
    private MapInfoData gameMapData;
    private Dictionary<int, GameObject> _dicPlantsInMap;

    [SerializeField]
    private bool isInitMotherTree = true;
    [SerializeField]
    private MenuScreen homeUI;

    private void Awake()
    {
        plantLayout = plantContainer.GetComponent<SlotLayout>();
        _dicPlantsInMap = new Dictionary<int, GameObject>();
        // This holds the loaded map object itself, so swaps and changes edit it in memory. A swap
        // writes it back to disk at once; a change waits for the inventory's Save.
        gameMapData = SaveDataManager.Instance.GetMap();
    }

    public SlotLayout GetSlotLayout
    {
        get
        {
            return plantLayout;
        }
    }
    public MapInfoData GetMapInfoData
    {
        get
        {
            return gameMapData;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        InitGameMap();
    }

    public void InitGameMap()
    {
        InitPlants();
        InitMotherTree();
    }

    private void InitPlants()
    {
        // Every list index needs a matching entry in plantLayout.slots, so the list must not be
        // longer than the layout.
        for (int i = 0; i < gameMapData.listPlants.Count; i++)
        {
            // An id of -1 marks an empty slot, which gets no object and no dictionary key.
            if (gameMapData.listPlants[i] == -1)
            {
                Debug.Log("InitPlants!!! Invalid id: " + gameMapData.listPlants[i]);
                continue;
            }
            var prefab = GameObjectUtils.LoadPrefab(Constant.PATH_PLANT + gameMapData.listPlants[i]);
            if (prefab == null)
            {
                Debug.Log("InitPlants!!! Invalid prefab path: Plants/" + gameMapData.listPlants[i]);
            }
            var plantObj = Instantiate(prefab, this.plantContainer);
            plantObj.transform.position = plantLayout.slots[i].position;
            // Plants placed at start are scaled to 1.7, while ChangePlant uses 1.5.
            plantObj.transform.localScale = new Vector3(1.7f, 1.7f, 1f);
            plantObj.GetComponent<Spine.Unity.SkeletonAnimation>().timeScale = 1f;
            _dicPlantsInMap.Add(i, plantObj);
        }
    }

    private void InitMotherTree()
    {
        if (!isInitMotherTree)
        {
            return;
        }
        var prefab = GameObjectUtils.LoadPrefab(Constant.PATH_HOME_MOTHERTREE + gameMapData.MotherID);
        if (prefab == null)
        {
            Debug.Log("InitPlants!!! Invalid prefab path: MotherTree_Home/" + gameMapData.MotherID);
        }
        Instantiate(prefab, this.motherContainer);
    }

    public bool ChangePlant(int newPlantID, int slotID)
    {
        var prefab = GameObjectUtils.LoadPrefab(Constant.PATH_PLANT + newPlantID);
        var newPlant = Instantiate(prefab, this.plantContainer);
        newPlant.transform.position = plantLayout.slots[slotID].position;
        newPlant.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
        // An empty slot has no key, so oldPlant stays null.
        _dicPlantsInMap.TryGetValue(slotID, out var oldPlant);
        Destroy(oldPlant);
        // The indexer adds the key if it is missing, so an empty slot becomes filled here.
        _dicPlantsInMap[slotID] = newPlant;
        
        gameMapData.listPlants[slotID] = newPlantID;
        return true;
    }

    public void SwapPlants(int A_SlotID, int B_SlotID)
    {
        int A_ID = gameMapData.listPlants[A_SlotID];
        int B_ID = gameMapData.listPlants[B_SlotID];
        gameMapData.listPlants[A_SlotID] = B_ID;
        gameMapData.listPlants[B_SlotID] = A_ID;
        
        // An empty slot gives null here. For example, swapping slot 2 (id 5) with an empty slot 4
        // moves only the one plant, and the null-conditional calls below skip the missing one.
        _dicPlantsInMap.TryGetValue(A_SlotID, out var A_Tr);
        _dicPlantsInMap.TryGetValue(B_SlotID, out var B_Tr);

        // Each plant moves to the other's slot.
        var A_Pos = plantLayout.slots[A_SlotID].position;
        var B_Pos = plantLayout.slots[B_SlotID].position;

        // Each plant glides to its new slot over 0.3 seconds.
        A_Tr?.transform.DOMove(B_Pos, 0.3f);
        B_Tr?.transform.DOMove(A_Pos, 0.3f);

        // Swapping the entries keeps each key pointing at the object that now stands in that slot.
        // In the example, key 2 now holds null and key 4 holds the plant.
        _dicPlantsInMap[A_SlotID] = B_Tr;
        _dicPlantsInMap[B_SlotID] = A_Tr;
        SaveDataManager.Instance.SaveMap(gameMapData);
    }

    public void OnPlantLongClicked(int slotID)
    {
        var idPlantOnSlot = gameMapData.listPlants[slotID];
        // Any negative id is treated as an empty slot, so nothing is shown.
        if (idPlantOnSlot < 0)
        {
            return;
        }

        homeUI.OnbtnInforClicked(idPlantOnSlot);

    }
}

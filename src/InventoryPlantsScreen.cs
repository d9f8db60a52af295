/*
 * The plant inventory scene. It builds one item per plant config and marks as equipped the plants
 * already in the map's plant list. The player can drop an item on a map slot to put that plant
 * there. While dragging, OnItemDrag lights the slot under the point. OnItemEndDrag equips the
 * plant in the first lit slot and refreshes the equip marks. Save stores the map data and goes
 * home; Back goes home without saving.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class InventoryPlantsScreen : MonoBehaviour {

	[SerializeField]
	private AudioClip		battleMusic;
	
	[SerializeField]
	private Transform		containner;
	
	[SerializeField]
	private PlantPanelInfo	info;
	
	[SerializeField]
	private MapManager		mapManager;
	
	private Dictionary<int,PlantItem>				_dicAllItems;

	/// <summary>
	/// Configs load in Awake so they exist before Init reads them from Start.
	/// </summary>
	void Awake(){
		if (!AvConfigManager.IsInit)
		{
			Singleton<AvConfigManager>.Instance.LoadAll();
		}
	}

	void Start () {
		
		Init ();
		
		SingletonMono<SoundManager>.Instance.PlayMusic(battleMusic, 0.5f);
	}
	
	public void Init() {
		_dicAllItems = new Dictionary<int, PlantItem>();
		
		// Plant ids are indices 0 to count - 1. An id whose config is null, or whose prefab at
		// PATH_INVENTORY_PLANT plus the id is missing, is skipped and gets no entry in
		// _dicAllItems.
		for (int i = 0; i < AvConfigManager.configPlants.count; i++) {
			
			var config = AvConfigManager.configPlants.GetItem(i);
			if (null == config) continue;
			
			var prefab = GameObjectUtils.LoadPrefab(Constant.PATH_INVENTORY_PLANT + i);
			if (null == prefab) {
				Debug.Log("InitPlants!!! Invalid prefab path: " + Constant.PATH_INVENTORY_PLANT + i);
				continue;
			}

			var go = Instantiate(prefab, containner);
			go.transform.localScale = Vector3.one;
			
			PlantItemData datas = new PlantItemData();
			datas.ID = i;
			// A plant shows as equipped when the map's plant list holds its id in any slot.
			datas.isEquip = mapManager.GetMapInfoData.listPlants.Contains(i);
			
			var item = go.GetComponent<PlantItem>();
			item.Init(this, datas);
			
			_dicAllItems.Add(i, item);
		}
	}
	
	public void OnPlantSelected(PlantItemData data) {
		
		// Deselect events are ignored. On a select, every other item is unselected and the info
		// panel shows this plant.
		if (!data.isSelected) return;
		
		foreach (var item in _dicAllItems) {
			if (item.Key != data.ID) item.Value.Select(false);
		}
		
		info.gameObject.SetActive(true);
		info.ShowInfo(data.ID);
	}
	
	public void OnItemDrag(Vector3 worldPos) {
		
		var slots = mapManager.GetSlotLayout.slots;
		for (int i = 0; i < slots.Count; i++) {
			// A slot is under the point when the point lies strictly within ±1.93 on x and ±1.85
			// on y of the slot's position. For example, for a slot at x = 0, a point at x = 2 is
			// outside. The slot's first SpriteRenderer child, inactive ones included, serves as
			// its highlight.
			bool isOver = worldPos.x < slots[i].position.x + 1.93f && worldPos.x > slots[i].position.x - 1.93f && worldPos.y < slots[i].position.y + 1.85f && worldPos.y > slots[i].position.y - 1.85f;
			slots[i].GetComponentInChildren<SpriteRenderer>(true).gameObject.SetActive(isOver);
		}
	}
	
	public void OnItemEndDrag(int plantID, GameObject dragItem) {
		
		var slots = mapManager.GetSlotLayout.slots;
		var listPlants = mapManager.GetMapInfoData.listPlants;
		for (int i = 0; i < slots.Count; i++) {
			var highlight = slots[i].GetComponentInChildren<SpriteRenderer>(true).gameObject;
			// The lit highlight marks the drop slot. listPlants is indexed by slot, so the slot's
			// previous plant is read before ChangePlant replaces it. That old plant stays marked
			// as equipped only if the list still holds it in another slot.
			if (highlight.activeSelf) {
				highlight.SetActive(false);
				int oldID = listPlants[i];
				mapManager.ChangePlant(plantID, i);
				if (_dicAllItems.ContainsKey(oldID)) {
					_dicAllItems[oldID].SetupEquip(listPlants.Contains(oldID));
				}
				_dicAllItems[plantID].SetupEquip(true);
				break;
			}
		}
		
		// The dragged copy is destroyed whether or not it landed on a slot, and horizontal
		// scrolling of the list's ScrollRect is enabled.
		Destroy(dragItem);
		containner.GetComponentInParent<ScrollRect>().horizontal = true;
	}
	
	public void OnbtnBackClicked() {
		
		SingletonMonoAwake<SceneFader>.Instance.LoadScene(SceneName.Home, null);
	}
	
	public void OnbtnSaveClicked() {
		
		Singleton<SaveDataManager>.Instance.SaveMap(mapManager.GetMapInfoData);
		
		SingletonMonoAwake<SceneFader>.Instance.LoadScene(SceneName.Home, null);
	}
}

/*
 * Mother tree selection screen: builds three items from prefabs, marks the one that matches the
 * saved map's MotherID, and previews the chosen tree. Clicking an item updates the info panel, the
 * equip marks and the in-memory map data. Save writes the map and returns home, while back returns
 * home without calling SaveMap.
 */
using UnityEngine;
using System.Collections.Generic;

public class InventoryMotherTreesScreen : MonoBehaviour {

	[SerializeField]
	private AudioClip		battleMusic;
	
	[SerializeField]
	private Transform		containner;
	
	[SerializeField]
	private MotherTreePanelInfo	info;
	
	[SerializeField]
	private Transform		motherContainer;
	
	/// <summary>
	/// Starts at -1 so that the first selection always passes the guard in OnbtnClicked.
	/// </summary>
	private int										currID = -1;
	private Dictionary<int,MotherTreeItem>			_dicAllItems;
	
	private MapInfoData								gameMapData;
	
	private GameObject								mMotherTree;

	void Awake(){
		if (!AvConfigManager.IsInit)
		{
			Singleton<AvConfigManager>.Instance.LoadAll();
		}
	}

	// Use this for initialization
	void Start () {
		
		gameMapData = Singleton<SaveDataManager>.Instance.GetMap();
		
		Init ();
		
		SingletonMono<SoundManager>.Instance.PlayMusic(battleMusic, 0.5f);
	}
	
	public void Init() {
		_dicAllItems = new Dictionary<int, MotherTreeItem>();
		
		for (int i = 0; i < 3; i++) {
			
			var prefab = GameObjectUtils.LoadPrefab(Constant.PATH_INVENTORY_MOTHERTREE + i);

			if (null == prefab) {
				Debug.Log("InitPlants!!! Invalid prefab path: " + Constant.PATH_INVENTORY_MOTHERTREE + i);
			}

			var go = Instantiate(prefab, containner);
			go.transform.localScale = Vector3.one;
			
			MotherTreeItemData datas = new MotherTreeItemData();
			datas.ID = i;
			datas.isSelected = (i == gameMapData.MotherID);
			
			var item = go.GetComponent<MotherTreeItem>();
			
			item.Init(this, datas);
			item.SetupEquip(datas.isSelected);
			
			// Runs mid-loop, so its equip loop reaches only the items already added; later items
			// get SetupEquip(false) in their own iteration.
			if (datas.isSelected) {
				OnbtnClicked(datas.ID);
			}
			
			_dicAllItems.Add(i, item);
		}
	}
	
	public void OnbtnClicked(int id) {

		if (currID == id) return;

		Debug.Log("OnbtnClicked: " + id);
		
		info.ShowInfo(id);
		
		foreach (var item in _dicAllItems) {
			
			item.Value.SetupEquip(item.Key == id);
		}
		
		gameMapData.MotherID = id;
		
		// The new preview is created before the old one is destroyed, so mMotherTree always holds
		// the current tree.
		var go = Instantiate(GameObjectUtils.LoadPrefab(Constant.PATH_MOTHERTREE + id), motherContainer);
		go.transform.localPosition = Vector3.zero;
		
		if (null != mMotherTree) {
			Destroy(mMotherTree);
		}

		mMotherTree = go;
		
		currID = id;
	}
	
	public void OnbtnBackClicked() {
		
		SingletonMonoAwake<SceneFader>.Instance.LoadScene(SceneName.Home, null);
	}
	
	public void OnbtnSaveClicked() {
		
		Singleton<SaveDataManager>.Instance.SaveMap(gameMapData);
		
		SingletonMonoAwake<SceneFader>.Instance.LoadScene(SceneName.Home, null);
	}
}

/*
 * The home menu. It loads configs if needed and shows a plant's info panel. It loads the gameplay
 * or an inventory scene through SceneFader. Before gameplay it stores the chosen GMode in
 * SaveDataManager.
 */
using UnityEngine;

public class MenuScreen : MonoBehaviour
{
    [SerializeField] private PlantPanelInfo info;

    private void Awake()
    {
        if (!AvConfigManager.IsInit)
        {
            Singleton<AvConfigManager>.Instance.LoadAll();
        }
    }

    public void OnbtnInforClicked(int plantID)
    {
        info.gameObject.SetActive(true);
        info.ShowInfo(plantID);
    }

    public void OnbtnPlayClicked(int mode)
    {
        // mode comes from the button as an int and is cast straight to GMode; no range check is
        // made here.
        Singleton<SaveDataManager>.Instance.GameMode = (GMode) mode;
        SingletonMonoAwake<SceneFader>.Instance.LoadScene(SceneName.Gameplay, null);
    }

    public void OnbtnMotherTreesClicked()
    {
        SingletonMonoAwake<SceneFader>.Instance.LoadScene(SceneName.Inventory_Mother, null);
    }

    public void OnbtnPlantsClicked()
    {
        SingletonMonoAwake<SceneFader>.Instance.LoadScene(SceneName.Inventory_Plants, null);
    }
}

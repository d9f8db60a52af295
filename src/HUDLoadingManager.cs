/*
 * Boot scene: loads all config once if it isn't loaded yet, then fades to the Home scene.
 */
using UnityEngine;

public class HUDLoadingManager : MonoBehaviour {

	void Awake(){
		
	}

	// Use this for initialization
	void Start ()
	{
		if (!AvConfigManager.IsInit)
		{
			Singleton<AvConfigManager>.Instance.LoadAll();
		}
		
		SingletonMonoAwake<SceneFader>.Instance.LoadScene(SceneName.Home, null);
	}
}

/*
 * Places the camera once by aspect ratio: 2 or wider at y -0.85, 1.5 or narrower at y 1, otherwise
 * at y -1.
 */
using UnityEngine;

public class InventoryPlantsLayout : MonoBehaviour {

	public Camera mCam;

	// Use this for initialization
	void Start () {
		if (mCam.aspect >= 2) {
			mCam.transform.position = new Vector3 (0, -0.85f, -10);
		} else if (mCam.aspect <= 1.5) {
			mCam.transform.position = new Vector3 (0, 1, -10);
		} else {
			mCam.transform.position = new Vector3 (0, -1, -10);
		}
	}
}

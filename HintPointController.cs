/*
 * Shows the renderer once zoneID reaches showOnID, rechecks this every frame, and destroys the
 * object after zoneID exceeds destoryOnIdCleared.
 */
using UnityEngine;

public class HintPointController : MonoBehaviour {
	
	public int showOnID;
	public int destoryOnIdCleared = 20;
	Renderer mesh;
	LevelController levelControl;
	void Start() {
		mesh = gameObject.renderer;
		levelControl = GameObject.Find("_logic").GetComponent<LevelController>();
		int id = levelControl.zoneID;
		mesh.enabled = id >= showOnID;
	}

	void Update() {
		int id = levelControl.zoneID;
		mesh.enabled = id >= showOnID;

		if (id > destoryOnIdCleared) Destroy(gameObject);
	}
}

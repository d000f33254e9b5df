/*
 * Estimates frames per second from real time, recomputing the shared static FPS at a fixed rate
 * and optionally drawing it on screen.
 */
using UnityEngine;

public class ShowRealFPS : MonoBehaviour {
	public bool DoDisplay = true;
	public int UpdatesPerSecond = 2;
	public int PosX = 10;
	public int PosY = 100;

	private int perfFrames;
	private float perfNext;
	
	public static float FPS = 1;

	void Start() {
		Update();
	}

	private void Update() {
		float perfNow = Time.realtimeSinceStartup;

		perfFrames++;
		if (perfNow > perfNext) {
			// Frames counted in one 1/UpdatesPerSecond window are scaled up, so 30 frames at 2
			// updates per second gives 60.
			FPS = perfFrames * UpdatesPerSecond;
			perfFrames = 0;
			perfNext = perfNow + 1f / UpdatesPerSecond;
		}
	}
	
	private void OnGUI() {
		if (DoDisplay) {
			GUI.Label(new Rect(PosX, PosY, 50, 30), FPS + " fps");
		}
	}
}

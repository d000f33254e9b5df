/*
 * Draws a progress icon near the bottom-right screen corner, spinning it around its own centre at
 * degPerSec. The HD or LD texture and margin are chosen once in Start.
 */
using UnityEngine;

public class RotGuiTest : MonoBehaviour {

	public float degPerSec = 125;
	public float offset = 50;
	public Texture2D ProgressIconLD;
	public Texture2D ProgressIconHD;
	
	float angle = 0;
	Rect myRect;
	Texture2D myTex;

	void Start() {
		myTex = GlobalInit.Setting.IsHD ? ProgressIconHD : ProgressIconLD;
		// The HD margin is offset times 2.15, so 50 leaves 107.5 px to the right and below.
		myRect = GlobalInit.Setting.IsHD ? new Rect(Screen.width - myTex.width - offset*2.15f, Screen.height - myTex.height - offset*2.15f, myTex.width, myTex.height) :
		new Rect(Screen.width - myTex.width - offset, Screen.height - myTex.height - offset, myTex.width, myTex.height);
	}
 
	void OnGUI() {
		angle = Time.time * degPerSec;
		print(myRect);
		Matrix4x4 matrixBackup = GUI.matrix;
		GUIUtility.RotateAroundPivot(angle, myRect.center);
		GUI.DrawTexture(myRect, myTex);
		// Restoring the matrix keeps later GUI drawing from being rotated.
		GUI.matrix = matrixBackup;
	}
}

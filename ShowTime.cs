/*
 * Until the level finishes, shows difficulty, mission and time since startTimeOffset in this
 * object's GUIText.
 */
using UnityEngine;
using System;

public class ShowTime : MonoBehaviour {
	LevelController lc;
	string difficulty = string.Empty;

	void Start() {
		lc = GameObject.Find("_logic").GetComponent<LevelController>();
		difficulty = GlobalInit.GameState.LoadAsEasy == 1 ? "[EASY] " : "[NORMAL] ";
	}

	void Update() {
		// TimeSpan formats 75.5 seconds as 00:01:15.5000000.
		if(!lc.levelHasFinished) guiText.text = difficulty + "[" + GlobalInit.GameState.LoadMission + "] " + TimeSpan.FromSeconds(Time.timeSinceLevelLoad - lc.startTimeOffset);
	}
}

/*
 * Shows a localized loading caption with a live percentage while a scene loads in the background,
 * and holds back the scene switch until the shown count reaches 100. Start builds the text and
 * picks its caption and font. It can also build the scene name from the selected car, then mutes
 * audio and starts Loader. Loader writes progress, and Update appends that value to the caption
 * every frame.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class LoadingController : MonoBehaviour
{
	public string LevelToLoad = "world";
	/// <summary>
	/// UnloadAll and applyQualityLevel switch steps in Loader on or off, isLevelLoader replaces
	/// LevelToLoad with a name built from the loaded car, and CnVac adds one to a game-state
	/// counter on each Start.
	/// </summary>
	public bool UnloadAll, applyQualityLevel, isLevelLoader, CnVac;
	public Caption caption;
	[Serializable]
	public class Caption {
		public string English, German, French, Russian;
	}
	public Font FontLD, FontMD, FontHD;
	public int FontLdOffset, FontMdOffset, FontHdOffset;

	GUIText dynamicText;
	string defaultText;

	AsyncOperation asyncOp;
	/// <summary>
	/// Percentage shown to the player, kept within 1 to 100 by Loader.
	/// </summary>
	int progress;
	
	void Start() {
		dynamicText = new GameObject("dynamicTextField").AddComponent<GUIText>();
		dynamicText.alignment = TextAlignment.Center;
		dynamicText.anchor = TextAnchor.UpperCenter;

		switch (GlobalInit.Setting.SysLang) {
			case "English":
				dynamicText.text = caption.English;
				break;
			case "German":
				// German, French and Russian fall back to the English caption when their own entry
				// is empty, and any unlisted language uses English.
				dynamicText.text = caption.German.Length > 0 ? caption.German : caption.English;
				break;
			case "French":
				dynamicText.text = caption.French.Length > 0 ? caption.French : caption.English;
				break;
			case "Russian":
				dynamicText.text = caption.Russian.Length > 0 ? caption.Russian : caption.English;
				break;
			default:
				dynamicText.text = caption.English;
				break;
		}

		int offset = 0;
		switch (GlobalInit.Setting.SizeMode()) {
		case "ld": dynamicText.font = FontLD; offset = FontLdOffset; break;
		case "md": dynamicText.font = FontMD; offset = FontMdOffset; break;
		case "hd": dynamicText.font = FontHD; offset = FontHdOffset; break;
		default: dynamicText.font = FontLD; offset = FontLdOffset; break;
		}
		
		// The bare caption is kept so Update can rebuild "caption NN%" each frame instead of
		// appending to text that already holds a percentage.
		defaultText = dynamicText.text;
		// Half the screen width across and 30% of the height up, e.g. (400, 144) on an 800x480
		// screen.
		dynamicText.pixelOffset = new Vector2(Screen.width * 0.5f, Screen.height * 0.3f);

		// LoadCar is 1-based, so LoadCar 1 reads CarStates[0], and a car named X loads the scene
		// "world_X".
		if(isLevelLoader) LevelToLoad = "world_" + GlobalInit.CarStates[GlobalInit.GameState.LoadCar-1].Name;
		if(CnVac) GlobalInit.GameState.VAC++;

		AudioListener.volume = 0;

		StartCoroutine( Loader() );
	}

	void Update() {
		dynamicText.text = defaultText + " " + progress + "%";
	}

	IEnumerator Loader() {
		if(UnloadAll) {	Resources.UnloadUnusedAssets(); GC.Collect(); }
		if(applyQualityLevel) QualitySettings.SetQualityLevel(GlobalInit.Setting.Quality);
		yield return new WaitForSeconds(1f);
		asyncOp = Application.LoadLevelAsync ( LevelToLoad );
		// While activation is held, Unity's load progress stops at 0.9, so the loop only waits for
		// 0.85.
		asyncOp.allowSceneActivation = false;
		while(asyncOp.progress < 0.85f) {
			// Progress 0.42 gives 42, and the clamp keeps at least 1% on screen; it is read again
			// after the yield so the value is current when the loop test runs.
			progress = Mathf.Clamp(Mathf.RoundToInt((asyncOp.progress)*100), 1, 100);
			yield return new WaitForEndOfFrame();
			progress = Mathf.Clamp(Mathf.RoundToInt((asyncOp.progress)*100), 1, 100);
		}
		yield return new WaitForSeconds(1.5f);
		// The count then rises one step every 0.05 s, so from 90 it takes about half a second
		// before the scene is allowed to switch in.
		while(progress < 100) { progress++; yield return new WaitForSeconds(0.05f); }
		asyncOp.allowSceneActivation = true;
	}
}

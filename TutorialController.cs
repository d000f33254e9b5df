/*
 * Runs a first-start tutorial as a sequence of GUITexture pages, each with a localized caption,
 * where a tap inside the current page moves to the next one. Start removes the object once the
 * "FirstStart" preference is above 1, and otherwise hides every page. Update waits for the level
 * controller's start flag, then shows page 0 and steps through the pages via enablePage. The last
 * tap hides the page, shows the car HUD again and stores FirstStart 2. avoidOverclick ignores taps
 * until clickCd clears it one second after each page is shown.
 */
using UnityEngine;
using System;
using System.Collections;

public class TutorialController : MonoBehaviour {
	[Serializable]
	public class tutorialBoxCaption { public Vector2 PxArrange; public string English, German, French, Russian; }

	/// <summary>
	/// tutorialBox and captions are read with the same index, so captions needs at least as many
	/// entries as tutorialBox.
	/// </summary>
	public GUITexture[] tutorialBox;
	public tutorialBoxCaption[] captions;
	public Font captionFontLD, captionFontHD;
	
	int tIndex = 0;
	bool hd, initScrollTutFinished;
	GUIText aText;
	bool avoidOverclick;

	LevelController lc;

	void Start() {
		// A missing key is set to 1, which still counts as not yet seen.
		if(!PlayerPrefs.HasKey("FirstStart")) PlayerPrefs.SetInt("FirstStart", 1);
		if(PlayerPrefs.GetInt("FirstStart") > 1) Destroy(gameObject);
		else {
			lc = GameObject.Find("_logic").GetComponent<LevelController>();
			hd = GlobalInit.Setting.IsHD;
			aText = new GameObject("attachedText").AddComponent<GUIText>();
			foreach (GUITexture t in tutorialBox) {
				t.enabled = false;
			}
		}
	}

	void Update() {
		if(!initScrollTutFinished && lc.levelHasStarted) {
			if(!tutorialBox[0].enabled && tIndex==0) {
				enablePage(tIndex);
				avoidOverclick = true;
			}
			// A tap only counts when it lands inside the page currently shown.
			if(Input.GetMouseButtonDown(0)) if(tutorialBox[tIndex].HitTest(Input.mousePosition) && !avoidOverclick) {
				if(tIndex < tutorialBox.Length-1) {
					tIndex++;
					avoidOverclick = true;
					enablePage(tIndex);
				} else {
					tutorialBox[tIndex].enabled = false;
					Destroy(aText.gameObject);
					GameObject.Find("Car").GetComponent<MobileCarController>().hudVisibility(true);
					PlayerPrefs.SetInt("FirstStart", 2);
					print ("tut finish");
					initScrollTutFinished = true;
				}
			}
		}
	}

	void enablePage(int index) {
		GameObject.Find("Car").GetComponent<MobileCarController>().hudVisibility(false);
		// Hides the page before this one so only one is visible.
		if(index > 0) tutorialBox[index-1].enabled = false;
		tutorialBox[index].enabled = true;
		aText.transform.parent = tutorialBox[index].transform;
		// The caption sits one unit in front of its page in z, so it draws on top.
		aText.transform.localPosition = new Vector3(0, 0, tutorialBox[index].transform.position.z + 1);
		// In HD the caption offset is scaled by 2.15, e.g. (100, 40) becomes (215, 86).
		aText.pixelOffset = hd ? new Vector2(captions[index].PxArrange.x * 2.15f, captions[index].PxArrange.y * 2.15f) : captions[index].PxArrange;
		aText.alignment = TextAlignment.Left;
		aText.anchor = TextAnchor.UpperLeft;
		aText.font = hd ? captionFontHD : captionFontLD;
		if(captions[index].English.Length > 0) {
			switch (GlobalInit.Setting.SysLang) {
			case "English":
				aText.text = captions[index].English;
				break;
			case "German":
				aText.text = captions[index].German.Length > 0 ? captions[index].German : captions[index].English;
				break;
			case "French":
				aText.text = captions[index].French.Length > 0 ? captions[index].French : captions[index].English;
				break;
			case "Russian":
				aText.text = captions[index].Russian.Length > 0 ? captions[index].Russian : captions[index].English;
				break;
			default:
				aText.text = captions[index].English;
				break;
			}
		} else { Debug.LogError("Emtpy field @element" + index + " detected! Please fill it."); return; }
		StartCoroutine(clickCd());
	}

	IEnumerator clickCd() {
		yield return new WaitForSeconds(1);
		avoidOverclick = false;
	}
}

/*
 * Runs a trigger-driven tutorial for one mission and car in either easy or normal mode. Start
 * destroys the object unless difficulty, mission and car all match and the "FirstStart" preference
 * has not passed tutorialIndex; findCam then waits for the camera object. When a chassis enters
 * the trigger, the camera switches to a fixed view and the car is slowed with heavy drag. One
 * second later tutorialStarted lets Update page through the boxes on taps. The last tap gives
 * control back to the camera and shows the HUD. It also clears the drag, stores tutorialIndex + 1
 * and removes the object.
 */
using UnityEngine;
using System;
using System.Collections;

public class TutorialZone : MonoBehaviour {
	[Serializable]
	public class tutorialBoxCaption { public Vector2 PxArrange; public string English, German, French, Russian; }

	public GUITexture[] tutorialBox;
	public tutorialBoxCaption[] captions;
	public Font captionFontLD, captionFontHD;
	public Transform CamPos, CamTargetPos;
	public bool enableTargetMovement;
	public float moveTargetTimeFactor = 0.3f;
	public Transform moveTargetSmoothTo;
	/// <summary>
	/// Must match LoadAsEasy; a mismatch destroys the zone in Start.
	/// </summary>
	public bool isEasyTutorial;
	/// <summary>
	/// The zone shows while FirstStart is at most tutorialIndex, e.g. 2 shows for stored 1 or 2,
	/// and finishing stores 3.
	/// </summary>
	public int tutorialIndex = 2;
	public int missionLink = 1;
	public int carLink = 1;
	/// <summary>
	/// Field of view set while the camera is held at CamPos.
	/// </summary>
	public float newFov = 60f;

	/// <summary>
	/// cameraConnected is set by findCam; Update and the trigger do nothing until it is true.
	/// </summary>
	bool cameraConnected, hd, tutorialStarted, tutorialFinished;
	GUIText aText;
	int tIndex = 0;
	CameraController camControl;

	void Start() {
		bool valEasy = GlobalInit.GameState.LoadAsEasy == 1;
		if(isEasyTutorial && !valEasy) Destroy (gameObject);
		else if(!isEasyTutorial && valEasy) Destroy (gameObject);
		else if(GlobalInit.GameState.LoadMission == missionLink && GlobalInit.GameState.LoadCar == carLink) {
			if(!PlayerPrefs.HasKey("FirstStart")) PlayerPrefs.SetInt("FirstStart", 1);
			if(PlayerPrefs.GetInt("FirstStart") > tutorialIndex) Destroy(gameObject);
			else {
				hd = GlobalInit.Setting.IsHD;
				aText = new GameObject("attachedText").AddComponent<GUIText>();
				foreach (GUITexture t in tutorialBox) {
					t.enabled = false;
				}
				
				StartCoroutine(findCam());
			}
		} else Destroy (gameObject);
	}

	IEnumerator findCam() {
		while(!GameObject.Find("camera")) yield return new WaitForEndOfFrame();
		camControl = GameObject.Find("camera").GetComponent<CameraController>();
		cameraConnected = true;
	}

	void Update() {
		if(!tutorialFinished && tutorialStarted && cameraConnected) {
			if(tIndex == 0 && !tutorialBox[0].enabled) enablePage(tIndex);
			// No tap delay here, so any tap inside the current page advances at once.
			if(Input.GetMouseButtonDown(0)) if(tutorialBox[tIndex].HitTest(Input.mousePosition)) {
				if(tIndex < tutorialBox.Length-1) {
					tIndex++;
					enablePage(tIndex);
				} else {
					tutorialBox[tIndex].enabled = false;
					Destroy(aText.gameObject);
					GameObject.Find("Car").GetComponent<MobileCarController>().hudVisibility(true);
					// This 2 is replaced by tutorialIndex + 1 a few lines below.
					PlayerPrefs.SetInt("FirstStart", 2);
					print ("tut finish");
					// Takes the camera out of its fixed view before its settings are applied
					// again.
					camControl.switchToStatic = false;
					camControl.applySettings(false);
					GameObject.Find("Car").rigidbody.drag = 0f;
					GameObject.Find("Car").rigidbody.angularDrag = 0f;
					PlayerPrefs.SetInt("FirstStart", tutorialIndex + 1);
					tutorialFinished = true;
				}
			}
		}

		// The zone is destroyed in the same frame as the last tap.
		if(tutorialFinished) Destroy(gameObject);
	}

	void OnTriggerEnter(Collider other) {
		// Entries before the camera is found or after finishing are ignored, while each later
		// chassis entry runs this setup again.
		if(!tutorialFinished && cameraConnected) if(other.gameObject.layer == LayerMask.NameToLayer("chassie")) {
			camControl.switchToStatic = true;
			camControl.transform.position = CamPos.position;
			camControl.camTarget = CamTargetPos;
			camControl.overrideFov(newFov);
			StartCoroutine(wait());
		}
	}

	IEnumerator wait() {
		yield return new WaitForSeconds(0.5f);
		// A drag of 120 brings the car almost to rest half a second after it enters.
		GameObject.Find("Car").rigidbody.drag = 120f;
		GameObject.Find("Car").rigidbody.angularDrag = 120f;
		// Taps start to count one second after entry in total.
		yield return new WaitForSeconds(0.5f); tutorialStarted = true;
		if(enableTargetMovement) StartCoroutine(moveTarget());
	}

	void enablePage(int index) {
		GameObject.Find("Car").GetComponent<MobileCarController>().hudVisibility(false);
		if(index > 0) tutorialBox[index-1].enabled = false;
		tutorialBox[index].enabled = true;
		aText.transform.parent = tutorialBox[index].transform;
		// Placed at z 1000 in world space, the caption draws over pages with a smaller z.
		aText.transform.position = new Vector3(0, 0, 1000);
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
	}

	IEnumerator moveTarget() {
		Vector3 origine = CamTargetPos.position;
		Vector3 target = moveTargetSmoothTo.position;
		
		float moveTime = 0;
		while(moveTime < 1) {
			// moveTime grows by deltaTime times the factor, so 0.3 takes about 3.3 s to move the
			// target onto moveTargetSmoothTo. Lerp clamps the last step to 1.
			moveTime += Time.deltaTime * moveTargetTimeFactor;
			CamTargetPos.position = Vector3.Lerp(origine, target, moveTime);
			yield return new WaitForEndOfFrame();
		}
	}
}

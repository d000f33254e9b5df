/*
 * Marks one numbered checkpoint that the car must pass in order, using the LevelController on
 * "_logic" as the shared counter. Start adds the zone to zonesToComplete and waits for the car.
 * Update compares zoneID with id to pick the decal texture and tint. Once the car comes within
 * distance of the current zone, Update raises zoneID, lowers the count, and fades and destroys the
 * zone.
 */
using UnityEngine;
using System.Collections;

public class DriveThruZone : MonoBehaviour {

	public int id;
	public bool canDisableSectorTime = false;
	public Color baseColor;
	public Color clearedColor;
	public Color wrongColor;
	public Color nextColor = new Color(0.627f, 0.588f, 0.471f, 0f);
	public float distance = 1;
	public ParkZoneDecal parkZoneDecal;

	public bool isAirZone = false;
	
	LevelController levelControl;
	Transform target;

	bool pointsIdentified = false;
	int currentID;
	void Start() {
		levelControl = GameObject.Find("_logic").GetComponent<LevelController>();
		parkZoneDecal.element.position += Vector3.up * 2.5f;
		decalTex = parkZoneDecal.element.renderer.material;
		// The decal starts blank, and only the current zone gets texHere here. Zones that are
		// still unpassed but behind zoneID match no branch in Update, so they stay blank.
		decalTex.mainTexture = null;
		distance = Mathf.Clamp(distance, 0.05f, 10f);

		if (levelControl.zoneID == id) {
			decalTex.mainTexture = parkZoneDecal.texHere;
		}

		if (distance < 1.8f && !isAirZone) {
			// For example, a ground zone with distance 1.5 becomes 2.6 when LoadAsEasy is 1, or
			// 2.0 otherwise.
			distance = GlobalInit.GameState.LoadAsEasy == 1 ? 2.6f : 2.0f;
		}

		levelControl.zonesToComplete ++;
		StartCoroutine(waitForPoints());
	}
	
	IEnumerator waitForPoints() {
		// Polls each frame until an object named "Car" exists. Update does no checks until
		// pointsIdentified is set.
		while (!GameObject.Find("Car")) {
			yield return new WaitForEndOfFrame();
		}
		target = GameObject.Find("Car").transform;
		pointsIdentified = true;
	}


	[HideInInspector]
	public bool passed = false;
	void Update() {
		parkZoneDecal.element.LookAt(Camera.main.transform.position);
		if (pointsIdentified) {

			currentID = levelControl.zoneID;
			// Only the current zone can be passed, so reaching a later zone early has no effect.
			if (currentID == id && !passed) {
				if (Vector3.Distance(target.position, transform.position) < distance) {
					passed = true;
				}
			}

			// Zones after the next one show the wrong texture and tint.
			if (!passed) {
				if (currentID + 1 == id) {
					if (decalTex.mainTexture != parkZoneDecal.texNext) {
						decalTex.mainTexture = parkZoneDecal.texNext;
						renderer.material.SetColor("_TintColor", nextColor);
					}
				}
				
				if (currentID + 1 < id) {
					if (decalTex.mainTexture != parkZoneDecal.texWrong) {
						decalTex.mainTexture = parkZoneDecal.texWrong;
						renderer.material.SetColor("_TintColor", wrongColor);
					}
				}

				if (currentID == id) {
					if (decalTex.mainTexture != parkZoneDecal.texHere) {
						decalTex.mainTexture = parkZoneDecal.texHere;
						renderer.material.SetColor("_TintColor", baseColor);
					}
				}
			}

			if (passed) {
				if (decalTex.mainTexture != parkZoneDecal.texClear) {

					decalTex.mainTexture = parkZoneDecal.texClear;
					renderer.material.SetColor("_TintColor", clearedColor);
					// Raising zoneID lets the next zone treat itself as current on its own Update,
					// which chains the zones.
					levelControl.zoneID ++;
					levelControl.zonesToComplete --;

					if (canDisableSectorTime) {
						levelControl.sectorTimer.enabled = false;
						
						switch (GlobalInit.Setting.SysLang) {
							case "English":
								levelControl.outHUD.SectorTime.setText(-1, levelControl.multiLangStrings[1].English);
								break;
							case "German":
								// Uses the English text when the localized string is one character
								// or shorter.
								levelControl.outHUD.SectorTime.setText(-1, levelControl.multiLangStrings[1].German.Length > 1 ? 
								                                       		   levelControl.multiLangStrings[1].German :
								                                       		   levelControl.multiLangStrings[1].English);
								break;
							case "French":
								levelControl.outHUD.SectorTime.setText(-1, levelControl.multiLangStrings[1].French.Length > 1 ? 
								                                       		   levelControl.multiLangStrings[1].French :
								                                       		   levelControl.multiLangStrings[1].English);
								break;
							case "Russian":
								levelControl.outHUD.SectorTime.setText(-1, levelControl.multiLangStrings[1].Russian.Length > 1 ? 
								                                       		   levelControl.multiLangStrings[1].Russian :
								                                       		   levelControl.multiLangStrings[1].English);
								break;
							default:
								levelControl.outHUD.SectorTime.setText(-1, levelControl.multiLangStrings[1].English);
								break;
						}
					}

					parkZoneDecal.element.animation.Play();
					

					StartCoroutine(delayedDestory());
					// Clearing this flag stops Update from repeating the branch while the fade
					// runs, so zoneID rises only once.
					pointsIdentified = false;
				}
			}
		}
	}

	IEnumerator delayedDestory() {
		GameObject.Find("audio_env").GetComponent<AudioEnvironment>().playIndirect("zoneComplete");
		float lerp = 0;
		// lerp gains 4 per second, so the loop lasts about half a second. Color.Lerp clamps t, so
		// the grey is reached after about a quarter second.
		while (lerp < 2f) {
			lerp += Time.deltaTime * 4;
			renderer.material.SetColor("_TintColor", Color.Lerp(clearedColor, new Color(0.5f, 0.5f, 0.5f, 0), lerp));
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForSeconds(3f);
		Destroy(gameObject);
	}

	Material decalTex;

	[System.Serializable]
	public class ParkZoneDecal{
		public Transform element;
		public Texture2D texWrong;
		public Texture2D texHere;
		public Texture2D texClear;
		public Texture2D texNext;
		
	}
}

/*
 * Sizes a full-width GUITexture band at the bottom-left of the screen, taking its height from the
 * field for the current size mode. It adds a child label stating the resulting size in pixels.
 */
using UnityEngine;

[RequireComponent(typeof(GUITexture))]
public class TempAdController : MonoBehaviour {
	public int HeightAt800x480 = 48;
	public int HeightAt1280x800 = 66;
	public int HeightAt1920x1080 = 100;

	public Font infoFont;

	GUITexture myTex;

	void Start() {
		// With zero scale, the texture's size comes only from pixelInset in pixels; z 100 draws it
		// over GUI elements with a smaller z.
		transform.localScale = new Vector3(0, 0, 1);
		transform.position = new Vector3(0, 0, 100);
		myTex = guiTexture;
		// An unknown size mode uses the 800x480 height.
		myTex.pixelInset = new Rect(0, 0, Screen.width, GlobalInit.Setting.SizeMode() == "ld" ? HeightAt800x480 : GlobalInit.Setting.SizeMode() == "md" ? HeightAt1280x800 :
			GlobalInit.Setting.SizeMode() == "hd" ? HeightAt1920x1080 : HeightAt800x480);
		GUIText label = new GameObject("adInfo").AddComponent<GUIText>();
		label.transform.parent = transform;
		label.transform.localPosition = new Vector3(0, 0, 101);
		// The font size is half the band height, e.g. 66 in "md" mode gives 33.
		label.fontSize = Mathf.RoundToInt(GlobalInit.Setting.SizeMode() == "ld" ? HeightAt800x480 * 0.5f : GlobalInit.Setting.SizeMode() == "md" ? HeightAt1280x800 * 0.5f :
			GlobalInit.Setting.SizeMode() == "hd" ? HeightAt1920x1080 * 0.5f : HeightAt800x480 * 0.5f);
		label.alignment = TextAlignment.Left;
		label.anchor = TextAnchor.LowerLeft;
		label.font = infoFont;
		label.text = "Ad-Size in width*height: " + myTex.pixelInset.width + "px X " + myTex.pixelInset.height + "px";
	}
}

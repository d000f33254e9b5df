using UnityEngine;

// Controls the intro cutscene for the logo.
public class WsLogoController : MonoBehaviour {
	// Declare public variables.
	public GUITexture Icon; // Logo icon image.
	public GUITexture Glow; // Glow effect for the logo icon.
	public GUITexture FxA, FxB; // Distortion particle effects.
	public GUITexture TypeA, TypeB; // Solid fill type and an outline type.
	public Color GlowColA, GlowColB; // Glow effect colors.
	public AudioSource Audio; // Music associated with the cutscene.
	[HideInInspector] public bool done = false; // Flag for when the cutscene is complete.
	
	// Declare private variables.
	private GetAudioData aData; // Reference to the audio data script.
	private float tTotal = 1.0f; // Duration of the cutscene.
	private float tOffset; // When the cutscene starts.
	/// <summary>
	/// Every frame scales these stored originals, not the current insets, so the scaling does not
	/// build up from frame to frame.
	/// </summary>
	private Rect orig; // Original x, y, width, height of the icon.
	private Rect origG; // Same as above for the glow.
	private Rect origFxB; // Same as the above for the second fx image.
	
	// Use this for initialization
	void Start () {
		// Find reference to the Get Audio Data script.
		aData = Audio.GetComponent<GetAudioData>();
		
		// Find the duration of the loaded audio clip and set it as the duration of the cutscene.
		tTotal = Audio.clip.length;
		
		// Find various variable values used in the cutscene and store them.
		orig = Icon.pixelInset;
		origG = Glow.pixelInset;
		origFxB = FxB.pixelInset;
		// Captured when Start runs, so the timeU fade and the finish check count from this moment.
		tOffset = Time.time;
	}
	
	// Update is called once per frame.
	void Update () {
		// Lerp the various cutscene time values.
		float timeU = Mathf.Lerp(0.0f, 1.0f, Time.time - tOffset);
		// This uses game time, not tOffset. Lerp clamps its t, so timeD is 0.5 × clamp(Time.time −
		// 0.5, 0, 1), e.g. 0.25 at 1.0 s, holding 0.5 from 1.5 s.
		float timeD = Mathf.Lerp(0.0f, 0.5f, Time.time - 0.5f);
		
		// Control and clamp the various lerp values from the above.
		float lerpCont = Mathf.Clamp(timeU + aData.rmsValue, 0.0f, 2.0f);
		
		// Manipulates the logo icon.
		Icon.pixelInset = new Rect(orig.x * lerpCont, orig.y * lerpCont, orig.width * lerpCont, orig.height * lerpCont);
		
		// Manipulates the logo's glow.
		Glow.pixelInset = new Rect(origG.x * lerpCont, origG.y * lerpCont, origG.width * lerpCont, origG.height * lerpCont);
		
		// Manipulates the second image in the fx animation.
		FxB.pixelInset = new Rect(origFxB.x, origFxB.y * ((aData.rmsValue * 4.0f) + 0.5f),
			origFxB.width, origFxB.height * ((aData.rmsValue * 4.0f) + 0.5f));
		
		// Changes the alpha and color of the glow effect.
		Glow.color = Color.Lerp(GlowColA, GlowColB, lerpCont - 1.0f);
		
		// Changes the alpha of the fx images.
		FxA.color = FxB.color = new Color(0.5f, 0.5f, 0.5f, lerpCont - 1.0f);
		
		// Changes the alpha of the text typeface images.
		TypeB.color = TypeA.color = new Color (0.5f, 0.5f, 0.5f, timeD - (aData.rmsValue * 0.75f));
		
		// Control the flow of the cutscene itself.
		if(Time.time - tOffset >= tTotal + 0.5f) {
			// Set once elapsed time reaches the clip length plus 0.5 s, e.g. 4.5 s for a 4 s clip;
			// never cleared here.
			done = true;
		}
	}
}

/*
 * Drives a glow sprite's tint intensity, facing and scale from the view of a camera. Awake creates
 * a sibling reference transform and waits for Camera.current to become the observer. Each frame
 * Update then does the following, unless DisableType is Never: it updates intensity, applies
 * angle-based disabling, writes the tint and optionally rescales by distance. It then turns the
 * sprite to the camera's rotation and shows the renderer only while intensity is above zero.
 */
using UnityEngine;
using System.Collections;

public class wsCarGlow : MonoBehaviour
{
	
	public Color color = Color.white;

	public HandlingType handleAs;
	
	public enum HandlingType
	{
		Shared,
		Instance
	}
	
	public IntensityParam Intensity;
	
	[System.Serializable]
	public class IntensityParam
	{
		public Type changeType;
		
		public float current;
		
		public float wanted;
		
		public float overrideAd = 0;

		public float initial = 1;
		
		public float changeSpeed = 2;
		
		public enum Type
		{
			Instant,
			Fade
		}
	}
	public AutoDisablingParam AutoDisabling;
	
	[System.Serializable]
	public class AutoDisablingParam
	{
		public Type DisableType;
		
		
		
		public float deviationAnge = 60;
		
		public float lookAtRange = 200;
		
		[HideInInspector]
		public bool autoActiveState = true;
		
		public enum Type
		{
			Never,
			Instant,
			Fade,
			Delta
		}
	}
	
	[System.Serializable]
	public class Zooming
	{
		public bool enable;
		
		public bool lowerIntensity;
		
		public float minZoom = 0.3f;
		
		public float maxZoom = 2.0f;
		
		public float minDist = 1.0f;
		
		public float maxDist = 6.0f;
	}
	
	public Zooming Zoom;
	
	private GameObject flare;
	
	private Material material;

	private Vector2 origScalar;
	
	public Transform observer;
	
	public Transform refPoint;
	
	private float observerDist;

	private float observerDistClamped;

	private float staticZoomFac;

	private bool lookingForCam;

	private RaycastHit detector;
	
	void Awake () {
		// Two random draws summed give a name suffix from 0 to 19998.
		string unique = ( Random.Range(0,10000)+Random.Range(0,10000) ).ToString();
		GameObject go = new GameObject( "refPoint"+unique );
		refPoint = go.transform;
		// Parenting first applies the zero offset and 180° yaw relative to this object;
		// re-parenting then keeps that world pose while freeing it from this object's later
		// rotations.
		refPoint.parent = transform;
		refPoint.localPosition = Vector3.zero;
		refPoint.localRotation = Quaternion.Euler(new Vector3(0,180,0));
		refPoint.localScale = Vector3.one;
		refPoint.parent = transform.parent;
		StartCoroutine(waitForCam());
	}
	
	// Use this for initialization
	void Start () {
		flare = gameObject;
		// Instance tints a per-object copy of the material; Shared changes the material for every
		// renderer that shares it.
		material = handleAs == HandlingType.Instance?flare.renderer.material:flare.renderer.sharedMaterial;
		material.SetColor("_TintColor",color);
		origScalar = new Vector2(flare.transform.localScale.x,flare.transform.localScale.y);
		
		
		if ( AutoDisabling.DisableType == AutoDisablingParam.Type.Never ) {			
			// With Never the glow keeps its initial intensity, since Update skips intensity
			// changes; otherwise it starts dark.
			Intensity.current = Intensity.wanted = Intensity.initial;
			ApplyIntensity();
		} else {
			Intensity.current = Intensity.wanted = 0;
		}
	}
	
	
	
	IEnumerator waitForCam () {
		// Camera.current can be null outside rendering, so this polls each frame until one is set.
		while (Camera.current==null) {
			yield return new WaitForEndOfFrame();
		}
		observer = Camera.current.transform;
	}
	
	// Update is called once per frame
	void Update () {
		if(observer) {
			if ( AutoDisabling.DisableType != AutoDisablingParam.Type.Never ) {
				switch (Intensity.changeType) {
				case IntensityParam.Type.Fade:
					fadeIntensity();
					break;
				case IntensityParam.Type.Instant:
					Intensity.current = Intensity.wanted;
					break;
				default:
					Intensity.changeType = IntensityParam.Type.Instant;
					break;
				}
				
				// Disabling reads the sprite rotation from the previous frame, since Align runs
				// after it.
				Disabling();
				ApplyIntensity ();
				if (Zoom.enable) {
					zoomCalcuation();
				}
			}
			Align();
			
			flare.renderer.enabled = (Intensity.current > 0);
		} else if (!lookingForCam) {
			StartCoroutine(waitForCam());
			lookingForCam = true;
		}
	}

	void Align () {

		flare.transform.rotation = Quaternion.Euler (observer.eulerAngles.x,observer.eulerAngles.y,observer.eulerAngles.z);
	}
	
	
	
	void ApplyIntensity () {
		
		// Alpha is 0 and RGB scales with intensity; for example, white at 0.5 becomes (0.5, 0.5,
		// 0.5, 0).
		Color applyColor = new Color(color.r*Intensity.current,color.g*Intensity.current,color.b*Intensity.current,0);
		material.SetColor("_TintColor",applyColor);
		
	}
	
	void fadeIntensity () {
		// Values are compared at two decimals; the goal is wanted while the camera is inside the
		// angle and overrideAd while it is outside.
		bool needFading = (!AutoDisabling.autoActiveState)?Mathf.Round(Intensity.current*100)/100 != Mathf.Round(Intensity.wanted*100)/100:Mathf.Round(Intensity.current*100)/100 != Mathf.Round(Intensity.overrideAd*100)/100;
		if ( needFading ) {
			
			if (!AutoDisabling.autoActiveState) {
				// Each frame covers a fraction deltaTime × changeSpeed of the gap; for example, 0
				// toward 1 at 0.02 seconds and speed 2 gives 0.04.
				Intensity.current = Mathf.Lerp(Intensity.current,Intensity.wanted,Time.deltaTime*Intensity.changeSpeed);
			} else {
				Intensity.current = Mathf.Lerp(Intensity.current,Intensity.overrideAd,Time.deltaTime*Intensity.changeSpeed);
			}
			
			if (Intensity.current <0.005f)
				Intensity.current = 0;
			if (Intensity.current >0.995f)
				Intensity.current = 1;
		}			
	}
	
	
	
	void Disabling () {
		
		// DeltaAngle gives the shortest signed yaw difference; for example, 350 and 10 give 20.
		float deviation = Mathf.DeltaAngle(refPoint.rotation.eulerAngles.y,flare.transform.rotation.eulerAngles.y);
		
		// sign check
		if ( Mathf.Sign(deviation) == -1 ) {
			deviation *= -1;
		}

		if ( deviation < AutoDisabling.deviationAnge ) {
			
			AutoDisabling.autoActiveState = false;
			
			if ( AutoDisabling.DisableType == AutoDisablingParam.Type.Delta ) {				
				// Delta scales linearly with the angle: with deviationAnge 60, a deviation of 15
				// gives 0.75.
				Intensity.current = Mathf.Clamp01(1-(deviation/AutoDisabling.deviationAnge));
				
			}
		} else {


			AutoDisabling.autoActiveState = true;
			
			switch ( AutoDisabling.DisableType ) {
				
			case AutoDisablingParam.Type.Delta:
				// Outside the angle this clamps to 0 when deviationAnge is positive.
				Intensity.current = Mathf.Clamp01(1-(deviation/AutoDisabling.deviationAnge));
				break;
				
			case AutoDisablingParam.Type.Fade:
				// Fade only sets the goal and fadeIntensity eases toward it, while Instant also
				// zeroes the current value.
				Intensity.overrideAd = 0;
				break;
				
			case AutoDisablingParam.Type.Instant:
				Intensity.current = Intensity.overrideAd = 0;			
				break;				
			}
		}
	}
	
	void zoomCalcuation () {
				
		observerDist = Vector3.Distance(flare.transform.position,observer.position);
		
		observerDistClamped = Mathf.Clamp(observerDist,Zoom.minDist,Zoom.maxDist);
		staticZoomFac = getZoomFactor();
		flare.transform.localScale = new Vector3(origScalar.x*staticZoomFac,origScalar.y*staticZoomFac,1);
		
		
		
		if ( Zoom.lowerIntensity ) {
			// Farther observers get a lower initial intensity with a floor of 0.3: a clamped
			// distance of 3.5 with maxDist 6 gives about 0.42.
			Intensity.initial = Mathf.Clamp (1-Mathf.Clamp01(observerDistClamped/Zoom.maxDist),0.3f,1);
		}
	}
	
	float getZoomFactor () {
		
		// Maps the clamped distance linearly onto the zoom range; with the defaults, a distance of
		// 3.5 gives 0.3 + 2.5 × 1.7 / 5 = 1.15.
		return Zoom.minZoom + (observerDistClamped - Zoom.minDist) * (Zoom.maxZoom - Zoom.minZoom) / (Zoom.maxDist - Zoom.minDist);
	}
}

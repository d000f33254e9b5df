/*
 * Turns touch and tilt input into driving input for the CarController base class. Awake reads the
 * input mode from global settings (0 wheel, 1 tilt, 2 arrow buttons) and sizes the on-screen wheel
 * and camera spin area. GetInput fills every output on each call from accelerometer tilt or
 * touches on GUITexture buttons, and updates wheelAngle from wheel drags. OnGUI draws the wheel
 * rotated by that shared angle. All touch handling and wheel drawing stay off until
 * hudVisibility(true) sets enableControls and wheelDraw.
 */
using UnityEngine;
using System.Collections;

public class MobileCarController : CarController {

	[System.Serializable]
	public class TouchButton {
		public GUITexture texture;
		public float alphaButtonDown = 0.2f;
		public float alphaButtonReleased = 0.3f;
	}

	[System.Serializable]
	public class MobileSteeringWheel {
		// Textures
		public Texture2D texture;

		// Binding dimensions
		public float size;
		public float maximumAngle = 500.0f;
		public float wheelFreeSpeed = 500.0f; // speed at which wheel returns automatically to 0
		public bool draw=true;                // draw only if using steering wheel control
		// Corner offset defines position only if wheel uses Corner anchor for x or y coordinates
		public Vector2 cornerOffset = Vector2.zero;

		// Pivot around which texture will rotate. Texture center are is at (0,0) coordinate.
		public Vector2 deltaPivot = Vector2.zero;
	}

	public TouchButton throttleButton;
	public TouchButton brakeButton;
	public TouchButton reverseButton;
	public TouchButton steerArrowLeft;
	public TouchButton steerArrowRight;

	public TouchButton camReset;
	public TouchButton camTop;

	public CameraController cam;

	public Texture2D showSpinRect;

	public MobileSteeringWheel steeringWheel;

	/// <summary>
	/// Degrees, kept within ±maximumAngle; OnGUI rotates the texture by its negative and
	/// convertedWheelAngle flips its sign for steerInput.
	/// </summary>
	float wheelAngle;
	private float wheelAngleConverted;
	/// <summary>
	/// -1 means no finger holds the wheel; the camera spin check ignores the finger stored here.
	/// </summary>
	int wheelTouchId = -1;
	bool wheelBeingHeld;
	Rect wheelPosition;
	Rect wheelTouchArea;
	Vector2 wheelCenter;
	/// <summary>
	/// Angle from up of the holding finger on the previous frame, so each frame adds only the
	/// change since then.
	/// </summary>
	float wheelTempAngle;

	private bool wheelDraw;
	private int inputType;
	private Rect spinTouchArea;
	
	private bool enableControls;
	
	private CarBehavior cb;

	void Awake () {
		bool isHD = GlobalInit.Setting.IsHD;
	    inputType = GlobalInit.Setting.InputHud;
		
		float incScreenWidth = Screen.width;
		float incScreenHeight = Screen.height;
		
		// Touch positions count y from the bottom, so on a 1280x720 screen this covers x 480..800,
		// y 480..720, the top-centre third.
		this.spinTouchArea = new Rect(incScreenWidth / 2 - incScreenWidth / 8, incScreenHeight - incScreenHeight / 3, incScreenWidth / 4, incScreenHeight / 3);
		
		
		if(this.showSpinRect != null) {
			GameObject showSpin = new GameObject("showSpin");
			showSpin.AddComponent<GUITexture>();
			// Zero scale leaves pixelInset alone to set the texture's on-screen pixel rectangle.
			showSpin.transform.localScale = new Vector3(0f, 0f, 1f);
			showSpin.guiTexture.texture = this.showSpinRect;
			showSpin.guiTexture.pixelInset = this.spinTouchArea;
		}
		

		switch (inputType) {
		case 0:
			float ssMulSW = GlobalInit.Setting.SizeMul;
			// With SizeMul 1 and ControlWheelSize 2 this gives 240 + 6*2 = 252 pixels.
			steeringWheel.size = 240.0f * ssMulSW + Mathf.FloorToInt(6.0f * ssMulSW) * GlobalInit.Setting.ControlWheelSize;
			// MirrorHud 0 keeps the wheel at the left edge; otherwise it sits against the right
			// edge with the same margin.
			steeringWheel.cornerOffset = GlobalInit.Setting.MirrorHud == 0 ? new Vector2(25.0f * ssMulSW, 25.0f * ssMulSW) : new Vector2(Screen.width - steeringWheel.size - 25.0f * ssMulSW, 25.0f * ssMulSW);
			wheelBeingHeld = false;
			// GUI coordinates count y from the top, so the wheel ends cornerOffset.y above the
			// bottom.
			wheelPosition = new Rect(steeringWheel.cornerOffset.x, incScreenHeight - steeringWheel.size - steeringWheel.cornerOffset.y, steeringWheel.size, steeringWheel.size);
			// Converted back to bottom-up y so it can be compared directly with touch.position.
			wheelCenter = new Vector2((wheelPosition.x + wheelPosition.width * 0.5f), incScreenHeight - wheelPosition.y - wheelPosition.height * 0.5f);
			wheelAngle = 0.0f;
			
			float touchAreaSize = steeringWheel.size * 1.4f;
			// A 252-pixel wheel gets a 352.8-pixel square around its centre, in GUI coordinates;
			// the began-touch test flips touch y to match.
			wheelTouchArea = new Rect(wheelPosition.center.x - touchAreaSize * 0.5f, wheelPosition.center.y - touchAreaSize * 0.5f, touchAreaSize, touchAreaSize);
			
			// disable steerArrows
			Destroy(steerArrowLeft.texture.gameObject);
			Destroy(steerArrowRight.texture.gameObject);

			break;
		case 1: // tilt
			// disable steerArrows:
			Destroy(steerArrowLeft.texture.gameObject);
			Destroy(steerArrowRight.texture.gameObject);
			break;
		case 2: // buttons

			break;
		}

		cb = GetComponent<CarBehavior>();
		// Button sizes are applied a second later by LateResize.
		StartCoroutine(LateResize());
	}
	
	protected override void GetInput(out float throttleInput, out float brakeInput, out float steerInput, out float handbrakeInput, out float clutchInput, out bool startEngineInput, out int targetGear) {
		clutchInput = 0;
		startEngineInput = false;

		switch (inputType) {
		case 0:
		// Uses the angle from the previous call, since this call's drag is only applied in the
		// touch loop below.
		convertedWheelAngle();
		steerInput = wheelAngleConverted;
		break;
		
	case 1:
		// keep tilt sensitivity not so fast at the beginning
		if(this.enableControls == true) {
			float tilt = Input.acceleration.x;
			
		    float tiltMin = -0.025f;
            float tiltMax = 0.025f;
			
			// keep the central position tilt...
			float clampedTilt = tilt < tiltMin ? Mathf.Clamp(tilt, -1f, tiltMin) : tilt > tiltMax ? Mathf.Clamp(tilt, tiltMax, 1f) : 0f;
			
			// The power keeps the sign and softens small tilts: 0.25 becomes 0.125, giving
			// steerInput 0.43; full tilt gives 3.45, with no clamp here.
			float curvedTilt = (clampedTilt < 0.0f ? -Mathf.Pow(-clampedTilt, 1.5f) : Mathf.Pow(clampedTilt, 1.5f));
			steerInput = curvedTilt * 3.45f;
		}else{
			steerInput = 0;
		}
		break;
		
	case 2:
		// Buttons
		steerInput = 0;
		break;


		default:
			steerInput=0;
			break;
		}
		
		throttleInput = 0;
		brakeInput = 0;
		handbrakeInput = 0;

		bool keepGear = false;
		bool keepGearRev = false;
		// Each touch is tested against every button, so several fingers can press different
		// controls in one frame.
		for (int i = 0, touchCount = Input.touchCount; i < touchCount; i++) {
			Touch touch = Input.GetTouch(i);
			if (enableControls && touch.phase != TouchPhase.Ended && throttleButton.texture.enabled && throttleButton.texture.HitTest(touch.position)) {
				// Pressing throttle while below gear 1 and moving brakes first, below gear 2 asks
				// for a gear up, and only from gear 2 does it give throttle.
				if (drivetrain.gear < 1 && drivetrain.velo > 1f) { // break instead speed up
					brakeInput = 1f;
				} else if (drivetrain.gear < 2) { // keep gear instead speed up
					keepGear = true;
				} else {
					throttleInput = 1f * cb.overrideThrottle;
				}
			}
			if (enableControls && touch.phase != TouchPhase.Ended && brakeButton.texture.enabled && brakeButton.texture.HitTest(touch.position)) {
				brakeInput = 1f;
			}
			if (enableControls && touch.phase != TouchPhase.Ended && reverseButton.texture.enabled && reverseButton.texture.HitTest(touch.position)) {
				// Reverse mirrors throttle: brake while moving forward, ask for a gear down when
				// nearly stopped, and give throttle only in gear 0.
				if (drivetrain.gear >= 1 && drivetrain.velo > 1f) { // break instead change to reverse
					brakeInput = 1f;
				} else if (drivetrain.gear != 0 && drivetrain.velo < 2f) {
					keepGearRev = true;
				} else if (drivetrain.gear == 0) { // gear == 0, straight reverse
					throttleInput = 1f;
				}
			}
			

			switch (inputType) {
			case 0: // wheel
				// Wheel touch, first touch check
				if(this.enableControls == true) {
					if (touch.phase == TouchPhase.Began) {
						if (wheelTouchArea.Contains(new Vector2(touch.position.x, Screen.height - touch.position.y))) {
							// Starting from the current finger angle makes the first drag frame
							// add nothing.
							wheelTempAngle = Vector2.Angle(Vector2.up, touch.position - wheelCenter);
							wheelTouchId = touch.fingerId;
							wheelBeingHeld = true;
						}
					}
					// Wheel touch, drag
					if (wheelBeingHeld && touch.fingerId == wheelTouchId) {
						float tempAngle = Vector2.Angle(Vector2.up, touch.position - wheelCenter);
						// If touch position is too near of wheel center we will not change the angle
						if (Vector2.Distance(touch.position, wheelCenter) > 20.0f) {
							if (touch.position.x > wheelCenter.x) {
								wheelAngle -= (tempAngle - wheelTempAngle);
							} else {
								wheelAngle += (tempAngle - wheelTempAngle);
							}
						}
						// Borders
						if (wheelAngle > steeringWheel.maximumAngle) {
							wheelAngle = steeringWheel.maximumAngle;
						} else if (wheelAngle < -steeringWheel.maximumAngle) {
							wheelAngle = -steeringWheel.maximumAngle;
						}
						// Updated even near the centre, so the angle doesn't jump once the finger
						// moves out again.
						wheelTempAngle = tempAngle;
					}
				}
				// Touch ended or cancelled, check id, maybe we are no longer holding the wheel
				if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
					// Only the finger that grabbed the wheel releases it.
					if (touch.fingerId == wheelTouchId) {
						wheelBeingHeld = false;
						wheelTouchId = -1;
					}
				}
				break;
			case 1: // tilt

				break;
			case 2: // buttons
				if (this.enableControls == true && touch.phase != TouchPhase.Ended && steerArrowLeft.texture.enabled && steerArrowLeft.texture.HitTest(touch.position)) {
					// If both arrows are pressed, the right arrow wins because it is tested last.
					steerInput = -1f;
				}
				if (this.enableControls == true && touch.phase != TouchPhase.Ended && steerArrowRight.texture.enabled && steerArrowRight.texture.HitTest(touch.position)) {
					steerInput = 1f;
				}
				break;
			}

			if(this.enableControls == true && touch.phase != TouchPhase.Ended) {
				// Tested against raw touch coordinates, with no y flip, and never with the finger
				// holding the wheel.
				if(this.spinTouchArea.Contains(touch.position)) {
					if(touch.fingerId != this.wheelTouchId) {
						// At most 15 degrees per frame per touch.
						cam.yawAngle += Mathf.Clamp(touch.deltaPosition.x, -15f, 15f);
					}
				}
			}

			// Only on Began, so holding the button doesn't reset the camera every frame.
			if(this.enableControls == true && touch.phase == TouchPhase.Began && camReset.texture.enabled && camReset.texture.HitTest(touch.position)) {
				cam.topView = false;
				cam.yawAngle = 0f;
			}

			if(this.enableControls == true && touch.phase == TouchPhase.Began && camTop.texture.enabled && camTop.texture.HitTest(touch.position)) {
				cam.topView = true;
				cam.yawAngle = 0f;
			}
		}
		
		// add touch buttons events to targetGear if any
		targetGear = drivetrain.gear;
		
		// Pressing both throttle and reverse cancels the gear request.
		if (keepGear && !keepGearRev) {
			targetGear++;
		} else if (keepGearRev && !keepGear) {
			targetGear--;
		}

		// Automatic wheel return to 0.0f angle
		if (inputType == 0) {
			if (wheelBeingHeld == false && !Mathf.Approximately(0.0f, wheelAngle)) {
				// wheelFreeSpeed is degrees per second: 500 at 0.02 s per frame eases 10 degrees.
				float deltaAngle = steeringWheel.wheelFreeSpeed * Time.deltaTime;
				// prevent angle to overshoot and start rotating in opposite direction
				if (Mathf.Abs(deltaAngle) > Mathf.Abs(wheelAngle)) {
					wheelAngle = 0.0f;
					return;
				}
				if (wheelAngle > 0.0f) {
					wheelAngle -= deltaAngle;
				} else {
					wheelAngle += deltaAngle;
				}
			}
		}
	}

	void convertedWheelAngle() {
		float maxBigSpin = -steeringWheel.maximumAngle - steeringWheel.maximumAngle;
		// For maximumAngle 500 this is -wheelAngle / 500, so the full range ±500 maps to ∓1.
		this.wheelAngleConverted = -wheelAngle * (-2f / maxBigSpin);
	}

	void OnGUI() {
		
		if (inputType == 0) {
			if (wheelDraw) {
				Matrix4x4 temp = GUI.matrix;
				// The matrix is saved and restored so the rotation only affects the wheel texture.
				GUIUtility.RotateAroundPivot(-wheelAngle, wheelPosition.center + steeringWheel.deltaPivot);
				GUI.DrawTexture(wheelPosition, steeringWheel.texture);
				GUI.matrix = temp;
			}
		}
	}

	public void hudVisibility(bool show) {
		// Alpha 0 hides the buttons; enableControls below stops their touches from acting.
		Color tempColor = new Color(0.5f, 0.5f, 0.5f, (show) ? .4f : 0f);
		throttleButton.texture.color = tempColor;
		camTop.texture.color = tempColor;
		camReset.texture.color = tempColor;
		reverseButton.texture.color = tempColor;
		brakeButton.texture.color = tempColor;
		// In modes 0 and 1 Awake has destroyed the arrow objects, so only button mode recolours
		// them.
		if (GlobalInit.Setting.InputHud == 2) {
			steerArrowLeft.texture.color = tempColor;
			steerArrowRight.texture.color = tempColor;
		}
		this.enableControls = this.wheelDraw = show;
	}
	
	IEnumerator LateResize () {
		float ssMul = GlobalInit.Setting.SizeMul;
		// With SizeMul 1 and ControlButtonSize 3 this gives 112 + 18 = 130 pixels, centred on each
		// button's position.
		int buttonSize = Mathf.FloorToInt(112.0f * ssMul) + Mathf.FloorToInt(6.0f * ssMul) * GlobalInit.Setting.ControlButtonSize;
		Rect fixedRect = new Rect(-(buttonSize * 0.5f), -(buttonSize * 0.5f), buttonSize, buttonSize);
		yield return new WaitForSeconds(1f);
		// Unity's object test is false for the arrow textures destroyed in Awake, so those are
		// skipped.
		if (throttleButton.texture) {
			throttleButton.texture.pixelInset = fixedRect;
		}
		if (brakeButton.texture) {
			brakeButton.texture.pixelInset = fixedRect;
		}
		if (reverseButton.texture) {
			reverseButton.texture.pixelInset = fixedRect;
		}
		if (steerArrowLeft.texture) {
			steerArrowLeft.texture.pixelInset = fixedRect;
		}
		if (steerArrowRight.texture) {
			steerArrowRight.texture.pixelInset = fixedRect;
		}
	}
}

/*
 * Makes this camera follow a target found by the name "camTarget", in one of three views chosen by
 * the public flags: a damped chase view behind the target, a near-vertical top view, or a fixed
 * spot that only turns to look at the target. Other code sets the carSpec fields and calls
 * applySettings to copy them into the live distance, height and pitch, and may set reverse so the
 * chase view flips to face backwards. Field of view is changed either by coroutine fades or, in
 * the chase and top views, by direct assignment each frame.
 */
using UnityEngine;
using System.Collections;

public class CameraController : MonoBehaviour
{
	public Transform camTarget; // the car itself
	public Transform topViewTarget; // the car itself
	
	public bool switchToStatic;
	public bool topView;
	
	//cam setting
	public float distance;
	public float height;
	public float yawAngle; // camera rotation
	public float pitchAngle;
	[HideInInspector]
	public float x;
	[HideInInspector]
	public float y;
	private float currentYawRotationAngle;
	private float wantedYawRotationAngle;

	private float currentHeight;
	private float wantedHeight;
	
	[HideInInspector]
	public Transform myTransform;
	[HideInInspector]
	public Transform myStaticTransform;
	
	private Quaternion rotation;
	
	private float rotationDamping = 4.5f;
	private float heightDamping = 2f;

	public float fovApplySpeed = 0.8f;

	[HideInInspector]
	public bool reverse;
	private bool setYaw = false;
	private bool automaticReverse;
	
	[HideInInspector]
	public float carSpecDistance = 10f;
	[HideInInspector]
	public float carSpecHeight = 4f;
	[HideInInspector]
	public float carSpecPitch = -2f;

	[HideInInspector]
	public float carSpecFov = 40f;

	[HideInInspector]
	public float carSpecTopViewHeight = 8f;

	[HideInInspector]
	public float carSpecTopViewFov = 50f;
	
	private float addHeight;
	
	
	void Start()
	{
		// Both fields refer to the same transform, so moving myTransform also moves
		// myStaticTransform.
		myTransform = transform;  // Camera position  //transform="doesn't move"
		myStaticTransform = transform;  // static main position of camera
		automaticReverse = GlobalInit.Setting.AutoReverse == 1;

		camera.nearClipPlane = 2f;
		camera.farClipPlane = 100;
	}


	//this function will override the inspector values from the current loaded car class
	public void applySettings(bool startUp)
	{
		distance = carSpecDistance;
		height = carSpecHeight;
		pitchAngle = carSpecPitch;
		yawAngle = 0;
		if (startUp)
		{
			// On startup the view sweeps in from a close, high, steeply pitched position; later
			// calls jump straight to the new values.
			StartCoroutine(applySettingsSmooth());
		}
		StartCoroutine(applyFov(carSpecFov));
	}


	public IEnumerator applySettingsSmooth()
	{
		float t = 0f;
		// t grows by twice the frame time, so the sweep lasts about 0.525 s; Lerp clamps t above
		// 1, so the last frames hold the spec values.
		while (t < 1.05f)
		{
			t += Time.deltaTime * 2.0f;
			distance = Mathf.Lerp(0.5f, carSpecDistance, t);
			height = Mathf.Lerp(18.5f, carSpecHeight, t);
			pitchAngle = Mathf.Lerp(-14f, carSpecPitch, t);
			yield return new WaitForEndOfFrame();
		}
	}

	public void overrideFov(float fov)
	{
		StartCoroutine(applyFov(fov));
	}

	public IEnumerator applyFov(float newFov)
	{
		float lerp = 0f;
		float oldFov = camera.fieldOfView;
		// With fovApplySpeed 0.8 the fade takes about 1.25 s.
		while (lerp < 1f)
		{
			lerp += Time.deltaTime * fovApplySpeed;
			camera.fieldOfView = Mathf.Lerp(oldFov, newFov, lerp);
			yield return new WaitForEndOfFrame();
		}
	}
	

	void LateUpdate()
	{
		if (camTarget != null)
		{
			if (!switchToStatic && !topView)
			{
				// The yaw is only forced when reverse changes, so a yawAngle set by other code
				// stays until the next change of direction.
				if (automaticReverse && (reverse != setYaw))
				{
	                if (reverse)
	                {
	                    yawAngle = 180.0f;
	                }
	                else
	                {
	                    yawAngle = 0.0f;
	                }
					setYaw = reverse;
				}

                // Wraps 180 to -180, the same direction, keeping yawAngle in [-180, 180) for any
                // value below 540.
                if (yawAngle >= 180)
                {
                    yawAngle -= 360.0f;
                }
				
				wantedYawRotationAngle = camTarget.eulerAngles.y + yawAngle;  // rotate behind the car (Y-rotation)
				currentYawRotationAngle = myTransform.eulerAngles.y;

				wantedHeight = camTarget.position.y + height;
				currentHeight = myTransform.position.y;

				// Each frame closes a share of the gap equal to the damping times the frame time;
				// at 60 fps that is about 7.5 % for yaw and 3.3 % for height.
				currentYawRotationAngle = Mathf.LerpAngle(currentYawRotationAngle, wantedYawRotationAngle, rotationDamping * Time.deltaTime);  
				currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);

				Quaternion currentRotation = Quaternion.Euler(0.0f, currentYawRotationAngle, 0.0f);

				myTransform.position = camTarget.position;
				// Steps back along the damped yaw so the camera sits distance units behind the
				// target.
				myTransform.position -= currentRotation * Vector3.forward * distance;
				myTransform.position = new Vector3(myTransform.position.x, currentHeight, myTransform.position.z);
	                
				// A negative pitchAngle aims below the camera height; with height 4 and pitch -2
				// it aims 2 units above the target.
				myTransform.LookAt(new Vector3(camTarget.position.x, camTarget.position.y + height + pitchAngle,camTarget.position.z));
				// In chase view this sets carSpecFov in any frame where the field of view differs
				// from it.
				if (camera.fieldOfView != carSpecFov)
				camera.fieldOfView = carSpecFov;
			}
			else if (!switchToStatic && topView)
			{
				if (camera.fieldOfView != carSpecTopViewFov)
				camera.fieldOfView = carSpecTopViewFov;
				
				// A target at y 3 adds 3, at y 10 adds 4, and at or below y 2 adds nothing.
				if (camTarget.position.y > 2f)
				{
					addHeight = Mathf.Clamp(camTarget.position.y, 2f, 4f);
				}
				else
				{
					addHeight = 0f;
				}
				
				// The height eases toward its goal at three times the frame time but never drops
				// below 6, while x and z snap to the target each frame.
				myTransform.position = new Vector3(topViewTarget.position.x,
														Mathf.Max(Mathf.Lerp(myTransform.position.y, 
																			 (carSpecTopViewHeight + addHeight), 
																				Time.deltaTime * 3f), 
																   6.0f), 
								topViewTarget.position.z);				
				myTransform.rotation = Quaternion.Euler(88, topViewTarget.rotation.eulerAngles.y, 0);
			}
			else
			{
				myTransform.LookAt(camTarget.position);
			}
		}
		else
		{
			// Searches each frame until an object with that name exists, then uses it for both the
			// chase and the top-view target.
			if(GameObject.Find("camTarget")==true)
				topViewTarget = camTarget = GameObject.Find("camTarget").transform;
		}
	}

}

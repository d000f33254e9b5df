/*
 * Turns a gate into a spring-loaded hinge at startup when the global quality is above the
 * inspector threshold, adding a Rigidbody and a HingeJoint built from the public fields. At or
 * below the threshold it logs and removes only this component, and the gate gets no physics.
 * Before that, a gate marked closed is turned to closedAngle about Y when LoadCar is below 3.
 */
using UnityEngine;

public class GateController : MonoBehaviour {
	public DisableAtQuality disableAtQuality;
	
	public float spring;
	public float damp;
 	public float targetPos;
 	public float minLimit;
	public float maxLimit;
	public float mass;
 	public bool useConstains = true;
	public bool isClosed;
	public float closedAngle;
	public Vector3 axis = new Vector3(0,1,0);
	int qualityTreshold;
	
	
	public enum DisableAtQuality
	{
		Never,
		Low,
		Normal,
		High
	}
	
 	void Start () 
	{
 		gameObject.isStatic = false;
		
		
		bool secured = GlobalInit.GameState.LoadCar < 3;
		// Only the Y angle changes; X and Z keep their current values.
		if(isClosed && secured)
		{
			transform.rotation = Quaternion.Euler(new Vector3(transform.rotation.eulerAngles.x, closedAngle, transform.rotation.eulerAngles.z));
		}
        
        switch (disableAtQuality)
        {
            case GateController.DisableAtQuality.Low:
                qualityTreshold = 0;
                break;
            case GateController.DisableAtQuality.Normal:
                qualityTreshold = 1;
                break;
            case GateController.DisableAtQuality.High:
                qualityTreshold = 2;
                break;
            case GateController.DisableAtQuality.Never:
                qualityTreshold = -1;
                break;
			default:
				qualityTreshold = 0;
				break;
		}
		
		// Example: High gives 2, so only quality 3 or above gets physics; Never gives -1, so every
		// quality from 0 up does.
		if(GlobalInit.Setting.Quality > qualityTreshold)
		{
 			gameObject.AddComponent<Rigidbody>();
			Rigidbody rb = rigidbody;
			rb.mass = mass;
			rb.interpolation = RigidbodyInterpolation.Interpolate;
			// FreezeAll with FreezeRotationY removed by XOR leaves only rotation about Y free.
			rb.constraints = useConstains ? RigidbodyConstraints.FreezeAll ^ RigidbodyConstraints.FreezeRotationY : RigidbodyConstraints.None;
			
			gameObject.AddComponent<HingeJoint>();
			HingeJoint j = hingeJoint;
			j.anchor = Vector3.zero;
			j.axis = axis;
			j.useSpring = true;
			j.useLimits = true;
			
			// The spring pulls the hinge toward targetPos, and with useLimits on it cannot swing
			// past minLimit or maxLimit.
			JointSpring spr = new JointSpring();
			spr.spring = spring;
			spr.damper = damp;
			spr.targetPosition = targetPos;
			j.spring = spr;
			
			JointLimits lm = new JointLimits();
			lm.min = minLimit;
			lm.max = maxLimit;
			j.limits = lm;
				
			
 		}
		else
		{		
			Debug.Log(name + ": Interactivity disabled at '" + disableAtQuality + "' quality.");
			Destroy(this);
		}
	}
}

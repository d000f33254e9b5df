/*
 * Turns a prop into a sprung, limited hinge when the quality setting is above a threshold chosen
 * in the inspector; otherwise it removes only this component. Start maps disableAtQuality to that
 * threshold. It then adds a Rigidbody whose frozen axes come from Constraints, and a HingeJoint
 * whose spring and limits come from the public fields.
 */
using UnityEngine;

public class StaticsController : MonoBehaviour {
	public DisableAtQuality disableAtQuality;
	public enum DisableAtQuality {Never, Low, Normal, High}
	public Constraints constraints = new Constraints();
	[System.Serializable]
	public class Constraints {
		public bool PosX = false;
		public bool PosY = true;
		public bool PosZ = false;
		public bool RotX = true;
		public bool RotY = false;
		public bool RotZ = true;
	}

	int qualityTreshold;

	public float spring = 50;
	public float damp = 25;
	public float targetPos = 0.5f;
	public float minLimit = -15;
	public float maxLimit = 15;

	public Vector3 Axis = new Vector3(1, 0.25f, 1);

	void Start() {
		switch (disableAtQuality) {
			// Quality must be strictly above the threshold: Low (0) gives physics from quality 1
			// up, and Never (-1) gives it at every quality from 0.
			case DisableAtQuality.Low: qualityTreshold = 0; break;
			case DisableAtQuality.Normal: qualityTreshold = 1; break;
			case DisableAtQuality.High: qualityTreshold = 2; break;
			case DisableAtQuality.Never: qualityTreshold = -1; break;
			default: qualityTreshold = 0; break;
		}

		if(GlobalInit.Setting.Quality > qualityTreshold) {
			gameObject.AddComponent<Rigidbody>();
			// The rigidbody property returns the Rigidbody added on the line above.
			Rigidbody rb = rigidbody;
			rb.mass = 50;
			rb.interpolation = RigidbodyInterpolation.Interpolate;
			// Each true flag ORs in its freeze flag; the defaults freeze Y position and X and Z
			// rotation.
			rb.constraints = (constraints.PosX ? RigidbodyConstraints.FreezePositionX : RigidbodyConstraints.None) |
			(constraints.PosY ? RigidbodyConstraints.FreezePositionY : RigidbodyConstraints.None) |
			(constraints.PosZ ? RigidbodyConstraints.FreezePositionZ : RigidbodyConstraints.None) |
			(constraints.RotX ? RigidbodyConstraints.FreezeRotationX : RigidbodyConstraints.None) |
			(constraints.RotY ? RigidbodyConstraints.FreezeRotationY : RigidbodyConstraints.None) |
			(constraints.RotZ ? RigidbodyConstraints.FreezeRotationZ : RigidbodyConstraints.None);

			gameObject.AddComponent<HingeJoint>();
			HingeJoint hj = hingeJoint;
			// The hinge turns about the object's own origin, along Axis.
			hj.anchor = Vector3.zero;
			hj.axis = Axis;
			hj.useSpring = true;
			hj.useLimits = true;
			JointSpring jspring = new JointSpring();
			jspring.spring = spring;
			jspring.damper = damp;
			// The spring pulls toward targetPos with the given stiffness and damping, and the
			// hinge angle stays between minLimit and maxLimit degrees.
			jspring.targetPosition = targetPos;
			hj.spring = jspring;
			JointLimits jlimits = new JointLimits();
			jlimits.min = minLimit;
			jlimits.max = maxLimit;
			hj.limits = jlimits;
		} else {
			Debug.Log (name + ": Interactivity disabled at '" + disableAtQuality.ToString () + "' quality.");
			// Only this script is destroyed; the object stays in place without physics.
			Destroy (this);
		}
	}
}

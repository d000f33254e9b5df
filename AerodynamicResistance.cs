/*
 * Applies air drag each physics step as a force of 0.5 × Cx × Area × air density × speed² against
 * the velocity, with air density read from the CarDynamics on the same object.
 */
using UnityEngine;

public class AerodynamicResistance:MonoBehaviour
{
		
		public float Cx = 0.3f;
		public float Area = 1.858f;
		public float dragForce;
		private Rigidbody body;
		private CarDynamics cardynamics;

		// Use this for initialization
		void Start ()
		{
				body = rigidbody;
				cardynamics = GetComponent<CarDynamics> ();
		}
	
		// Update is called once per frame
		void FixedUpdate ()
		{
				if (body.velocity.sqrMagnitude <= 0.001f) {
						dragForce = 0f;
				} else {
						// For example, with air density 1.2 and speed 20, drag is 0.5 × 0.3 ×
						// 1.858 × 1.2 × 400, about 133.8.
						dragForce = 0.5f * Cx * Area * cardynamics.airDensity * body.velocity.sqrMagnitude;
				}		
		
				body.AddForce (-dragForce * body.velocity.normalized);
		}

}

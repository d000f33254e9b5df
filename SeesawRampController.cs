using UnityEngine;
using System.Collections;

/// <summary>
/// Swings the object on local X between StartAngle and EndAngle forever. Each leg starts the next
/// coroutine, so the loop ends only when the object is disabled or destroyed.
/// </summary>
public class SeesawRampController : MonoBehaviour {
	
	private Transform Element; 
	
    public float BeginningAngle;
	public float StartOffsetTime; // Time between level start and launching animation
	public float WaitAtStartTime;
	public float TravelStartToEndTime;
	public float WaitAtEndTime;
	public float TravelEndToStartTime; 
	
	public float EndAngle = 10f;
	public float StartAngle = -10f;
	
	// Use this for initialization
	void Start () {
		
		Element = transform; 
        // The initial pose is applied immediately. The first swing then travels from here to
        // EndAngle.
        Element.localRotation = Quaternion.Euler(new Vector3(BeginningAngle,0,0));

        StartCoroutine(Delay());
	}
	
	public IEnumerator Delay()
	{
		if(StartOffsetTime > 0)
		{
			yield return new WaitForSeconds(StartOffsetTime);
		}
		
		StartCoroutine(TravelToEnd(Element, EndAngle, TravelStartToEndTime)); 
	}

 	
	// Rotate the element from current Angle to End Angle on the X axis 
	public IEnumerator TravelToEnd(Transform transform, float angle, float timeToMove)
	{
		// Start angles are re-read each leg. A leg time of zero makes t jump straight to 1 in the
		// first frame.
		Vector3 currentAngle = transform.localRotation.eulerAngles;
		Vector3 targetAngle = new Vector3 (angle, 0, 0);
		
		float t = 0f; 
		while( t<1f)
		{
			t+= Time.deltaTime / timeToMove;
			transform.localRotation = Quaternion.Lerp(Quaternion.Euler(currentAngle), Quaternion.Euler(targetAngle),t);
			yield return new WaitForEndOfFrame();
		}
		
		// Snaps to the exact target, since t usually overshoots 1 on the last step.
		transform.localRotation = Quaternion.Euler(new Vector3 (angle, 0, 0));
		StartCoroutine(WaitAtEndPosition());
	}
		
		// Waits at the end Position and launch the Coroutine which rotates it to the start angle 
		public IEnumerator WaitAtEndPosition()
		{
			yield return new WaitForSeconds(WaitAtEndTime);
			StartCoroutine(TravelToStart(Element, StartAngle, TravelEndToStartTime));
		}
	
	// Rotate the element from current Angle to Start Angle on the X axis 
	public IEnumerator TravelToStart(Transform transform, float angle, float timeToMove)
	{
		Vector3 currentAngle = transform.localRotation.eulerAngles;
		Vector3 targetAngle = new Vector3 (angle, 0, 0);
		
		float t = 0f; 
		while( t<1f)
		{
			t+= Time.deltaTime / timeToMove;
			transform.localRotation = Quaternion.Lerp(Quaternion.Euler(currentAngle), Quaternion.Euler(targetAngle),t);
			yield return new WaitForEndOfFrame();
		}
		
		transform.localRotation = Quaternion.Euler(new Vector3 (angle, 0, 0));
		
		StartCoroutine(WaitAtStartPosition());
	}
	
		// Waits at the position and launch the Coroutine which rotates it back to the end angle 
		public IEnumerator WaitAtStartPosition()
		{
			yield return new WaitForSeconds(WaitAtStartTime);
			StartCoroutine(TravelToEnd(Element, EndAngle, TravelStartToEndTime));
		}
		
}

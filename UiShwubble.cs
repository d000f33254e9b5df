/*
 * Slides the object's world position along x or y between StartPosition and TargetPosition with a
 * coroutine, after Start snaps it to StartPosition and may begin the first slide. shwubbleIn and
 * shwubbleOut begin from wherever the object currently is. While a slide runs, they store only the
 * latest direction, and queueLastOrder replays it between the full endpoints once isShwubbling
 * clears. FinalPos reports whether the last finished slide ended at the target, and each new in or
 * out request resets it.
 */
using UnityEngine;
using System.Collections;

public class UiShwubble : MonoBehaviour
{
	public enum ShwubbleAxis {
			Horizontal,
			Vertical
		}

	public float StartPosition = 0.1f;
		public bool ActualPositionIsTarget = true;
		public float TargetPosition = 0.5f;
	public float TravelDuration = 1.0f;
	public bool AutomaticStart = true;
	public bool OffsetOnce;
	public float StartingOffset;
	public bool AnimateLocal;
	public bool DestroyOnTarget;
		
	[HideInInspector]
	public bool FinalPos;
	public ShwubbleAxis AlongAxis = ShwubbleAxis.Horizontal;
	
	private bool useOffset;
	private bool isShwubbling;
	private bool queueOrderDir;
	private bool queued;
	
	private Transform my;
	
	// Use this for initialization
	void Start () {
		
		my = this.transform;
		
		TravelDuration = Mathf.Clamp(TravelDuration,0.001f,10);
		this.useOffset = StartingOffset>0;
		
		if ( ActualPositionIsTarget ) {
			// The target is the current world coordinate on the chosen axis, read before the
			// object is moved to the start.
			TargetPosition = (AlongAxis == ShwubbleAxis.Horizontal)?my.position.x:my.position.y;
		}
		
		if ( AnimateLocal ) {
			// AnimateLocal shifts both ends by the parent's world position on that axis. For
			// example, parent x 0.2 turns start 0.1 into 0.3. Without a parent the shift is 0. A
			// target taken from the current position is already a world position.
			float localCorrectPos = (AlongAxis == ShwubbleAxis.Horizontal)?((transform.parent)?transform.parent.position.x:0):((transform.parent)?transform.parent.position.y:0);
			
			StartPosition += localCorrectPos;
			if ( !ActualPositionIsTarget ) TargetPosition += localCorrectPos;
		}
		
		if ( AlongAxis == ShwubbleAxis.Horizontal ) {
			// Only the animated axis changes; the other coordinates are kept.
			transform.position = new Vector3( StartPosition, my.position.y, my.position.z );
		} else {
			transform.position = new Vector3( my.position.x, StartPosition, my.position.z );
		}
		
		if ( DestroyOnTarget || AutomaticStart ) {
			StartCoroutine(shwubble(StartPosition,TargetPosition,true));
		}
	}
	
	public void shwubbleIn() {
		this.FinalPos = false;
		if ( !isShwubbling ) {
			// Starting from the current coordinate avoids a jump when the object is not at an
			// endpoint.
			float currentPosition = (AlongAxis == ShwubbleAxis.Horizontal)?transform.position.x:transform.position.y;
			StartCoroutine(shwubble(currentPosition,TargetPosition,true));
		} else {
			queueOrderDir = true;
			if ( !queued ) {
				StartCoroutine( queueLastOrder() );
			}
		}
	}
	
	public void shwubbleOut(){
		this.FinalPos = false;
		if ( !isShwubbling ) {
			float currentPosition = (AlongAxis == ShwubbleAxis.Horizontal)?transform.position.x:transform.position.y;
			StartCoroutine(shwubble(currentPosition,StartPosition,false));
		} else {
			queueOrderDir = false;
			if ( !queued ) {
				StartCoroutine( queueLastOrder() );
			}
		}
	}

	IEnumerator queueLastOrder () {
		
		queued = true;
		while ( isShwubbling ) {
			yield return new WaitForEndOfFrame();
		}
		
		// The queued slide starts at its endpoint, so the object jumps there first if it is
		// elsewhere.
		if ( queueOrderDir ) {
			StartCoroutine(shwubble(StartPosition,TargetPosition,true));
		} else {
			StartCoroutine(shwubble(TargetPosition,StartPosition,false));
		}
		queued = false;
	}

	IEnumerator shwubble(float from, float to, bool toFinalPos){
		// shwubbleing started
		isShwubbling = true;
				
		/// Use Offset
		if ( this.useOffset ) {
			yield return new WaitForSeconds (StartingOffset);
		}
			
		float timeStamp = Time.time;
		
		float lerp = 0.0f;
		while (lerp < 1.0) {
			
			// Time in %
			lerp = (Time.time-timeStamp) / TravelDuration;
			
			if (AlongAxis == ShwubbleAxis.Horizontal) {
				transform.position = new Vector3( Mathf.Lerp(from,to,lerp), my.position.y, my.position.z );
			} else {
				transform.position = new Vector3( my.position.x, Mathf.Lerp(from,to,lerp), my.position.z );
			}
			
			yield return new WaitForEndOfFrame();
		}
		
		// final pos
		if (AlongAxis == ShwubbleAxis.Horizontal) {
			transform.position = new Vector3( to, my.position.y, my.position.z );
		} else {
			transform.position = new Vector3( my.position.x, to, my.position.z );
		}
		
		// Offset once?
		if ( useOffset && OffsetOnce ) {
			this.useOffset = false;
		}
		
		// FinalPos becomes true only when a slide toward TargetPosition completes.
		FinalPos = toFinalPos;
		isShwubbling = false;
		
		// Destroy on reaching the target?
		if ( DestroyOnTarget && toFinalPos ) {
			Destroy(this);
		}
	}
	
}

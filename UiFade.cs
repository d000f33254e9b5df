/*
 * Fades the color of a GUIText, or else a GUITexture, on the same object between StartingColor and
 * TargetColor with a coroutine. Start sets the start color, may take the target from the current
 * color and may launch the first fade. FadeIn and FadeOut start a fade at once when idle. While
 * one runs, they record only the latest direction, and a single queueLastOrder coroutine starts
 * that fade once colorIsShwubbling clears.
 */
using UnityEngine;
using System.Collections;

public class UiFade : MonoBehaviour
{
	
	public Color StartingColor = Color.clear;
	public bool UseAcutalColorAsTarget = true;
	public Color TargetColor = Color.grey;
	public float TravelDuration = 1.0f;
	public bool AutomaticStart = true;
	public bool OffsetOnce;
	public float StartingOffset;
	public bool DestroyOnTarget;
	public bool DestroyCompletely;
	public bool FadeEqualActive;
	private bool useOffset;
	private bool isText;
	private bool colorIsShwubbling;
	private bool queueOrderDir;
	private bool queued;
	
	// Use this for initialization
	void Start () {
		
		// When both components exist, the GUIText is the one faded.
		isText = GetComponent<GUIText>() != null;
		
		if ( GetComponent<GUIText>() == null && GetComponent<GUITexture>() == null ) {
			// Without either component there is nothing to color, so only this script is removed.
			Destroy (this);
			return;
		}
		
		
		// Keeps the divisor in the fade loop above zero; for example, a duration of 0 becomes
		// 0.001 seconds.
		TravelDuration = Mathf.Clamp(TravelDuration,0.001f,10);
		this.useOffset = StartingOffset>0;
		
		if ( UseAcutalColorAsTarget ) {
			TargetColor = isText?guiText.color:guiTexture.color;
		}
		
		if ( isText ) {
			guiText.color = StartingColor;
		} else {
			guiTexture.color = StartingColor;
		}
		
		if ( DestroyOnTarget || AutomaticStart || DestroyCompletely ) {
			StartCoroutine(shwubbleColor(StartingColor,TargetColor,true));
		}
	}
	
	/// <summary>
	/// Sets the start color at once; a fade that is still running writes over it on its next frame.
	/// </summary>
	public void HideImmediate () {
		if ( isText ) {
			guiText.color = StartingColor;
		} else {
			guiTexture.color = StartingColor;
		}
	}
		
	public void FadeIn() {
		
		if ( !colorIsShwubbling ) {
			StartCoroutine(shwubbleColor(StartingColor,TargetColor,true));
		} else {
			queueOrderDir = true;
			if ( !queued ) {
				StartCoroutine( queueLastOrder() );
			}
		}
	}
	
	public void FadeOut(){
		
		if ( !colorIsShwubbling ) {
			StartCoroutine(shwubbleColor(TargetColor,StartingColor,false));
		} else {
			queueOrderDir = false;
			if ( !queued ) {
				StartCoroutine( queueLastOrder() );
			}
		}
	}

	IEnumerator queueLastOrder () {
		
		queued = true;
		while ( colorIsShwubbling ) {
			yield return new WaitForEndOfFrame();
		}
		
		// The queued fade always runs between the full endpoints, whatever color is showing.
		if ( queueOrderDir ) {
			StartCoroutine(shwubbleColor(StartingColor,TargetColor,true));
		} else {
			StartCoroutine(shwubbleColor(TargetColor,StartingColor,false));
		}
		queued = false;
	}

	IEnumerator shwubbleColor(Color from, Color to, bool state){
		// shwubbleing started
		colorIsShwubbling = true;

		/// Use Offset
		if ( this.useOffset ) {
			yield return new WaitForSeconds (StartingOffset);
		}
				
		if ( isText ) {
			// With FadeEqualActive, a fade in enables the component before it becomes visible,
			// while a fade out leaves it enabled until the final step.
			if ( FadeEqualActive && state ) {
				guiText.enabled = state;
			}
		} else {
			if ( FadeEqualActive && state ) {
				guiTexture.enabled = state;
			}
		}
			
		float timeStamp = Time.time;
		
		float lerp = 0.0f;
		while (lerp < 1.0) {
			
			// Time in %
			lerp = (Time.time-timeStamp) / TravelDuration;
			
			if (isText) {
				guiText.color = Color.Lerp(from,to,lerp);				
			} else {
				guiTexture.color = Color.Lerp(from,to,lerp);
			}
			
			yield return new WaitForEndOfFrame();
		}
		
		// final pos
		if (isText) {
			guiText.color = to;	
			if ( FadeEqualActive ) {
				guiText.enabled = state;
			}
		} else {
			guiTexture.color = to;
			if ( FadeEqualActive ) {
				guiTexture.enabled = state;
			}
		}
		
		// Offset once?
		if ( useOffset && OffsetOnce ) {
			// After the first completed fade with OffsetOnce, later fades start without the delay.
			this.useOffset = false;
		}
		
		colorIsShwubbling = false;
		
		// Destory complete GO?
		if ( DestroyCompletely ) {
			// Either destroy option acts after the first completed fade, including the one Start
			// launches.
			Destroy(gameObject);
		}
		
		// Destroy?
		if ( DestroyOnTarget ) {
			Destroy(this);
		}
	}
}

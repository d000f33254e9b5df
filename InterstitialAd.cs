using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Events from InterstitialManager that start coroutines or call LoadAd are queued through
/// MarshalEventToUnity and run later in Update.
/// </summary>
public class InterstitialAd : MonoBehaviour, InterstitialManager.IInterstitialAdListener {
	public bool OpenAutomaticallyWhenReady;
	public bool DoNotDestroy;
	public string MyInterstitialAdUnit = "ca-app-pub-0000000000000000/0000000000";
	public int MinDelayBetweenInterstitials = 60;

	private string info = "Initializing interstitial..";
	private bool isDuplicate;

	// Internal
	protected bool hasMarshalledEventsWaiting;
	protected List <Action> marshalledEvents = new List<Action>();

	private void Awake() {
		// Destroy multiple instances (e.g. coming from additional scene loads)
		if (FindObjectsOfType<InterstitialAd>().Any(o => o != this && !o.isDuplicate)) {
			isDuplicate = true;
			Destroy(gameObject);
			return;
		}

		if (DoNotDestroy) DontDestroyOnLoad(gameObject);
		
		// (Re-)Initialize
		ReInit();
	}

	/// <summary>
	/// Internal Update call for processing events (do not use, use Update() or coroutines in derived classes).
	/// </summary>
	private void Update() {
		if (IsReady && OpenAutomaticallyWhenReady) {
			InterstitialManager.OpenInterstitial();
		}
		
		// Actions are copied out under the lock and run outside it. Events queued while they run
		// wait for the next frame.
		if (hasMarshalledEventsWaiting) {
			Action[] actionsToCopy;
			lock(marshalledEvents)
			{
				actionsToCopy = marshalledEvents.ToArray();
				marshalledEvents.Clear();
				hasMarshalledEventsWaiting = false;
			}
			
			foreach(Action action in actionsToCopy) {
				// A throwing action is logged and does not stop the remaining actions.
				try {
					action();
				}
				catch(Exception e) {
					Debug.LogException(e, this);
				}
			}
		}
	}

	/// <summary>
	/// Automatically called when this gameObject is activated (e.g. re-entering a scene).
	/// </summary>
	private void OnEnable() {
		// This opens any ad that is already loaded before requesting the next one.
		if (OpenAutomaticallyWhenReady && IsReady) {
			InterstitialManager.OpenInterstitial();
		}
		InterstitialManager.LoadAd();
	}
	
	/// <summary>
	/// Debug GUI ads.
	/// </summary>
	private void OnGUI() {
		if (GUI.Button(new Rect(50, 100, 250, 40), "Open Overlay Banner Scene")) {
			Application.LoadLevel(1);
		}
	
		if (GUI.Button(new Rect(50, 150, 250, 40), "Open Separate Banner Scene")) {
			Application.LoadLevel(2);
		}

		if (GUI.Button(new Rect(50, 200, 250, 40), "Open Interstitial Scene")) {
			Application.LoadLevel(3);
		}

		// The Show button is enabled only when an ad is loaded and the delay has passed. Example:
		// with a delay of 60 and the last ad opened 45.3 s ago, the label reads "Not ready
		// (14sec)".
		GUI.enabled = IsReady;
		if (GUI.Button(new Rect(50, 250, 150, 40), GUI.enabled ? "Show Interstitial" : (InterstitialManager.IsReady ? "Not ready (" + Mathf.FloorToInt(MinDelayBetweenInterstitials - (float) DateTime.Now.Subtract(InterstitialManager.LastOpened).TotalSeconds) + "sec)" : "Not yet loaded.."))) {
			InterstitialManager.OpenInterstitial();
		}
		GUI.enabled = true;
		
		// Show info
		GUI.Label(new Rect(50, 300, Screen.width, 200), info);
	}

	/// <summary>
	/// Initializes the Interstitial Ad Manager with the settings from this game object.
	/// </summary>
	public void ReInit() {
		// Things have changed, so loading the Ad before trying to open it.
		InterstitialManager.Prepare(MyInterstitialAdUnit, this);
		InterstitialManager.LoadAd();
	}

	/// <summary>
	/// Ensures that execution of call is held for Update() (this is used for all events sent by the InterstitialManager).
	/// </summary>
	protected internal void MarshalEventToUnity(Action call) {
		lock(marshalledEvents) {
			marshalledEvents.Add(call);
			hasMarshalledEventsWaiting = true;
		}
	}
	
	/// <summary>
	/// Called internally to retry loading an Ad at a later time.
	/// </summary>
	protected IEnumerator RetryLater_Coroutine(int seconds) {
		Debug.Log(string.Format("Retrying to load interstitial ad in {0} sec..", seconds));
		yield return new WaitForSeconds(seconds);

		// A disabled component skips the retry; OnEnable loads again anyway.
		if (!enabled) {
			yield break;
		}

		Debug.Log("Retrying to load interstitial ad now.");
		InterstitialManager.LoadAd();
	}

    /// <summary>
    /// Overwrite to define what's happening when an (auto-)load request failed.
    /// </summary>
    public virtual void OnAdRequestFailed(InterstitialManager.AdRequestErrorCode errorCode) {
		// StartCoroutine has to run on Unity's thread, so the retry is queued.
		MarshalEventToUnity(() => {
			info = "Ad request failed with error " + errorCode;
			
			// Retry in one minute
			StartCoroutine(RetryLater_Coroutine(60));
		});
    }

    /// <summary>
    /// Overwrite to define what's happening when an (auto-)load request finished and the ad is ready to show.
    /// </summary>
    public virtual void OnAdReadyToShow(bool isPersonalized) {
		info = "Interstitial ready to show (" + (isPersonalized ? "personalized" : "non-personalized") + ").";
		
		Debug.Log ("Interstitial loaded (" + (isPersonalized ? "personalized" : "non-personalized") + ").");
		// This logs how long remains before the minimum delay allows auto-opening.
		if (OpenAutomaticallyWhenReady && !IsReady) {
			Debug.Log (string.Format("Next interstitial timeout is {0} seconds..", 
			                                          Mathf.FloorToInt(MinDelayBetweenInterstitials - (float) DateTime.Now.Subtract(InterstitialManager.LastOpened).TotalSeconds)));
		}
	}

	/// <summary>
	/// Overwrite to define what's happening when the Interstitial Ad is opening.
	/// </summary>
    public virtual void OnAdShowingInterstitial() {
		info = "Interstitial opening.";
    }
    
	/// <summary>
	/// Overwrite to define what's happening when the Interstitial Ad was opened and the user clicked somewhere leaving the app.
	/// </summary>
    public virtual void OnAdClickedLeavingApp() {
		info = "Interstitial was clicked.";
    }
    
	/// <summary>
	/// Overwrite to define what's happening when the Interstitial Ad was opened and the user returned to the app.
	/// </summary>
    public virtual void OnAdClosedReturningToApp() {
		info = "Returned from interstitial.";
		
		// Load a new Ad so we can show it the next time
		MarshalEventToUnity(() => {
			// Disabled components skip the reload, because OnEnable requests one.
			if (enabled) InterstitialManager.LoadAd();
		});
    }

	/// <summary>
	/// Gets a value indicating whether this instance is ready.
	/// </summary>
	/// <value><c>true</c> if this instance is ready; otherwise, <c>false</c>.</value>
	public virtual bool IsReady {
		get {
			// The comparison is strict: exactly MinDelayBetweenInterstitials seconds after opening
			// still counts as not ready.
			return InterstitialManager.IsReady && DateTime.Now.Subtract(InterstitialManager.LastOpened).TotalSeconds > MinDelayBetweenInterstitials;
		}
	}
}

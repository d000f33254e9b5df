/*
 * Keeps one banner component per scene set, which prepares the shared static BannerManager with
 * its inspector settings, then loads and shows an ad. Listener callbacks coming back through
 * BannerManager are queued under a lock and run in Update, so Unity calls such as StartCoroutine
 * happen there. A failed request schedules a reload after 60 seconds. Update also re-prepares a
 * full-width banner whenever the screen orientation changes, and enable, disable and app pause are
 * forwarded as show, hide, pause and resume.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// A wrapper that talks to the Admob Banner API in real time. - Android only!
/// Adds the dispatching of ad events, e.g. new ad or overlay, and resize events to the Unity thread. 
/// </summary>
public class BannerAd : MonoBehaviour, BannerManager.IBannerAdListener
{
    /// <summary>
    /// An instance unique identifier (set it manually if you need to control such in other instances!).
    /// </summary>
    [HideInInspector]
    public string Identity = Guid.NewGuid().ToString();

    /// <summary>
    /// Read only in Awake, so changing it later has no effect on this object.
    /// </summary>
    public bool DoNotDestroy;

    public BannerManager.BannerSize Size = BannerManager.BannerSize.FullWidth90dpMaxHeight;
    public BannerManager.BannerPlacement Placement = BannerManager.BannerPlacement.SeparateFromGameAtBottomCenter;
    /// <summary>
    /// Prepare packs only r, g and b into 0xRRGGBB and drops alpha; for example, (1, 0.5, 0)
    /// becomes 0xFF7F00 because 0.5 * 255 truncates to 127.
    /// </summary>
    public Color BackgroundColor = new Color(0f, 0f, 0f);

    public string MyAdUnit = "ca-app-pub-3940256099942544/6300978111";

    protected UnityEngine.ScreenOrientation lastOrientation;

    protected List<Action> marshalledEvents = new List<Action>();
    /// <summary>
    /// Checked in Update without the lock so frames with nothing queued skip locking; it is only
    /// set or cleared inside the lock.
    /// </summary>
    protected bool hasMarshalledEventsWaiting = false;

    private string info = "Initializing banner..";
    private bool isDuplicate;

    void Awake()
    {
        // Destroy duplicates
        if (FindObjectsOfType<BannerAd>().Any(o => o != this && !o.isDuplicate))
        {
            // Only the first banner component drives the shared static BannerManager; a duplicate
            // would prepare it again, and its OnEnable and OnDisable leave the banner alone.
            isDuplicate = true;
            Destroy(gameObject);
        }
        else
        {
            if (DoNotDestroy) DontDestroyOnLoad(gameObject);
            ReInit();
        }
    }

    void Update()
    {
        if (IsDynamicSize && lastOrientation != Screen.orientation)
        {
            Debug.Log("Screen orientation changed, reinitializing dynamic banner..");
            ReInit();
        }

        if (hasMarshalledEventsWaiting)
        {
            Action[] events;
            // Copying and clearing under the lock lets the callbacks run outside it; any event
            // they queue runs on the next frame.
            lock (marshalledEvents)
            {
                events = marshalledEvents.ToArray();
                marshalledEvents.Clear();
                hasMarshalledEventsWaiting = false;
            }
            foreach (var e in events)
            {
                // The queue is already cleared, so one throwing event must not drop the rest of
                // the batch.
                try
                {
                    e();
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex, this);
                }
            }
        }
    }

    void OnEnable()
    {
        // Awake has already flagged a duplicate by now, so it never touches the shared banner.
        if (isDuplicate) return;
        BannerManager.LoadAd();
        BannerManager.ShowBanner();
    }

    void OnDisable()
    {
        if (!isDuplicate) BannerManager.HideBanner();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            BannerManager.PauseAds();
        }
        else
        {
            BannerManager.ResumeAds();
        }
    }

    /// <summary>
    /// Only this size is rebuilt on rotation because its width follows the current screen width.
    /// </summary>
    public bool IsDynamicSize { get { return Size == BannerManager.BannerSize.FullWidth90dpMaxHeight; } }
    /// <summary>
    /// Separate placements are the negated gravity flags, so the sign alone tells separate from
    /// overlay.
    /// </summary>
    public bool IsSeparate { get { return (int)Placement < 0; } }


    public void ReInit()
    {
        // Recorded before preparing so Update does not reinitialise again until the orientation
        // changes once more.
        lastOrientation = Screen.orientation;

        // Passing this as listener routes load and failure events to the overrides below.
        BannerManager.Prepare(MyAdUnit, Size, Placement, BackgroundColor, this);
        BannerManager.LoadAd();
        BannerManager.ShowBanner();
    }

    #region BannerManager IAdListener implementation

    protected IEnumerator RetryLater_Coroutine(int seconds)
    {
        Debug.Log(String.Format("Retrying to load banner ad in {0} sec..", seconds));

        yield return new WaitForSeconds(seconds);

        // A coroutine keeps running when only the component is disabled, so this stops a hidden
        // banner from reloading.
        if (!enabled)
        {
            yield break;
        }

        Debug.Log("Retrying to load banner ad now.");
        BannerManager.LoadAd();
    }

    protected void MarshalEventToUnity(Action call)
    {
        lock (marshalledEvents)
        {
            marshalledEvents.Add(call);
            hasMarshalledEventsWaiting = true;
        }
    }

    public virtual void OnAdRequestFailed(BannerManager.AdRequestErrorCode errorCode)
    {
        info = "Ad request failed with error " + errorCode;
        // Every failure queues its own 60-second retry through Update.
        MarshalEventToUnity(() => StartCoroutine(RetryLater_Coroutine(60)));
    }

    public virtual void OnAdSwitched(bool isPersonalized)
    {
        info = "New ad loaded (" + (isPersonalized ? "personalized" : "non-personalized") + ").";
        Debug.Log("Banner ad switched (" + (isPersonalized ? "personalized" : "non-personalized") + ").");
    }

    public virtual void OnAdShowingOverlay()
    {
        info = "Ad expanded.";
    }

    public virtual void OnAdClickedLeavingApp()
    {
        info = "Ad clicked.";
    }

    public virtual void OnAdClosedReturningToApp()
    {
        info = "Returned from ad.";
    }
    #endregion
}

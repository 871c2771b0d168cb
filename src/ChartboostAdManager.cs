/*
 * Shows Chartboost interstitials at the default location and tells the LevelManager when play may
 * go on. Start requests a cached ad, and Show displays it if one is ready. SDK callbacks,
 * subscribed while the component is enabled, log each event, recache after a load failure and call
 * AdFinished when an ad is closed or dismissed. When no ad is cached, AdFinished is called at once
 * so play is not held up.
 */
using UnityEngine.UI;
using System;
using UnityEngine;
using ChartboostSDK;

public class ChartboostAdManager : MonoBehaviour
{
    public LevelManager levelManager;

	// Use this for initialization
	void Start () {
        // Caching ahead is needed because Show only displays an ad that is already cached.
        Chartboost.cacheInterstitial(CBLocation.Default);
	}

    public void Show()
    {
        if (Chartboost.hasInterstitial(CBLocation.Default))
        {
            Chartboost.showInterstitial(CBLocation.Default);
        }
        else
        {
            // chartboost call to cache 
            Chartboost.cacheInterstitial(CBLocation.Default);
            // Nothing is shown on this path, so the level manager is released at once; the new
            // cache request serves a later Show.
            levelManager.AdFinished();
        }
    }

    #region Monobehaviour Functions

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable keeps the static SDK events from calling
    /// into a disabled or destroyed component.
    /// </summary>
    void OnEnable()
    {
        // listen to all impression-related events
        Chartboost.didFailToLoadInterstitial += didFailToLoadInterstitial;
        Chartboost.didDismissInterstitial += didDismissInterstitial;
        Chartboost.didCloseInterstitial += didCloseInterstitial;
        Chartboost.didClickInterstitial += didClickInterstitial;
        Chartboost.didCacheInterstitial += didCacheInterstitial;
        Chartboost.shouldDisplayInterstitial += shouldDisplayInterstitial;
        Chartboost.didDisplayInterstitial += didDisplayInterstitial;
        Chartboost.willDisplayVideo += willDisplayVideo;
    }

    void OnDisable()
    {
        // remove event handlers
        Chartboost.didFailToLoadInterstitial -= didFailToLoadInterstitial;
        Chartboost.didDismissInterstitial -= didDismissInterstitial;
        Chartboost.didCloseInterstitial -= didCloseInterstitial;
        Chartboost.didClickInterstitial -= didClickInterstitial;
        Chartboost.didCacheInterstitial -= didCacheInterstitial;
        Chartboost.shouldDisplayInterstitial -= shouldDisplayInterstitial;
        Chartboost.didDisplayInterstitial -= didDisplayInterstitial;
        Chartboost.willDisplayVideo -= willDisplayVideo;
	}
    #endregion

    #region Chartboost Delegate Methods

    void willDisplayVideo(CBLocation obj)
    {
        Debug.Log("willDisplayVideo: " + obj);
    }

    void didDisplayInterstitial(CBLocation location)
    {
        Debug.Log("didDisplayInterstitial: " + location);
    }

    /// <summary>
    /// Returning true allows every interstitial the SDK asks about to be displayed.
    /// </summary>
    bool shouldDisplayInterstitial(CBLocation location)
    {
        Debug.Log("shouldDisplayInterstitial @" + location + " : " + true);
        return true;
    }

    void didCacheInterstitial(CBLocation location)
    {
        Debug.Log("didCacheInterstitial: " + location);
    }

    void didClickInterstitial(CBLocation location)
    {
        Debug.Log("didClickInterstitial: " + location);
    }

    void didCloseInterstitial(CBLocation location)
    {
        Debug.Log("didCloseInterstitial: " + location);

        // Closing and dismissing both end the ad from the game's side, so each resumes play
        // through AdFinished.
        levelManager.AdFinished();
    }

    void didDismissInterstitial(CBLocation location)
    {
        Debug.Log("didDismissInterstitial: " + location);

        levelManager.AdFinished();
    }

    void didFailToLoadInterstitial(CBLocation location, CBImpressionError error)
    {
        // After logging, a new cache request is made so that a later Show may find an ad; the
        // current Show does not wait for it.
        Debug.Log(string.Format("didFailToLoadInterstitial: {0} at location {1}", error, location));

        // In the case that the interstitial failed to load, try recaching.
        Chartboost.cacheInterstitial(CBLocation.Default);
    }

    #endregion


}

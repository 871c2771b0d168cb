// Stand-ins for the Chartboost SDK and Unity Ads, not the SDKs: no network, no real ad. A Chartboost
// interstitial stays up until CBExternal.onBackPressed() closes it; a Unity Ads video ends at once.
using System;

namespace ChartboostSDK
{
    public class CBLocation
    {
        readonly string name;
        CBLocation(string name) { this.name = name; }
        public static readonly CBLocation Default = new CBLocation("Default");
        public override string ToString() => name;
    }

    public enum CBImpressionError { Internal }

    public static class Chartboost
    {
        static bool cached;
        static CBLocation shown;
        public static event Action<CBLocation> didDismissInterstitial, didCloseInterstitial, didClickInterstitial,
            didCacheInterstitial, didDisplayInterstitial, willDisplayVideo;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
        public static event Func<CBLocation, bool> shouldDisplayInterstitial;

        public static void cacheInterstitial(CBLocation location)
        {
            cached = true;
            didCacheInterstitial?.Invoke(location);
        }
        public static bool hasInterstitial(CBLocation location) => cached;
        // Showing uses up the cached ad.
        public static void showInterstitial(CBLocation location)
        {
            if (!cached || shouldDisplayInterstitial?.Invoke(location) == false) return;
            cached = false;
            shown = location;
            didDisplayInterstitial?.Invoke(location);
        }
        internal static bool Close()
        {
            CBLocation location = shown;
            if (location == null) return false;
            shown = null;
            didDismissInterstitial?.Invoke(location);
            didCloseInterstitial?.Invoke(location);
            return true;
        }
    }

    public static class CBExternal
    {
        // Closes a shown ad and answers true; false when no ad is up.
        public static bool onBackPressed() => Chartboost.Close();
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool IsReady() => true;
        public static void Show(ShowOptions options) => options?.resultCallback?.Invoke(ShowResult.Finished);
    }
}

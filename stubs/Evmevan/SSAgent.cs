// Stand-in for the maker's ad agent: video ads and interstitials are always available, and each one finishes at once,
// the video as watched to the end.
using System;

public class SSAgent : NativeAgent<SSAgent>
{
	public bool ConsentGiven { get; private set; }

	public static void createInstanceIfNeeded() { _ = Instance; }

	public void setConsent(bool given) { ConsentGiven = given; }

	public bool isInterstitialsAvailable(string placement) { return true; }
	public bool showInterstitials(string placement, Action onClosed) { return Show(true, onClosed); }

	public bool isVideoAdsAvailable(string placement) { return true; }
	public bool showVideoAds(string placement, Action<bool> onFinished) { return Show(true, () => onFinished?.Invoke(true)); }
}

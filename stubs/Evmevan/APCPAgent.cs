// Stand-in for the maker's cross-promotion agent: player consent, cross-promotion interstitials and the more-games page,
// each closed by the player at once.
using System;
using UnityEngine;

namespace Evmevan.APCP
{
	public class APCPAgent : NativeAgent<APCPAgent>
	{
		const string CONSENT_KEY = "APCP.Consent";
		bool initialized, connected, moreGameCached;

		public void initClient() { initialized = true; }
		public void connect() { connected = initialized; }

		public void setConsent(bool given) { PlayerPrefs.SetInt(CONSENT_KEY, given ? 1 : 0); }
		public bool isConsentGiven() { return PlayerPrefs.GetInt(CONSENT_KEY, 0) == 1; }

		/// <summary>Asks only while no answer is stored; the player taps the first button, which accepts.</summary>
		public void showConsent(string url, Action<bool> callback)
		{
			if (!PlayerPrefs.HasKey(CONSENT_KEY))
			{
				Debug.Log("Consent dialog: " + url);
				setConsent(true);
			}
			Later(() => callback?.Invoke(isConsentGiven()));
		}

		public bool isMoreGameReady() { return moreGameCached; }
		public void cacheMoreGame() { moreGameCached = connected; }
		public bool showMoreGame(Action onClosed) { return Show(moreGameCached, onClosed); }

		public bool isInterstitialReady(string location) { return connected; }
		public bool showInterstitial(string location, Action onClosed = null) { return Show(connected, onClosed); }
	}
}

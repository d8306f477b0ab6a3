// Stand-in for the ad service (namespace Heyzap): Fetch makes a rewarded video ready, showing a ready one reports
// it finished to the display listener. Interstitials show no ad; the stand-in only says one was asked for.
using System;

namespace Heyzap {

	public static class HZIncentivizedAd {
		static bool Ready;
		static Action<string, string> Listener;
		public static void Fetch () { Ready = true; }
		public static bool IsAvailable () { return Ready; }
		public static void SetDisplayListener (Action<string, string> listener) { Listener = listener; }
		public static void Show () {
			if (!Ready) return;
			Ready = false;
			if (Listener != null) Listener("incentivized_result_complete", string.Empty);
		}
	}

	public static class HZInterstitialAd {
		public static void Show () { Console.WriteLine("Interstitial ad"); }
	}
}

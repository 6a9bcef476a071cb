// Stand-in for the AppLovin ad SDK: prints what the SDK would do; no ad is fetched.
using UnityEngine;

public static class AppLovin
{
	public static void InitializeSdk() { Debug.Log("[AppLovin] SDK initialized"); }
	public static void PreloadInterstitial() { Debug.Log("[AppLovin] interstitial preloading"); }
	public static void ShowInterstitial() { Debug.Log("[AppLovin] interstitial shown"); }
}

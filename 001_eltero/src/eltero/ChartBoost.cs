/*
 * Forwards caching and showing of interstitials and more-apps pages to ChartboostAndroid, and
 * keeps one flag per kind so a second show is refused while either is on screen. The flags are set
 * when a show is requested and cleared only by the finish and fail handlers, which init
 * subscribes. Call init before any show; without it the first show leaves its flag set and every
 * later show is skipped.
 */
namespace eltero
{
using UnityEngine;

public class ChartBoost
{

	public static bool SupportedPlatform {
		get {
			return Application.platform == RuntimePlatform.Android;
		}
	}

	/// <summary>
	/// Each call adds the handlers again; a repeated subscription only sets the same flag to false
	/// again.
	/// </summary>
	public static void init(string appID, string appSignature)
	{
		ChartboostAndroid.init(appID, appSignature, true);
		ChartboostAndroidManager.didFinishMoreAppsEvent += didFinishMoreApps;
		ChartboostAndroidManager.didFailToCacheMoreAppsEvent += didFailMoreApps;
		
		ChartboostAndroidManager.didFinishInterstitialEvent += didFinishInterstitial;
		ChartboostAndroidManager.didFailToCacheInterstitialEvent += didFailInterstitial;
	}
	
	public static void cacheInterstitial(string location)
	{
		ChartboostAndroid.cacheInterstitial(location);
	}
	public static bool hasCachedInterstitial(string location)
	{
		return ChartboostAndroid.hasCachedInterstitial(location);
	}
	
	static bool mIsShowingInterstitial = false;
	public static void showInterstitial(string location)
	{
		// Showing covers both kinds, so an open more-apps page also blocks an interstitial, and
		// the request is dropped without any message.
		if(!Showing)
		{
			ChartboostAndroid.showInterstitial(location);
			mIsShowingInterstitial = true;		
		}
	}
	
	public static void cacheMoreApps(string location)
	{
		ChartboostAndroid.cacheMoreApps(location);
	}
	
	static bool mIsShowingMoreApps = false;
	public static void showMoreApps(string location)
	{
		if(!Showing)
		{
			ChartboostAndroid.showMoreApps(location);
			mIsShowingMoreApps = true;		
		}
	}
	
	public static bool Showing 
	{
		get{return (mIsShowingMoreApps || mIsShowingInterstitial);}
	}   
	
	/// <summary>
	/// The event arguments are ignored: any finish or failure clears the flag whatever its
	/// location.
	/// </summary>
	static private void didFinishMoreApps(string param, string param2)
	{
		mIsShowingMoreApps = false;
	}
	
	static private void didFailMoreApps(string param2)
	{
		mIsShowingMoreApps = false;
	}
	
	static private void didFinishInterstitial(string location, string param)
	{
		mIsShowingInterstitial = false;
	}
	
	static private void didFailInterstitial(string location)
	{
		mIsShowingInterstitial = false;
	}
}
}

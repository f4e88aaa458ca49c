/*
 * Throttles and sends ad requests for the ERSANSAN backend by making static calls on the Android
 * Java object CytarenSdk.UnityJo. Each entry point compares Time.unscaledTime with a timestamp for
 * its ad type. The timestamps are static fields, so every caller shares the same gaps. Gap lengths
 * depend on CytarenSdk.serviceAdStatus: status 3 shortens them and status 4 lengthens the
 * full-video gap. Most play paths log and record a simulated status first, then quit the
 * application when CytarenSdk.isShowGameAd is false. They reach the Java call only on Android,
 * with ads enabled and ERSANSAN as the current SDK.
 */
using System;
using UnityEngine;

public class Ersansan {

	public static bool requireThreeMinutes = false;
	
	/// <summary>
	/// Starting at -60 means the 60-second interstitial gap has already passed once unscaledTime
	/// exceeds 0. For example, at 30 s the full-video check (30 &gt; 60) fails and an interstitial
	/// is shown instead.
	/// </summary>
	private static float last_interstitial_time = -60f;
	/// <summary>
	/// Zero doubles as "never played": while this is 0, PlayVideoTime skips its 180-second gap.
	/// </summary>
	private static float last_reward_video_time = 0f;
	/// <summary>
	/// Shared by ShowInterstitial and PlayFullVideoTime, so a full video from either one restarts
	/// the gap for both.
	/// </summary>
	private static float last_fullVideo_time = 0f;
	/// <summary>
	/// Only CheckShowInterSanfenZhong reads this, so its 180-second gap is separate from the other
	/// full-video gap.
	/// </summary>
	private static float last_inter_fullVideo_time = 0f;

	public static bool IsPingCeZhong
	{
		get
		{
			return CytarenSdk.serviceAdStatus == 3;
		}
	}
	
	public static bool IsPingCeOver
	{
		get
		{
			return CytarenSdk.serviceAdStatus == 4;
		}
	}

	/// <summary>
	/// Gets the service identifier.
	/// </summary>
	public static void getServiceId()
	{
		if (Application.platform != RuntimePlatform.Android || 
		    CytarenSdk.IsNoAds || 
		    CytarenSdk.Instance.CurrentSdkType != AdSdkType.ERSANSAN)
			return;
		
		// The result goes into the shared CytarenSdk.serviceId and is not returned. When the guard
		// above returns, the value is left unchanged.
		CytarenSdk.serviceId = CytarenSdk.UnityJo.CallStatic<string>("getServiceId");
	}

	private static void PlayFullVideo()
	{
		CytarenSdk.LogD ("PlayFullVideo(233)");
		CytarenSdk.SimAdsStatus ("FullVideo");
		// The quit check comes before the platform check, so a false isShowGameAd closes the app
		// even off Android.
		if(!CytarenSdk.isShowGameAd) {
			Application.Quit();
			return;
		}
		if (Application.platform != RuntimePlatform.Android || CytarenSdk.IsNoAds || CytarenSdk.Instance.CurrentSdkType != AdSdkType.ERSANSAN)
			return;
		CytarenSdk.UnityJo.CallStatic("playFullVideo");
	}
	
	private static void PlayRewardVideo()
	{
		if (Application.platform != RuntimePlatform.Android || CytarenSdk.IsNoAds || CytarenSdk.Instance.CurrentSdkType != AdSdkType.ERSANSAN)
			return;
		// Here the order is reversed: the quit check follows the platform check, so it only
		// applies on Android with ERSANSAN active.
		if(!CytarenSdk.isShowGameAd) {
			Application.Quit();
			return;
		}
		CytarenSdk.UnityJo.CallStatic("playVideo");

	}
	
	public static void PlayVideo(System.Action _delegateEvent)
	{
		if (Application.platform != RuntimePlatform.Android || CytarenSdk.IsNoAds || CytarenSdk.Instance.CurrentSdkType != AdSdkType.ERSANSAN)
			return;
		
		// The callback is stored on CytarenSdk before the play request. It is only set when the
		// platform check passes.
		CytarenSdk.videoComplete = _delegateEvent;
		
		PlayRewardVideo();
	}
    
	public static void PlayVideoTime()
	{
		// Example: last video at 100 s, now 250 s gives 150 < 180, so the method returns. The
		// timestamp is set before the platform check, so the gap applies even when nothing plays.
		if(Time.unscaledTime - last_reward_video_time < 180 && last_reward_video_time != 0)
			return;

		last_reward_video_time = Time.unscaledTime;
		
		if (Application.platform != RuntimePlatform.Android || CytarenSdk.IsNoAds || CytarenSdk.Instance.CurrentSdkType != AdSdkType.ERSANSAN)
			return;
		
		// Clears any callback stored by an earlier PlayVideo call before the video is requested.
		CytarenSdk.videoComplete = null;
		
		PlayRewardVideo();

	}
    

	/// <summary>
	/// 60 seconds by default and at status 4, 10 seconds at status 3.
	/// </summary>
	private static int interLimitTime
	{
		get {
			int _time = 60;
			if(IsPingCeOver) 
			{
				_time = 60;
			}
			if(IsPingCeZhong) 
			{
				_time = 10;
			}
			return _time;
		}
	}

	/// <summary>
	/// 60 seconds by default, 90 at status 4, 10 at status 3.
	/// </summary>
	private static int fullScreenLimitTime
	{
		get {
			int _time = 60;
			if(IsPingCeOver) 
			{
				_time = 90;
			}
			if(IsPingCeZhong) 
			{
				_time = 10;
			}
			return _time;
		}
	}

	public static void ShowInter()
	{
		CytarenSdk.LogD ("Interstitial(233)");
		CytarenSdk.SimAdsStatus ("Interstitial");
		if(!CytarenSdk.isShowGameAd) {
			Application.Quit();
			return;
		}
		if (Application.platform != RuntimePlatform.Android || CytarenSdk.IsNoAds || CytarenSdk.Instance.CurrentSdkType != AdSdkType.ERSANSAN)
			return;
		CytarenSdk.UnityJo.CallStatic("showInterstitialAd");
	}
    
    public static void ShowInterstitial()
	{
		// A full video takes priority. An interstitial is only tried while the full-video gap is
		// still running. Example at status 4: last full video at 0 s, now 50 s gives 50 < 90, so
		// the interstitial branch runs; at 100 s a full video plays. Timestamps are updated even
		// if the play call returned early.
		if(Time.unscaledTime - last_fullVideo_time > fullScreenLimitTime)
		{
			PlayFullVideo();
			last_fullVideo_time = Time.unscaledTime;
			
		}
		else
		{

			if(Time.unscaledTime - last_interstitial_time > interLimitTime)
			{
				ShowInter();
				last_interstitial_time = Time.unscaledTime;
			}
		}
	}
    
	
	public static void PlayFullVideoTime()
	{
		// TEST_ERSANSAN lets the throttle, logging and quit check run while another SDK is active.
		// The later SDK check then stops before the Java call.
		if (CytarenSdk.Instance.CurrentSdkType == AdSdkType.ERSANSAN || CytarenSdk.Instance.TEST_ERSANSAN)
		{
			if(Time.unscaledTime - last_fullVideo_time > fullScreenLimitTime)
			{
				CytarenSdk.LogD ("PlayFullVideoTime(233)");
				CytarenSdk.SimAdsStatus ("FullVideo");
				last_fullVideo_time = Time.unscaledTime;
				if(!CytarenSdk.isShowGameAd) {
					Application.Quit();
					return;
				}
				if (Application.platform != RuntimePlatform.Android || CytarenSdk.IsNoAds || CytarenSdk.Instance.CurrentSdkType != AdSdkType.ERSANSAN)
					return;
				CytarenSdk.UnityJo.CallStatic("playFullVideo");
			}
		}
	}

	public static void CheckShowInterSanfenZhong()
	{
		// Does nothing unless requireThreeMinutes is set and the status is 4. The field starts at
		// 0, so the first full video plays once unscaledTime reaches 180 (180 < 180 is false).
		if(!requireThreeMinutes) return;
		if(!IsPingCeOver) return;
		int _time = 180;
		if(Time.unscaledTime - last_inter_fullVideo_time < _time)		
			return;
		last_inter_fullVideo_time = Time.unscaledTime;
		PlayFullVideo();
	}
}

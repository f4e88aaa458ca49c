/*
 * Sends interstitial, full-video and rewarded-video requests for the MGC backend through
 * CytarenSdk.UnityJo. Interstitials are not throttled. Only PlayFullVideoTime keeps a fixed
 * 30-second gap, using a static timestamp. Before the Java call, requests quit when
 * CytarenSdk.isShowGameAd is false and stop unless running on Android with ads on and MGC active.
 */
using UnityEngine;

public class MengGongChang {
	
	private static float last_fullVideo_time = 0f;
	
	private static int fullScreenLimitTime
	{
		get {
			int _time = 30;
			return _time;
		}
	}
	
	public static void ShowInter()
	{
		CytarenSdk.LogD ("Interstitial(MGC)");
		CytarenSdk.SimAdsStatus ("Interstitial");
		if(!CytarenSdk.isShowGameAd) {
			Application.Quit();
			return;
		}
		if (Application.platform != RuntimePlatform.Android || CytarenSdk.IsNoAds || CytarenSdk.Instance.CurrentSdkType != AdSdkType.MGC)
			return;
		CytarenSdk.UnityJo.CallStatic("showInterstitialAd");
	}
    
    public static void ShowInterstitial()
	{
		ShowInter();
	}
	
	public static void PlayFullVideo()
	{
		CytarenSdk.LogD ("PlayFullVideo(MGC)");
		CytarenSdk.SimAdsStatus ("FullVideo");
		if(!CytarenSdk.isShowGameAd) {
			Application.Quit();
			return;
		}
		if (Application.platform != RuntimePlatform.Android || CytarenSdk.IsNoAds || CytarenSdk.Instance.CurrentSdkType != AdSdkType.MGC)
			return;
		CytarenSdk.UnityJo.CallStatic("playFullVideo");
	}
	
	public static void PlayFullVideoTime()
	{
		// TEST_MGC lets the throttle and logging run while another SDK is active. PlayFullVideo
		// then quits or stops before the Java call.
		if (CytarenSdk.Instance.CurrentSdkType == AdSdkType.MGC || CytarenSdk.Instance.TEST_MGC)
		{
			// The timestamp starts at 0, so the first timed video needs unscaledTime above 30. It
			// is updated before the quit and platform checks.
			if(Time.unscaledTime - last_fullVideo_time > fullScreenLimitTime)
			{
				CytarenSdk.LogD ("PlayFullVideoTime(MGC)");
				CytarenSdk.SimAdsStatus ("FullVideo");
				last_fullVideo_time = Time.unscaledTime;
				// PlayFullVideo logs and records the FullVideo status again, so one timed request
				// produces two status entries.
				PlayFullVideo();
			}
		}
	}
    
	private static void PlayRewardVideo()
	{
		// The platform check comes before the quit check here, so the quit only happens on Android
		// with MGC active.
		if (Application.platform != RuntimePlatform.Android || CytarenSdk.IsNoAds || CytarenSdk.Instance.CurrentSdkType != AdSdkType.MGC)
			return;
		if(!CytarenSdk.isShowGameAd) {
			Application.Quit();
			return;
		}
		CytarenSdk.UnityJo.CallStatic("playVideo");

	}
	
	public static void PlayVideo(System.Action _delegateEvent)
	{
		if (Application.platform != RuntimePlatform.Android || CytarenSdk.IsNoAds || CytarenSdk.Instance.CurrentSdkType != AdSdkType.MGC)
			return;
		
		// The callback is stored before the request, and only when the platform check passes.
		CytarenSdk.videoComplete = _delegateEvent;
		
		PlayRewardVideo();
	}
}

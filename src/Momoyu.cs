/*
 * Sends interstitial, full-video, rewarded-video and banner requests for the MOMOYU backend as
 * static calls on CytarenSdk.UnityJo. Static timestamps enforce minimum gaps in Time.unscaledTime.
 * Gap lengths come from CytarenSdk.serviceAdStatus: statuses 1 and 3 keep the defaults, and status
 * 4 shortens them. The banner gap is measured from the last banner close, which callers report
 * through UpdateLastClosedBannerTime.
 */
using UnityEngine;

public class Momoyu {
	
	/// <summary>
	/// Each starting value is its default gap made negative. As a result, the first interstitial,
	/// full video and banner each pass as soon as unscaledTime is above 0.
	/// </summary>
	private static float last_interstitial_time = -300;
	public static float last_closed_banner_time = - 180;
	private static float last_fullVideo_time = -180;

	public static bool IsNormal
	{
		get
		{
			return CytarenSdk.serviceAdStatus == 1 || CytarenSdk.serviceAdStatus == 3;
		}
	}
	
	public static bool IsFrequant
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
		    CytarenSdk.Instance.CurrentSdkType != AdSdkType.MOMOYU)
			return;
		
		CytarenSdk.serviceId = CytarenSdk.UnityJo.CallStatic<string>("getServiceId");
	}

	/// <summary>
	/// Plays the full video.
	/// </summary>
	public static void PlayFullVideo()
	{
		// The throttle lives inside this public method, so every caller shares one gap. The
		// timestamp is set before the quit and platform checks, so a blocked request still starts
		// a new gap. Example at status 4: last at 100 s, now 125 s gives 25 < 30, so nothing
		// happens.
		if (Time.unscaledTime - last_fullVideo_time > fullScreenLimitTime)
		{
			last_fullVideo_time = Time.unscaledTime;
			CytarenSdk.LogD ("PlayFullVideo(Momoyu)");
			CytarenSdk.SimAdsStatus ("FullVideo");
			if(!CytarenSdk.isShowGameAd) {
				Application.Quit();
				return;
			}
			if (Application.platform != RuntimePlatform.Android || CytarenSdk.IsNoAds || CytarenSdk.Instance.CurrentSdkType != AdSdkType.MOMOYU)
				return;
			CytarenSdk.UnityJo.CallStatic("playFullVideo");
		}
	}
	
	private static void PlayRewardVideo()
	{
		// The platform check comes before the quit check, so the quit only happens on Android with
		// MOMOYU active.
		if (Application.platform != RuntimePlatform.Android || CytarenSdk.IsNoAds || CytarenSdk.Instance.CurrentSdkType != AdSdkType.MOMOYU)
			return;
		if(!CytarenSdk.isShowGameAd) {
			Application.Quit();
			return;
		}
		CytarenSdk.UnityJo.CallStatic("playVideo");
		
	}
	
	public static void PlayVideo(System.Action _delegateEvent)
	{
		if (Application.platform != RuntimePlatform.Android || CytarenSdk.IsNoAds || CytarenSdk.Instance.CurrentSdkType != AdSdkType.MOMOYU)
			return;
		
		// The callback is stored before the request, and only when the platform check passes.
		CytarenSdk.videoComplete = _delegateEvent;
		
		PlayRewardVideo();
	}
    
    /// <summary>
    /// 300 seconds by default and for statuses 1 and 3, 60 seconds for status 4.
    /// </summary>
    private static int interLimitTime
	{
		get {
			int _time = 300;
			if(IsNormal) 
			{
				_time = 300;
			}
			if(IsFrequant) 
			{
				_time = 60;
			}
			return _time;
		}
	}
	
	/// <summary>
	/// 180 seconds by default and for statuses 1 and 3, 30 seconds for status 4.
	/// </summary>
	private static int fullScreenLimitTime
	{
		get {
			int _time = 180;
			if(IsNormal)
			{
				_time = 180;
			}
			if(IsFrequant) 
			{
				_time = 30;
			}
			return _time;
		}
	}

	/// <summary>
	/// 180 seconds by default and for statuses 1 and 3, 30 seconds for status 4, measured from the
	/// last banner close.
	/// </summary>
	private static int bannerLimitTime
	{
		get {
			int _time = 180;
			if(IsNormal)
			{
				_time = 180;
			}
			if(IsFrequant) 
			{
				_time = 30;
			}
			return _time;
		}
	}
	
	public static void ShowInter()
	{
		CytarenSdk.LogD ("Interstitial(Momoyu)");
		CytarenSdk.SimAdsStatus ("Interstitial");
		if(!CytarenSdk.isShowGameAd) {
			Application.Quit();
			return;
		}
		if (Application.platform != RuntimePlatform.Android || CytarenSdk.IsNoAds || CytarenSdk.Instance.CurrentSdkType != AdSdkType.MOMOYU)
			return;
		CytarenSdk.UnityJo.CallStatic("showInterstitialAd");
	}
    
    public static void ShowInterstitial()
	{
		if(Time.unscaledTime - last_interstitial_time > interLimitTime)
		{
			// The int overload of Random.Range excludes the upper bound, so s is 0 to 99. Each
			// interstitial kind is picked half the time.
			int s = Random.Range(0, 100);
			if (s < 50) {
				ShowInter();
			} else {
				ShowNewInterstitial();
			}
			// Set after either branch, even when that branch quit or skipped its Java call.
			last_interstitial_time = Time.unscaledTime;
		}
	}

	public static void ShowNewInterstitial()
	{
		CytarenSdk.LogD ("NewInterstitial(Momoyu)");
		CytarenSdk.SimAdsStatus ("NewInterstitial");
		if(!CytarenSdk.isShowGameAd) {
			Application.Quit();
			return;
		}
		if (Application.platform != RuntimePlatform.Android || CytarenSdk.IsNoAds || CytarenSdk.Instance.CurrentSdkType != AdSdkType.MOMOYU)
			return;
		CytarenSdk.UnityJo.CallStatic("showNewInterstitialAd");
	}

	public static void ShowBanner(int offset)
	{
        // This path has only the no-ads and SDK checks, with no quit or Android check. Example at
        // status 4: a banner closed at 200 s allows requests again after 230 s.
        if (Time.unscaledTime - last_closed_banner_time > bannerLimitTime)
		{
			if (CytarenSdk.IsNoAds || CytarenSdk.Instance.CurrentSdkType != AdSdkType.MOMOYU)
				return;
			
			// offset is boxed as the single argument of the Java call.
			object[] parameters = new object[1]{
				offset
			};
			CytarenSdk.UnityJo.CallStatic("showBanner", parameters);

		}
	}

	/// <summary>
	/// Without calls here, ShowBanner measures its gap from the initial -180.
	/// </summary>
	public static void UpdateLastClosedBannerTime()
	{
        Debug.Log("********* UpdateLastClosedBannerTime");
        last_closed_banner_time = Time.unscaledTime;
	}

}

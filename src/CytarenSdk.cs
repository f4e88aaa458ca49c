/*
 * Wraps several ad SDKs behind one Unity singleton that persists across scenes. It sends ad,
 * permission, vibration, toast and quit requests either to static Java methods on the current
 * Android activity or to the Ersansan, MengGongChang and Momoyu classes, chosen by CurrentSdkType.
 * Awake runs setup in a fixed order: fetch the activity, read the no-ads flag, then the SDK type,
 * package name, signature hash and service id, then check package and signature and, with ads on,
 * poll the server and start Umeng analytics. Most methods return early off Android or in no-ads
 * mode. Update reloads ads every 70 seconds, and WatchVideoSuccess and OnPermissionResult finish
 * what PlayVideo and RequestPermission start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LitJson;
using Umeng;
using System;

public class CytarenSdk : MonoBehaviour {
    /// <summary>
    /// Set once by GetNoAds during Init; when true, most methods skip the Java side, and video
    /// rewards and permission grants are handed out at once.
    /// </summary>
    private static bool isNoAds = false;

    /// <summary>
    /// Both are filled only on Android by InitAndroidJava; UnityJo is the current activity, and the
    /// ad methods are called on it as Java static methods.
    /// </summary>
    public static AndroidJavaClass UnityJc;
    public static AndroidJavaObject UnityJo;

    [Header("Editor模式下测试233广告，打包不能勾上")]
	public bool TEST_ERSANSAN = false;
    [Header("Editor模式下测试MGC广告，打包不能勾上")]
    public bool TEST_MGC = false;

    [Header("广告Debug信息")]
	public bool DEBUG_LOG = true;

	private string appId = "你的appId ，可以用他Demo里面的";
	private string adsId = "你的adsID，可以用他Demo里面的";

	public LoadingVideoAdsProcess loadingAdPref;
    string secret_id;
    AdSdkType sdkType;
    String packageName;
    String sha1;
    String analysisId;
    /// <summary>
    /// Filled by getServiceId only for the server-controlled SDK types, and sent as the path
    /// segment of the ad-status request.
    /// </summary>
    public static string serviceId;
    /// <summary>
    /// Holds the parsed server reply: -1 when the reply is not an integer, and its default 0 until
    /// a request succeeds.
    /// </summary>
    public static int serviceAdStatus;

    /// <summary>
    /// Cleared when the server answers 99; after that, banner and big native calls under MGC or
    /// MOMOYU quit the application instead of showing.
    /// </summary>
    public static bool isShowGameAd = true;
    public static bool IsNoAds {
        get{ return isNoAds; }
    }
    static CytarenSdk _instance;
    public static CytarenSdk Instance {
        get {
            return _instance;
        }
    }
    /// <summary>
    /// Minimum gap, in seconds of unscaled time, between interstitials shown through
    /// ShowInterstitialTime.
    /// </summary>
    private int ad_duration = 180;
    private GameObject yinsiObj;
    /// <summary>
    /// Keeps a single instance alive across scene loads; the fixed object name lets code that finds
    /// objects by name reach it.
    /// </summary>
    void Awake() {
        this.name = "CytarenSdk";
        // A second copy, such as one placed in a later scene, destroys itself before running
        // setup, so Init and the legality check run only once.
        if (_instance != null) {
            GameObject.Destroy(gameObject);
            return;
        }
        _instance = this;
        DontDestroyOnLoad(gameObject);
        // Init must come before CheckGameLegal, which compares against the package name and hash
        // Init stores, and before the no-ads test below.
        Init();
        ShowZhongGao();
        CheckGameLegal();
        if (!IsNoAds) {
            StartCoroutine(GetServiceAdStatus());
            InitAnalysis();
        }
    }
    /// <summary>
    /// Order matters: every later step uses UnityJo and isNoAds, and getServiceId and
    /// getRequireThreeMinutes both branch on the SDK type that GetSdkType sets.
    /// </summary>
    void Init() {
        InitAndroidJava();
        GetNoAds();
        GetSdkType();
        packageName = getPredefinedPackageName();
        sha1 = getPredefinedSha1();
        getServiceId();
        getRequireThreeMinutes();
    }
    
    void ShowZhongGao() {
    }

    /// <summary>
    /// True for ERSANSAN, MGC and MOMOYU, the types whose ads the server flag can switch off.
    /// </summary>
    private bool serviceControl {
        get { return new List<AdSdkType> { AdSdkType.ERSANSAN, AdSdkType.MGC, AdSdkType.MOMOYU }.Contains(CurrentSdkType); }
    }

    void getServiceId() {
        if (Application.platform != RuntimePlatform.Android)return;
        if (IsNoAds)return;
        if(!serviceControl)return;
        // Only reached on Android with ads on and a server-controlled SDK type; otherwise
        // serviceId keeps its previous value.
        serviceId = UnityJo.CallStatic<string>("getServiceId");    
    }

    /// <summary>
    /// Fetches the server's ad switch for this service id and app version; a failed request leaves
    /// both isShowGameAd and serviceAdStatus unchanged.
    /// </summary>
    IEnumerator GetServiceAdStatus() { 
        if(serviceControl) {
            if(serviceId==string.Empty) {
                Debug.LogError("serviceId==null");
                yield break;
            }
            // The coroutine pauses at the yield until the response arrives, then reads it below.
            WWW www = new WWW("http://203.0.113.75:8081/game/getAdEnable/"+serviceId+"/"+Application.version);
            yield return www;
            if((www.isDone && string.IsNullOrEmpty(www.error))) {
                int ser_id = -1;
                // TryParse sets its out value to 0 on failure, so -1 is restored to mark a reply
                // that is not a number, e.g. "abc" gives -1 while "99" gives 99.
                if(!int.TryParse(www.text,out ser_id)) {
                    ser_id = -1;
                } 
                Debug.Log("fuwuqi_id = "+serviceId+"==,,,www.text=="+www.text);
                if(ser_id==99) {
                    isShowGameAd=false;        
                } 
                serviceAdStatus = ser_id;
            }            
        }     
    }

    /// <summary>
    /// Asks the Java side to show its privacy screen; it does nothing off Android or in no-ads
    /// mode.
    /// </summary>
    public void ShowYinSiContents() {
        if (Application.platform != RuntimePlatform.Android)return;
        if (isNoAds) return;
        UnityJo.CallStatic("showPrivacyInGame");
    }

    private void Start() {
        StartCoroutine(InitAllAd());
    }

    /// <summary>
    /// Off Android both statics stay unset, which is why every Java call below sits behind a
    /// platform check.
    /// </summary>
    void InitAndroidJava() {
        if (Application.platform != RuntimePlatform.Android)return;
        UnityJc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        UnityJo = UnityJc.GetStatic<AndroidJavaObject>("currentActivity");
        Debug.Log("UnityJc==" + UnityJc + ",,UnityJo===" + UnityJo);
    }

    /// <summary>
    /// Any exception from the Java call, including one because no activity was fetched, is treated
    /// as no-ads mode, so the game then runs without ads.
    /// </summary>
    void GetNoAds() {
        try {
            isNoAds = UnityJo.CallStatic<bool>("isNoAds");
        }catch(Exception e) {
            Debug.Log(e.StackTrace);
            Debug.Log("catched a exception !!! isNoAds=true");
            isNoAds = true;
        } finally {
            Debug.Log("isNoAds="+isNoAds);
        }
    }

    /// <summary>
    /// Waits 2.5 seconds after Start before the first reward video and big native loads.
    /// </summary>
    IEnumerator InitAllAd() {
        yield return new WaitForSeconds(2.5f);
        LoadVideo();
        LoadBigNativeNormal();
    }

    public AdSdkType CurrentSdkType {
        get { return sdkType; }
    }

    /// <summary>
    /// Static timestamps for the load and show throttles; all start at 0, so every throttle counts
    /// from application start.
    /// </summary>
    private static float last_video_load_time;
    private static float last_update_load_ad;
    private static float last_full_screen_time;

    private bool isSimBigNativeLoaded = false;

    #region 大原生
    /// <summary>
    /// Passes -1 for width and height to the Java loader.
    /// </summary>
    public void LoadBigNativeNormal() {
        LoadBigNative(-1, -1);
    }

    void LoadBigNative(int _widht, int _height) {
        isSimBigNativeLoaded = true;
        if (SimAdsStatus("BigNativeTop")) {
            Debug.LogError("LoadBigNative");
            SimAdsStatus("BigNativeTop", false);
        } else if(SimAdsStatus("BigNativeBottom")){
            Debug.LogError("LoadBigNative");
            SimAdsStatus("BigNativeBottom", false);
        } else {
            LogD("LoadBigNative");
        }
        if (Application.platform != RuntimePlatform.Android)return;
        if (isNoAds) return;
        UnityJo.CallStatic("loadBigNativeAd", _widht, _height);
    }
    /// <summary>
    /// Offset 0 shows at the top and any other value at the bottom; if no ad is ready it only logs
    /// and requests a load, so the caller has to try again later.
    /// </summary>
    void ShowBigNative(int _offset) {
        if (IsBigNativeAdReady()) {
            string pos = "BigNative" + (0 == _offset ? "Top" : "Bottom"); 
            LogD("Show" + pos);
            CloseAllConflictAds(pos);
            SimAdsStatus(pos, true);
            isSimBigNativeLoaded = false;
            if (Application.platform != RuntimePlatform.Android)return;
            if (isNoAds) return;
            // With the server switch off under MGC or MOMOYU, the app quits here instead of
            // showing the ad.
            if (new List<AdSdkType> { AdSdkType.MGC, AdSdkType.MOMOYU }.Contains(CurrentSdkType) && !isShowGameAd) {
                Application.Quit();
                return;
            }
            UnityJo.CallStatic("showBigNativeAd", _offset);    
        } else {
            Debug.LogError("ShowBigNative Failed ! You need LoadBigNative first !");
            LoadBigNativeNormal();
        }
    }
    /// <summary>
    /// Closes the big native ad on the Java side; nothing is sent off Android or in no-ads mode.
    /// </summary>
    public void CloseBigNative() {
        LogD("CloseBigNative");
        CloseAllConflictAds(string.Empty);
        if (Application.platform != RuntimePlatform.Android)return;
        if (isNoAds) return;
        UnityJo.CallStatic("closeBigNativeAd");
    }

    public void ShowBigNativeTop() {
        ShowBigNative(0);
    }
    public void ShowBigNativeBottom() {
        ShowBigNative(1);
    }
    #endregion
    
    public enum Permission{
        CAMERA,
    }
    /// <summary>
    /// Grants at once in no-ads mode or for any SDK type but VIVO; otherwise asks Java, which
    /// returns true when the permission can be used now, and else the callbacks wait for
    /// OnPermissionResult.
    /// </summary>
    public void RequestPermission(Permission permission, Action onGranted, Action onDenied){
        if (IsNoAds || Instance.CurrentSdkType != AdSdkType.VIVO)
        {
            if (onGranted != null) {
                onGranted();
            }
            return;
        }
        if(UnityJo.Call<bool>("requestPermission", permission.ToString()))
        {
            if (onGranted != null)
            {
                onGranted();
            }
        }
        else{
            if (permissionCallbacks == null)
            {
                permissionCallbacks = new Dictionary<Permission, PermissionResult>();
            }
            // A second request for the same permission replaces the pending callbacks, so only the
            // latest pair runs when the result arrives.
            if (permissionCallbacks.ContainsKey(permission))
            {
                permissionCallbacks[permission] = new PermissionResult(permission, onGranted, onDenied);
            }
            else
            {
                permissionCallbacks.Add(permission, new PermissionResult(permission, onGranted, onDenied));
            }
        }
        
    }
    /// <summary>
    /// Created on the first request that has to wait; maps each permission to its pending
    /// callbacks.
    /// </summary>
    private Dictionary<Permission, PermissionResult> permissionCallbacks;

	/// <summary>
	/// Pairs a permission with the actions to run when its result comes in.
	/// </summary>
	public class PermissionResult
	{
		public Permission permission;
		public Action onGranted;
		public Action onDenied;

		public PermissionResult(Permission permission, Action onGranted, Action onDenied)
		{
			this.permission = permission;
			this.onGranted = onGranted;
			this.onDenied = onDenied;
		}
	}
    /// <summary>
    /// Expects text like "CAMERA,true"; the name must match a Permission member and the flag must
    /// parse as a bool, or Enum.Parse or Boolean.Parse throws. Text without exactly one comma is
    /// ignored.
    /// </summary>
    public void OnPermissionResult(string result)
    {
        string[] results = result.Split(',');
        if (results.Length == 2)
        {
            Permission permission = (Permission)Enum.Parse(typeof(Permission), results[0]);
            bool ret = Boolean.Parse(results[1]);

            if (permissionCallbacks.ContainsKey(permission))
            {
                if (ret == true)
                {
                    if (permissionCallbacks[permission].onGranted != null)
                    {
                        permissionCallbacks[permission].onGranted();
                    }
                }
                else
                {
                    if (permissionCallbacks[permission].onDenied != null)
                    {
                        permissionCallbacks[permission].onDenied();
                    }
                }
                // Removed after running, so a repeated result for the same permission only logs an
                // error.
                permissionCallbacks.Remove(permission);

            }
            else
            {
                Debug.LogError("permissionCallback doesn't contains permission:" + permission);
            }

        }

    }
    /// <summary>
    /// The Java side returns an int, and any value above 0 counts as ready; off Android or in
    /// no-ads mode this is always false.
    /// </summary>
    public bool IsBigNativeAdReady() {
        if (Application.platform != RuntimePlatform.Android)return false;
        if (isNoAds) return false;
        int is_ready = UnityJo.CallStatic<int>("isBigNativeAdReady");
        if (is_ready > 0) {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Calls the Java loader with no arguments, unlike LoadBigNative, which passes a width and
    /// height.
    /// </summary>
    void LoadStreamBigNative() {
        if (Application.platform != RuntimePlatform.Android)return;
        if (isNoAds) return;
        UnityJo.CallStatic("loadBigNativeAd");
    }

    void ShowStreamBigNativeTop() {
        ShowStreamBigNative(0, 0);
    }
    void ShowStreamBigNativeBottom() {
        ShowStreamBigNative(0, 2);
    }

    /// <summary>
    /// The top and bottom wrappers pass size 0 with offsets 0 and 2.
    /// </summary>
    void ShowStreamBigNative(int _native_size, int _offset) {
        if (Application.platform != RuntimePlatform.Android)return;
        if (isNoAds) return;
        UnityJo.CallStatic("showBigNativeAd", _native_size, _offset);
    }

    void CloseStreamBigNative() {
        if (Application.platform != RuntimePlatform.Android)return;
        if (isNoAds) return;
        UnityJo.CallStatic("closeStreamBigNativeAd");
    }

    #region Banner
    public void ShowBannerTop() {
        ShowBanner(0);
    }
    public void ShowBannerBottom() {
        ShowBanner(1);
    }
    /// <summary>
    /// Offset 0 means top and any other value bottom; MOMOYU banners go through the Momoyu class,
    /// and every other type through Java.
    /// </summary>
    void ShowBanner(int _offset) {
        LogD("ShowBanner" + (0 == _offset?"Top" : "Bottom"));
        string pos = 0 == _offset?"BannerTop" : "BannerBottom";
        CloseAllConflictAds(pos);
		SimAdsStatus(pos, true);
        if (Application.platform != RuntimePlatform.Android)return;
        if (isNoAds) return;
        if (new List<AdSdkType> { AdSdkType.MGC, AdSdkType.MOMOYU }.Contains(CurrentSdkType) && !isShowGameAd) {
            Application.Quit();
            return;
        }
        if (CurrentSdkType == AdSdkType.MOMOYU) {
            Momoyu.ShowBanner(_offset);
        }
        else{
            UnityJo.CallStatic("showBanner", _offset);
        }
    }
    /// <summary>
    /// Closes the banner on the Java side for every SDK type, MOMOYU included.
    /// </summary>
    public void CloseBanner() {
        LogD("CloseBanner");
        CloseAllConflictAds(string.Empty);
        if (Application.platform != RuntimePlatform.Android)return;
        if (isNoAds) return;
        UnityJo.CallStatic("closeBanner");
    }

    /// <summary>
    /// Forwards to Momoyu whatever the current SDK type is.
    /// </summary>
    public void UpdateLastClosedBannerTime() {
        Momoyu.UpdateLastClosedBannerTime();
    }
    #endregion


    #region Interstitial
    /// <summary>
    /// The two test flags win over the SDK type; types other than the three SDK classes fall
    /// through to the Java interstitial.
    /// </summary>
    public void ShowInterstitial() {
        if (TEST_ERSANSAN) {
            Ersansan.ShowInterstitial();
            return;
        }
        if(TEST_MGC){
            MengGongChang.ShowInterstitial();
            return;
        }
        switch (CurrentSdkType) {
            case AdSdkType.ERSANSAN:
                Ersansan.ShowInterstitial();
                break;
            case AdSdkType.MGC:
                MengGongChang.ShowInterstitial();
                break;
            case AdSdkType.MOMOYU:
                Momoyu.ShowInterstitial();
                break;
            default:
                LogD("Interstitial");
                SimAdsStatus("Interstitial", true);
                if (Application.platform != RuntimePlatform.Android)return;
                if (isNoAds) return;
                UnityJo.CallStatic("showInterstitialAd");
                break;
        }
    }

    private float last_interstitial_time;
    /// <summary>
    /// Shows at most once per ad_duration seconds; e.g. with a 180 s gap, a call at 100 s does
    /// nothing (100 - 0 is not above 180), a call at 200 s shows and stores 200, and the next one
    /// is allowed after 380 s.
    /// </summary>
    public void ShowInterstitialTime() {
        if (Time.unscaledTime - last_interstitial_time > ad_duration) {
            last_interstitial_time = Time.unscaledTime;
        } else {
            return;
        }
        LogD("Interstitial");
        SimAdsStatus("Interstitial", true);
        if (Application.platform != RuntimePlatform.Android)return;
        if (isNoAds) return;
        UnityJo.CallStatic("showInterstitialAd");
    }
    /// <summary>
    /// MOMOYU is handled by its own class; on the Java path only PANGOLIN actually shows the ad.
    /// </summary>
    public void ShowNewInterstitial()
    {
        if (CurrentSdkType == AdSdkType.MOMOYU)
        {
            Momoyu.ShowNewInterstitial();
            return;
        }
        LogD("NewInterstitial");
        SimAdsStatus("NewInterstitial", true);
        if (Application.platform != RuntimePlatform.Android)return;
        if (isNoAds) return;
        if (Instance.CurrentSdkType != AdSdkType.PANGOLIN) return;
        UnityJo.CallStatic("showNewInterstitialAd");
    }

    /// <summary>
    /// Asks the Java side to set up its interstitial; it has no effect off Android or in no-ads
    /// mode.
    /// </summary>
    void InitInterstitial() {
        if (Application.platform != RuntimePlatform.Android)return;
        if (isNoAds) return;
        UnityJo.CallStatic("initInterAd");
    }

    /// <summary>
    /// Called every 70 seconds by UpdateLoadAds to keep an interstitial loaded.
    /// </summary>
    void LoadInterstitial() {
        if (Application.platform != RuntimePlatform.Android)return;
        if (isNoAds) return;
        UnityJo.CallStatic("loadInterstitialAd");
    }
    #endregion
    
    #region FullVideo

    /// <summary>
    /// Uses Instance, so it needs the singleton to exist; SDK types without a case, ERSANSAN among
    /// them, do nothing.
    /// </summary>
    public static void PlayFullVideo() {
        switch (Instance.CurrentSdkType) {
            case AdSdkType.MGC:
                MengGongChang.PlayFullVideo();
                break;
            case AdSdkType.PANGOLIN:
                LogD("PlayFullVideoTime(PANGOLIN)");
                SimAdsStatus("FullVideo", true);
                if (Application.platform != RuntimePlatform.Android)return;
                if (isNoAds) return;
                UnityJo.CallStatic("playFullVideo");
                break;
            case AdSdkType.MOMOYU:
                Momoyu.PlayFullVideo();
                break;
            default:
                break;
        }
    }
    public static void PlayFullVideoTime() {
        switch (Instance.CurrentSdkType) {
            case AdSdkType.ERSANSAN:
                Ersansan.PlayFullVideoTime();
                break;
            case AdSdkType.MGC:
                MengGongChang.PlayFullVideoTime();
                break;
            case AdSdkType.PANGOLIN:
                // PANGOLIN full videos are limited to one per 180 s of unscaled time; the stamp is
                // updated before the platform check, so the limit also applies in the Editor.
                if (Time.unscaledTime - last_full_screen_time > 180.0f) {
                    LogD("PlayFullVideoTime(PANGOLIN)");
                    SimAdsStatus("FullVideo", true);
                    last_full_screen_time = Time.unscaledTime;
                    if (Application.platform != RuntimePlatform.Android)return;
                    if (isNoAds) return;
                    UnityJo.CallStatic("playFullVideo");
                }
                break;
            default:
                break;
        }
    }
    #endregion

    #region Video    

    void LoadVideo() {
        if (Application.platform != RuntimePlatform.Android)return;
        if (isNoAds) return;
        UnityJo.CallStatic("loadVideo");
    }
    
    /// <summary>
    /// Under HUAWEI with no video ready, it reports a loading result to LoadingVideoAdsProcess,
    /// with the second flag taken from the Java isCn call, instead of playing.
    /// </summary>
    static void PlayRewardVideo() {
        if (Application.platform != RuntimePlatform.Android)return;
        if (isNoAds) return;
        if (Instance.CurrentSdkType == AdSdkType.HUAWEI && !Instance.CheckVideo())
        {
            if (UnityJo.CallStatic<bool>("isCn"))
            {
                LoadingVideoAdsProcess.Instance.ProcessLoadingResult(true, true);
            }
            else
            {
                LoadingVideoAdsProcess.Instance.ProcessLoadingResult(true, false);
            }

            return;
        }
        Debug.Log("PlayRewardVideo========");
        UnityJo.CallStatic("playVideo");
    }
    /// <summary>
    /// In no-ads mode the reward callback runs at once; off Android it returns without running it.
    /// ERSANSAN and MGC get the callback themselves, and other types store it for
    /// WatchVideoSuccess.
    /// </summary>
    public static void PlayVideo(System.Action _delegateEvent)
    {
        if(isNoAds) {
            if (null != _delegateEvent) {
                _delegateEvent();
            }
            return;
        }
        if (Application.platform != RuntimePlatform.Android)return;
        if (isNoAds) return;
        switch (Instance.CurrentSdkType)
        {
            case AdSdkType.ERSANSAN:
                Ersansan.PlayVideo(_delegateEvent);
                break;
            case AdSdkType.MGC:
                MengGongChang.PlayVideo(_delegateEvent);
                break;
            default:
                // Only one reward callback is held, so a second PlayVideo before success replaces
                // the first.
                videoComplete = _delegateEvent;
                PlayRewardVideo();
                break;
        }
    }
    /// <summary>
    /// Asks Java whether a reward video is loaded; any value above 0 counts as ready.
    /// </summary>
    private bool CheckVideo() {
        if (Application.platform != RuntimePlatform.Android)return false;
        if (isNoAds) return false;
        int is_ready = UnityJo.CallStatic<int>("isVideoReady");
        if (is_ready > 0) {
            return true;
        }
        return false;
    }
    /// <summary>
    /// When no video is ready, it asks for a reload at most once per 60 s of scaled time; e.g.
    /// calls at 30 s and 70 s reload only at 70 s, since 30 - 0 is not above 60.
    /// </summary>
    public bool IsVideoReady() {
        if (CheckVideo()) {
            return true;
        } else {
            if (Time.time - last_video_load_time > 60f) {
                last_video_load_time = Time.time;
                LoadVideo();
            }
        }
        return false;
    }

    #endregion
    
    #region Event
    /// <summary>
    /// Reports whether the Java side has an interstitial loaded; off Android or in no-ads mode it
    /// is always false.
    /// </summary>
    public bool IsInterAdReady() {
        if (Application.platform != RuntimePlatform.Android)return false;
        if (isNoAds) return false;
        int is_ready = UnityJo.CallStatic<int>("isInterReady");
        if (is_ready > 0) {
            return true;
        }
        return false;
    }
    /// <summary>
    /// The pending reward, set by PlayVideo and run once by WatchVideoSuccess.
    /// </summary>
    public static System.Action videoComplete;
    /// <summary>
    /// Runs the stored reward, logs a Umeng event named after the callback's method when analytics
    /// is on, then clears the callback so a repeated success grants nothing.
    /// </summary>
    public void WatchVideoSuccess() {
        Debug.Log("WatchVideoSuccess event run222222222222222222");
        if(videoComplete!=null) {
            Debug.Log("WatchVideoSuccess========");
            videoComplete();
            if(!IsNoAds && needAnalysis){
                if (videoComplete.Method != null)
                {
                    Umeng.Analytics.Event("kanshipin", videoComplete.Method.Name);
                }
                else
                {
                    Debug.Log("videoComplete.Method is null");
                }
            }
            videoComplete = null;
        }
    }
    #endregion

    /// <summary>
    /// Works only on Android with ads on and the OPPO SDK type; every other case just logs an
    /// error.
    /// </summary>
    public static void JumpLeisureSubject() {
        if(Application.platform != RuntimePlatform.Android) {
            return;
        }
        if(isNoAds) {
            return;
        }
        if(Instance==null) {
            Debug.LogError("JumpLeisureSubject Failed ! Instance==null");
            return;
        }
        
        if(Instance.CurrentSdkType == AdSdkType.OPPO) {
            UnityJo.CallStatic("jumpLeisureSubject");
        } else {
            Debug.LogError("JumpLeisureSubject Failed !   CurrentSdkType==" + Instance.CurrentSdkType);
        }
    }
    /// <summary>
    /// With ads on, the Java side handles quitting; in no-ads mode a local confirm dialog is used
    /// instead.
    /// </summary>
    public void OnQuitGame() {
        if (Application.platform != RuntimePlatform.Android)return;
        if (isNoAds) {
            NoAdQuit();
            return;
        }
        UnityJo.CallStatic("quitGame");
    }
    /// <summary>
    /// Builds an AlertDialog on the Android UI thread, as Android views require; confirming ends
    /// the process through System.exit(0), and cancelling just closes the dialog.
    /// </summary>
    void NoAdQuit() {
        if (Application.platform != RuntimePlatform.Android)return;        
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject mContext = jc.GetStatic<AndroidJavaObject>("currentActivity");
        
        mContext.Call("runOnUiThread", new AndroidJavaRunnable(() => {
            AndroidJavaObject builder = new AndroidJavaObject("android.app.AlertDialog$Builder", mContext);
            builder.Call<AndroidJavaObject>("setTitle", "确认退出？");
            builder.Call<AndroidJavaObject>("setPositiveButton", "确定", new AndroidDialogClickPositiveListener());
            builder.Call<AndroidJavaObject>("setNegativeButton", "取消", new AndroidDialogClickNegativelistener());

            AndroidJavaObject dialog = builder.Call<AndroidJavaObject>("create");
            dialog.Call("show");

        }));
    }
    
    /// <summary>
    /// Returns an empty string off Android or in no-ads mode; otherwise it returns whatever Java
    /// gives for the tag.
    /// </summary>
    public string GetMetaValue(string _meta_tag) {
        if (Application.platform != RuntimePlatform.Android)return string.Empty;
        if (isNoAds) return string.Empty;
        return UnityJo.CallStatic<string>("getMetaValue", _meta_tag);
    }

    /// <summary>
    /// Java-side click listener whose onClick ends the whole process.
    /// </summary>
    private class AndroidDialogClickPositiveListener : AndroidJavaProxy {
        public AndroidDialogClickPositiveListener() : base("android.content.DialogInterface$OnClickListener") { }

        public void onClick(AndroidJavaObject dialog, int which) {
            AndroidJavaClass jc = new AndroidJavaClass("java.lang.System");
            jc.CallStatic( "exit", 0 );
        }
    }
    /// <summary>
    /// Cancel listener with no action; the dialog's own button handling closes it.
    /// </summary>
    private class AndroidDialogClickNegativelistener : AndroidJavaProxy {
        public AndroidDialogClickNegativelistener() : base("android.content.DialogInterface$OnClickListener") { }

        public void onClick(AndroidJavaObject dialog, int which) {
        }
    }
    /// <summary>
    /// In no-ads mode a failed Java call falls back to the manifest's SDK_TYPE meta-data;
    /// Enum.Parse throws if the text is empty or not an AdSdkType name.
    /// </summary>
    void GetSdkType() {
        if (Application.platform != RuntimePlatform.Android)return;
        string sType;
        if (isNoAds) {
            try {
                sType = UnityJo.CallStatic<string>("getSdkType");
            } catch(Exception e) {
                Debug.Log("try getSdkType Failed");
                Debug.Log(e);
                sType = getMetaDataInCurrentActivity("SDK_TYPE");
            }
        } else {
            sType = UnityJo.CallStatic<string>("getSdkType");
        }
        sdkType = (AdSdkType)Enum.Parse(typeof(AdSdkType), sType);
    }

    /// <summary>
    /// Reads a key from the application's manifest meta-data bundle, and returns an empty string
    /// when the app info or bundle is null.
    /// </summary>
    string getMetaDataInCurrentActivity(string metaName) {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject mContext = jc.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaClass PackageManagerClass = new AndroidJavaClass("android.content.pm.PackageManager");

        AndroidJavaObject packageManager = mContext.Call<AndroidJavaObject>("getPackageManager");

        AndroidJavaObject applicationInfo = packageManager.Call<AndroidJavaObject>("getApplicationInfo",
            mContext.Call<string>("getPackageName"), PackageManagerClass.GetStatic<int>("GET_META_DATA"));
        if (applicationInfo != null) {
            AndroidJavaObject metaData = applicationInfo.Get<AndroidJavaObject>("metaData");
            if (metaData != null) {
                return metaData.Call<string>("get", metaName);
            }
        }
        return string.Empty;
    }
    /// <summary>
    /// Returns the Umeng app key from Java, or an empty string off Android or in no-ads mode.
    /// </summary>
    string GetAnalysis(){
        if (Application.platform != RuntimePlatform.Android)return string.Empty;
        if (isNoAds) return string.Empty;
        return UnityJo.CallStatic<string>("getAnalysis");
    }

    string getPredefinedPackageName(){
        if (Application.platform != RuntimePlatform.Android)return string.Empty;
        if (isNoAds) return string.Empty;
        return UnityJo.CallStatic<string>("getPredefinedPackageName");
    }

    /// <summary>
    /// The Java value goes through Sha1Utils.decode before use; CheckGameLegal compares the result
    /// with the live signature hash.
    /// </summary>
    string getPredefinedSha1(){
        if (Application.platform != RuntimePlatform.Android)return string.Empty;
        if (isNoAds) return string.Empty;
        string predefined_bluepr = UnityJo.CallStatic<string>("getPredefinedBluepr");
        return Sha1Utils.decode(predefined_bluepr);
    }

    /// <summary>
    /// Only ERSANSAN reads this flag, and it stores it on Ersansan.
    /// </summary>
    void getRequireThreeMinutes() {
        if (Application.platform != RuntimePlatform.Android)return;
        if (isNoAds) return;
        if(CurrentSdkType != AdSdkType.ERSANSAN) return;
        Ersansan.requireThreeMinutes = UnityJo.CallStatic<bool>("requireThreeMinutes");
    }

    /// <summary>
    /// Toast duration 1 is Android's LENGTH_LONG; the toast is built on the UI thread.
    /// </summary>
    public static void showToast(string msg) {
        if (Application.platform != RuntimePlatform.Android)return;
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject mContext = jc.GetStatic<AndroidJavaObject>("currentActivity");
        mContext.Call("runOnUiThread", new AndroidJavaRunnable(() => {
            using (AndroidJavaClass toast = new AndroidJavaClass("android.widget.Toast")) {
                AndroidJavaObject text = toast.CallStatic<AndroidJavaObject>("makeText", mContext, msg, 1);
                text.Call("show");
            }
        }));
    }

    /// <summary>
    /// Vibrates for _dur milliseconds, only under ERSANSAN with ads on and only when the device
    /// reports a vibrator.
    /// </summary>
    public void PlayVibrate(long _dur) {
        if (Application.platform != RuntimePlatform.Android) return;
        if (IsNoAds) return;
        if (Instance.CurrentSdkType != AdSdkType.ERSANSAN) return;
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");

        //实例化Vibrator对象
        AndroidJavaClass VibratorClass = new AndroidJavaClass("android.os.Vibrator");
        string VIBRATOR_SERVICE = new AndroidJavaClass("android.content.Context").GetStatic<string>("VIBRATOR_SERVICE");
        AndroidJavaObject Vibrator = jo.Call<AndroidJavaObject>("getSystemService", VIBRATOR_SERVICE);

        //获得是否拥有震动器
        bool hasVibrator = Vibrator.Call<bool>("hasVibrator");
        
        if (hasVibrator)
        {
            Vibrator.Call("vibrate", _dur);
        }
    }

    /// <summary>
    /// Cancels vibration whatever the ad mode or SDK type; "vibrator" is the value of
    /// Context.VIBRATOR_SERVICE.
    /// </summary>
    public void StopVibrate() {
        if (Application.platform != RuntimePlatform.Android) return;
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");

        //实例化Vibrator对象
        AndroidJavaClass VibratorClass = new AndroidJavaClass("android.os.Vibrator");
        AndroidJavaObject Vibrator = jo.Call<AndroidJavaObject>("getSystemService", "vibrator");
        if (Vibrator != null) {
            Vibrator.Call("cancel");
        }
    }
   
    /// <summary>
    /// Runs each frame; the ad reload is throttled inside UpdateLoadAds.
    /// </summary>
    void Update() {
        UpdateLoadAds();
        Ersansan.CheckShowInterSanfenZhong();
    }

    /// <summary>
    /// Reloads interstitial, video and big native every 70 s of scaled time; e.g. the first reload
    /// comes at about 70 s, then about 140 s.
    /// </summary>
    void UpdateLoadAds() {
        if (Time.time - last_update_load_ad > 70) {
            last_update_load_ad = Time.time;
            LoadInterstitial();
            LoadVideo();
            LoadBigNativeNormal();
            Debug.Log("last_update_load_ad====" + last_update_load_ad);
        }

    }

    void TestSuc() {
        Debug.Log("watch video TestSuc=====================");
    }
    
    /// <summary>
    /// Quits the application when the running package name or its signing hash differs from the
    /// stored values.
    /// </summary>
    void CheckGameLegal() {
        if (Application.platform != RuntimePlatform.Android)return;
        if (isNoAds) return;
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject mContext = jc.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaClass PackageManagerClass = new AndroidJavaClass("android.content.pm.PackageManager");
        String curPackageName = mContext.Call<String>("getPackageName");
        if(packageName==null || !curPackageName.Equals(packageName)){
            Application.Quit();
            return;
        }
        String curSha1=this.GetSignatureSHA1Hash();
        if(sha1==null || !curSha1.Equals(sha1)){
            Application.Quit();
            return;
        }
    }

    /// <summary>
    /// Builds an uppercase, colon-separated SHA-1 of the first signing certificate, e.g. bytes 0x0A
    /// and 0xFF give "0A:FF". It returns "error" on any exception and an empty string when there is
    /// no signature.
    /// </summary>
    string GetSignatureSHA1Hash()
    {
        try
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject mContext = jc.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaClass pkManagerClass = new AndroidJavaClass("android.content.pm.PackageManager");
            string mPackageName = mContext.Call<string>("getPackageName");
            int signatureFlag = pkManagerClass.GetStatic<int>("GET_SIGNATURES");
            AndroidJavaObject mPackageManager = mContext.Call<AndroidJavaObject>("getPackageManager");
            AndroidJavaObject packageInfo = mPackageManager.Call<AndroidJavaObject>("getPackageInfo", mPackageName, signatureFlag);
            AndroidJavaObject[] Signatures = packageInfo.Get<AndroidJavaObject[]>("signatures"); //Signature[]
            AndroidJavaClass md5 = new AndroidJavaClass("java.security.MessageDigest");
            AndroidJavaObject sha1 = md5.CallStatic<AndroidJavaObject>("getInstance", "SHA1");
            AndroidJavaClass integerClass = new AndroidJavaClass("java.lang.Integer");
            if (Signatures != null && Signatures.Length > 0)
            {
                byte[] msginDataSignature = Signatures[0].Call<byte[]>("toByteArray");
                byte[] msginDataDigest = sha1.Call<byte[]>("digest", msginDataSignature);
                StringBuilder msginDataSb = new StringBuilder();
                for (int i = 0; i < msginDataDigest.Length; i++)
                {
                    // Masking with 0xFF turns the signed byte into 0 to 255, and a one-digit hex
                    // result gets a leading zero below.
                    string hexString = integerClass.CallStatic<string>("toHexString", (0xFF & msginDataDigest[i]));
                    string upperHexString = hexString.ToUpper();
                    if (upperHexString.Length == 1)
                    {
                        msginDataSb.Append("0");
                    }
                    msginDataSb.Append(upperHexString);
                    msginDataSb.Append(":");

                }
                string msginData = msginDataSb.ToString();
                // Drops the trailing colon added after the last byte.
                return msginData.Substring(0, msginData.Length - 1);
            }
        }catch(Exception e){
            Debug.Log("Exception============="+e.Message.ToString());
            return "error";
        }
        return string.Empty;
    }

    /// <summary>
    /// Umeng starts only when Java returns a non-empty key, with the package name as channel; off
    /// Android both values are empty, so nothing starts.
    /// </summary>
    public void InitAnalysis(){
        if(packageName==null)return;
        analysisId = GetAnalysis();
        if(analysisId!=null && analysisId!=string.Empty) {
            Debug.Log("InitAnalysis!!!!!!!!!  analysisId="+analysisId+" , packageName="+packageName);
            Umeng.Analytics.StartWithAppKeyAndChannelId(analysisId,packageName);
        }
    }

    /// <summary>
    /// Same test as in InitAnalysis; it gates the video analytics event in WatchVideoSuccess.
    /// </summary>
    bool needAnalysis {
        get{return analysisId!=null && analysisId!=string.Empty;}
    }

    void OnGUI() {
        
        SimAllAds();
    }

    void SimAllAds() {
        SimShowInterstitial();
        SimShowNewInterstitial();
        SimPlayVideo();
        SimPlayFullVideo();
        SimShowBannerTop();
        SimShowBannerBottom();
        SimShowBigNativeTop();
        SimShowBigNativeBottom();
    }
    Texture2D simAd;
    void CreateSimAdIfNecessary() {
        if (simAd==null) {
            simAd = new Texture2D(500, 500);
            for (int i = 0; i < simAd.width; i++) {
                for (int j = 0; j < simAd.height; j++) {
                    simAd.SetPixel(i, j, Color.blue);
                }
            }
            simAd.Apply();
        }
    }

    void SimShowInterstitial() {
    }
    void SimShowNewInterstitial() {
    }

    void SimPlayVideo() {
    }
    void SimPlayFullVideo() {
    }
    void SimShowBannerTop() {
    }
    void SimShowBannerBottom() {
    }

    void SimShowBigNativeTop() {
    }

    void SimShowBigNativeBottom() {
    }
    void CloseAllConflictAds(string tag) {
    }

    static Dictionary<string, bool> simAdsStatus;
    public static bool SimAdsStatus(string adName, bool? status = null) {
        return false;
    }

    /// <summary>
    /// Reads Instance.DEBUG_LOG, so it needs the singleton to exist; messages are printed in cyan.
    /// </summary>
    public static void LogD(string msg) {
        if (Instance.DEBUG_LOG) {
            Debug.LogFormat("<color=#00FFFFFF>{0}</color>", msg);
        }
    }

}

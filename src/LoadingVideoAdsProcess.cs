/*
 * Shows a loading or failure hint for video ads and hides the ads panel one second later. The
 * single instance is cloned lazily from CytarenSdk.Instance.loadingAdPref and kept across scene
 * loads.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class LoadingVideoAdsProcess : MonoBehaviour {

	public GameObject loading_result;
	public GameObject loading_ads;



	private static LoadingVideoAdsProcess _instance;
	public static LoadingVideoAdsProcess Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = GameObject.Instantiate(CytarenSdk.Instance.loadingAdPref);
                GameObject.DontDestroyOnLoad(_instance);
			}
			
			return _instance;
		}
	}

	void OnEnable()
	{
	}

	void Start()
	{
	}

	void Update()
	{
	}


	public void ResetLoadingHint()
	{
		loading_result.GetComponent<Text>().text = "The Video is Loading... \n Please Wait !";
	}

	public void DisableLoadingResult()
	{
		loading_ads.SetActive(false);
	}

	/// <summary>
	/// The text only changes on failure. A success call keeps the current text, so ResetLoadingHint
	/// must restore the loading message after a failure.
	/// </summary>
	public void ProcessLoadingResult(bool _isFail, bool isCn = false)
	{
		if(_isFail)
        {
			string adsText = isCn? "视频加载失败!!":"Video Loading Fail !!";
			loading_result.GetComponent<Text>().text = adsText;
		}
		loading_ads.SetActive(true);
		// Each call starts its own coroutine, so every call hides the panel one second after it
		// was made.
		StartCoroutine(DisableLoadingAdsUI());
	}

	IEnumerator DisableLoadingAdsUI()
	{
		yield return new WaitForSeconds(1.0f);
		loading_ads.SetActive(false);
	}
}

/*
 * Rewarded videos follow one path: a tip explains the offer, its delegate checks a daily counter
 * on the user data, the SDK plays a video, and the completion delegate calls doAdsCallback, which
 * grants the reward by purpose string. Non-banner ads go through ShowAds, which applies a daily
 * cap, the closeAds switch, a cooldown and a random roll, then schedules EjectAds after a delay.
 * The cooldown flag canEjectAds is shared by ShowAds, CloseChapingCallback and Update, and Update
 * clears it once adsInterval seconds have passed.
 */
using UnityEngine;
using Helper;
using LANTEDEX;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class AdsManager : MonoSingleton<AdsManager>
{
    /// <summary>
    /// When set, ShowAds returns at once and playVideoAds shows a no-ads tip instead of continuing.
    /// </summary>
    [Header ("是否关闭广告")]
    public bool closeAds;
    /// <summary>
    /// Cooldown length in seconds; ShowAds overwrites it with 60 or 30 for every non-banner ad, so
    /// the Inspector value only holds until the first one.
    /// </summary>
    [Header ("弹广告的间隔")]
    public float adsInterval = 15;
    /// <summary>
    /// Seconds counted toward adsInterval; it only grows while canEjectAds is false and returns to
    /// zero when the cooldown ends.
    /// </summary>
    float timer;
    [SerializeField] bool canEjectAds = true;

    static Dictionary<string, int> fc;
    static Dictionary<string, int> fd;

    public enum AdsType
    {
        Fill,
        Banner,
        Big,
        Small
    }


    /// <summary>
    /// Each frame while ads are blocked, adds the frame time; once timer reaches adsInterval, ads
    /// are allowed again and the count restarts from zero, so with adsInterval 30 the flag clears
    /// on the first frame where the sum reaches 30.
    /// </summary>
    private void Update()
    {
        if (!canEjectAds)
        {
            timer += Time.deltaTime;
            if (timer >= adsInterval)
            {
                canEjectAds = true;
                timer = 0;
            }
        }
    }

    public void Start()
    {
        canEjectAds = true;
    }

    /// <summary>
    /// 展示广告——横幅
    /// </summary>
    public void playBannerAds()
    {
    }
    /// <summary>
    /// 展示广告——插屏
    /// </summary>
    public void playPlaqueAds()
    {
    }
    /// <summary>
    /// 展示广告——原生
    /// </summary>
    public void playNativeAds()
    {
    }
    public void CloseAdsPanel()
    {
    }

    /// <summary>
    /// 关闭横幅广告
    /// </summary>
    public void CloseBannerAds()
    {
        if (closeAds)
        {
            return;
        }
    }
    /// <summary>
    /// 关闭插屏广告的回调
    /// </summary>
    public void CloseChapingCallback()
    {
        // Timer is not reset here, so if a cooldown is already running, the time it has counted
        // still applies.
        canEjectAds = false;
    }
    /// <summary>
    /// Only records a tally label for the purpose and never plays a video or grants a reward; the
    /// four tip and upgrade purposes share one label, and an unknown purpose records nothing.
    /// </summary>
    public void playVideoAds(string adstype)
    {
        print("视频广告目的:" + adstype);
        if (closeAds)
        {
            TipManager.Instance.ShowTip("暂无广告！");
            return;
        }
        switch (adstype)
        {
            case "forCoin":
                YouMengTally("videoForCoinsTimes");
                break;
            case "forDiamonds":
                YouMengTally("videoForDiamondsTimes");
                break;
            case "forPower":
                YouMengTally("videoForPowerTimes");
                break;
            case "forDragon":
                YouMengTally("videoForDragonTimes");
                break;
            case "forRebornHeros":
                YouMengTally("videoForRebornTimes");
                break;
            case "forDoubleBonus":
                YouMengTally("videoForDoubleBonusTimes");
                break;            
            case "forCoinsByTip":
                YouMengTally("videoForTipBonusTimes");
                break;
            case "forDiamondsByTip":
                YouMengTally("videoForTipBonusTimes");
                break;
            case "forUpgradeAllHeros":
                YouMengTally("videoForTipBonusTimes");
                break;
            case "forUpgradeEquips":
                YouMengTally("videoForTipBonusTimes");
                break;
        }
    }
    /// <summary>
    /// Grants the reward for a finished video; the string must match one of the cases exactly, and
    /// any other string does nothing.
    /// </summary>
    public void doAdsCallback(string str)
    {
        switch (str)
        {
            case "forCoin":
                VideoAdsForCoin();
                break;
            case "forDiamonds":
                VideoAdsForDiamonds();
                break;
            case "forDragon":
                VideoAdsForDragon();
                break;
            case "forRebornHeros":
                VideoAdsForRebornHeros();
                break;
            case "forDoubleBonus":
                VideoAdsForDoubleBonus();
                break;
            case "forPower":
                VideoForPower();
                break;
            case "forCoinsByTip":
                VideoForCoinByTip();
                break;
            case "forDiamondsByTip":
                VideoForDiamondsByTip();
                break;
            case "forUpgradeAllHeros":
                VideoForUpgrageHeros();
                break;
            case "forUpgradeEquips":
                VideoForUpgrageEquips();
                break;
        }
    }
    void VideoForPower()
    {
        UserManager.Instance.GetPower();
        TipManager.Instance.ShowTip("体力已补充");

    }
    void VideoForCoinByTip()
    {
        UserManager.Instance.GetCoinByTip();
        TipManager.Instance.ShowTip("金币已获取，请查收！");
    }
    void VideoForDiamondsByTip()
    {
        UserManager.Instance.GetDiamondsByTip();
        TipManager.Instance.ShowTip("晶石已获取，请查收！");
    }
    void VideoForUpgrageHeros()
    {
        UserManager.Instance.UpgradeHeros();
        TipManager.Instance.ShowTip("所有已解锁英雄已升级！");
    }
    void VideoForUpgrageEquips()
    {
        UserManager.Instance.UpgradeEquips();
        TipManager.Instance.ShowTip("所有已解锁英雄装备已升级！");
    }


    /// <summary>
    /// 奖励加倍回调
    /// </summary>
    private void VideoAdsForDoubleBonus()
    {
        GameWinPanel.Instance.GetDoubleBonus();
    }


    /// <summary>
    /// 重生英雄回调
    /// </summary>
    private void VideoAdsForRebornHeros()
    {
        // The current top panel is popped before the heroes are revived.
        UIManager.Instance.PopPanel();
        GameManager.Instance.HeroReborn();
    }

    /// <summary>
    /// 解封火龙回调
    /// </summary>
    private void VideoAdsForDragon()
    {
        MainPanel.instance.VideoForUnluckDragon();
    }

    /// <summary>
    /// 看视频免费获取金币回调
    /// </summary>
    private void VideoAdsForCoin()
    {
        UserManager.Instance.GetFreeCoin();
        TipManager.Instance.ShowTip("免费金币已到账");
    }
    /// <summary>
    /// 看视频免费获取钻石回调
    /// </summary>
    private void VideoAdsForDiamonds()
    {
        UserManager.Instance.GetFreeDiamonds();
        TipManager.Instance.ShowTip("免费晶石已到账");
    }


    /// <summary>
    /// 看视频免费获取金币门板
    /// </summary>
    public void GetFreeCoinByAds()
    {
        // The limit is checked inside the delegate given to ShowTip, so it is read only when that
        // delegate runs; at ten or more the limit tip appears and no video plays.
        TipManager.Instance.ShowTip("每天10次观看广告领取金币。金币可用来升级铠甲", delegate () {
            if (UserManager.Instance.userData.getCoinByAdsTime>=10)
            {
                TipManager.Instance.ShowTip("您今日获取免费金币已达上限，请明日再来");
                return;
            }
            // The reward comes only through the SDK completion delegate, and this method never
            // changes the counter itself.
            CytarenSdk.PlayVideo(delegate () {
                doAdsCallback("forCoin");
            });
        });
    }
    /// <summary>
    /// 看视频免费获取钻石门板
    /// </summary>
    public void GetFreeDiamondsByAds()
    {
        TipManager.Instance.ShowTip("每天10次观看广告领取晶石，晶石可用来解锁和升级英雄，还可以升级小火龙", delegate () {
            if (UserManager.Instance.userData.getDiamondsByAdsTime >=10)
            {
                TipManager.Instance.ShowTip("您今日获取免费晶石已达上限，请明日再来");
                return;
            }
            CytarenSdk.PlayVideo(delegate () {
                doAdsCallback("forDiamonds");
            });
        });
    }

    public void GetPowerByAds()
    {
        TipManager.Instance.ShowTip("每天10次观看广告获取体力，每次观看后获取体力6点，体力上限18点。每半小时自动获取一点体力。", delegate () {
            // Same limit of ten as the coin and crystal flows, kept on its own counter.
            if (UserManager.Instance.userData.getPowerByAdsTime>=10)
            {
                TipManager.Instance.ShowTip("您今日获取体力已达上限，请明日再来");
                return;
            }
                CytarenSdk.PlayVideo(delegate ()
                {
                    doAdsCallback("forPower");
                });         
        });
    }


    /// <summary>
    /// 展示广告
    /// </summary>
    /// <param name="adsType">广告类型</param>
    /// <param name="probabilty">概率</param>
    public void ShowAds(AdsType adsType, float probabilty = 0.5f, float delay = 1)
    {
        // Non-banner ads stop for the day once the interstitial count reaches 8; banners skip both
        // this cap and the cooldown below.
        if (adsType != AdsType.Banner)
        {
            if (UserManager.Instance.userData.ChapingAdsTime >= 8)
            {
                return;
            }
        }
        
        if (closeAds)
        {
            return;
        }
        if (adsType != AdsType.Banner && !canEjectAds)
        {
            print("广告冷却中...");
            return;
        }
        // With probabilty 0.5, a roll of 0.7 returns and a roll of 0.3 continues; a value of 1
        // always passes because the roll never goes above 1.
        if (Random.Range(0, 1f) > probabilty)
        {
            return;
        }
        
       
        // Half the time a nonzero delay is cut to 0.2 seconds; a delay of 0 is kept.
        if (delay != 0 && UnityEngine.Random.Range(0, 1f) <= 0.5f)
        {
            delay = 0.2f;
        }
        // A non-banner ad starts the cooldown: 60 seconds while fewer than 6 are counted today,
        // and 30 seconds at 6 or 7, since 8 was stopped above.
        if (adsType != AdsType.Banner)
        {
            canEjectAds = false;
            if (UserManager.Instance.userData.ChapingAdsTime < 6)
            {
                adsInterval = 60;
            }else
            {
                adsInterval = 30;
            }
        }
        
        // Cancels any EjectAds still waiting out its delay, so only the latest request is shown;
        // it also stops every other coroutine on this component.
        StopAllCoroutines();
        StartCoroutine(EjectAds(adsType, delay));
    }

    /// <summary>
    /// 展示广告协程
    /// </summary>
    IEnumerator EjectAds(AdsType adsType, float delay)
    {
        // Because the wait comes first, a request replaced by a later ShowAds call during the
        // delay never shows.
        yield return new WaitForSeconds(delay);
        // Fill waits out the delay but shows nothing; Big maps to the native ad and Small to the
        // interstitial.
        switch (adsType)
        {
            case AdsType.Fill:
                break;
            case AdsType.Banner:
                playBannerAds();
                break;
            case AdsType.Big:
                playNativeAds();
                break;
            case AdsType.Small:
                playPlaqueAds();
                break;
        }
    }



    public void YouMengTally(string label)
    {
    }


}

/*
 * Runs a seven-day login reward panel whose progress lives in PlayerPrefs: YetGetTimes counts
 * claimed days and preGetTimes holds the time of the last claim. Init7DaysPanel reads both to gray
 * claimed days and reveal the next one once a full day has passed. GetDaysToClickReward checks the
 * same conditions and, directly or from a video callback, hands the day index to ClickGetButton.
 * ClickGetButton records the claim, fills the reward popup from the day's slot, grants the day's
 * currency or hero through UserManager and refreshes MainPanel. OnEnter scales the frame open
 * horizontally, and OnExit shrinks it before hiding.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 七日登录奖励面板脚本
/// </summary>
public class SevenDaysRewardPanel : BasePanel
{


    CanvasGroup canvasGroup;
    /// <summary>
    /// 动画物体
    /// </summary>
    public Transform fream;
    /// <summary>
    /// 返回按钮
    /// </summary>
    public Button returnBtn;
    /// <summary>
    /// 获取日期奖励
    /// </summary>
    public GameObject[] Days;
    /// <summary>
    /// 单例
    /// </summary>
    public static SevenDaysRewardPanel instance;
    /// <summary>
    /// 获取按钮
    /// </summary>
    public Button GetNow;
    /// <summary>
    /// 超过获取按钮
    /// </summary>
    public Button DoubleGet;
    /// <summary>
    /// 奖励面板
    /// </summary>
    public GameObject RewardPanel;

    private void Start()
    {
        // instance is set here or in OnEnter, whichever runs first while it is still null; a later
        // panel never replaces it.
        if (instance == null)
        {
            instance = this;
        }

        canvasGroup = GetComponent<CanvasGroup>();

        //返回按钮监听
        returnBtn.onClick.AddListener(ClosePanel);
    }

    /// <summary>
    /// 出场动画
    /// </summary>
    public override void OnEnter()
    {
        if (instance == null)
        {
            instance = this;
        }

        if (canvasGroup == null)
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }

        canvasGroup.alpha = 1;
        canvasGroup.blocksRaycasts = true;
        #region 弹出动画
        // The frame grows on X from 0 to full width over 0.2 seconds, mirroring OnExit.
        fream.localScale = new Vector3(0, 1, 1);
        fream.DOScaleX(1, 0.2f);
        #endregion
        #region 更新任务详情第一页
        UpdateMission();
        #endregion
    }

    /// <summary>
    /// 更新详情刷新
    /// </summary>
    private void UpdateMission()
    {
    }

    /// <summary>
    /// 清理详情列表
    /// </summary>
    private void ClearContent()
    {
        ClearList();
    }

    /// <summary>
    /// 清理Content中任务页物体
    /// </summary>
    private void ClearList()
    {
        GameObject tempObj = null;
        // Keeps the first object whose WY_test has isReturn set, empties the list and adds that
        // object back; tempObj stays null when none matches, so null is added.
        foreach (GameObject obj in list_allObj)
        {
            WY_test temp = obj.GetComponent<WY_test>();
            if (temp != null)
            {
                if (temp.isReturn == true)
                {
                    tempObj = obj;
                    break;
                }
            }
        }
        list_allObj.Clear();
        list_allObj.Add(tempObj);
    }
    /// <summary>
    /// 退场动画
    /// </summary>
    public override void OnExit()
    {
        fream.localScale = new Vector3(1, 1, 1);
        // Alpha and raycast blocking are cleared only in OnComplete, so the panel stays visible
        // until the shrink tween ends.
        fream.DOScaleX(0, 0.2f).OnComplete(() =>
        {
            canvasGroup.alpha = 0;
            canvasGroup.blocksRaycasts = false;
        });
    }

    private void ClosePanel()
    {
        UIManager.Instance.PopPanel();
    }

    /// <summary>
    /// 七日登录面板的初始化
    /// </summary>
    public void Init7DaysPanel()
    {
        RewardPanel.SetActive(false);
        // Every marker is hidden first so the loop below starts blank. Each Days slot must have a
        // marker Image at child 0, an icon Image at child 1 and a count Text at child 2, and these
        // positions are read throughout this class.
        foreach (var item in Days)
        {
            item.transform.GetChild(0).gameObject.SetActive(false);
        }
        #region 每日登录信息的初始化代码
        // YetGetTimes is the number of days already claimed, so it is also the index of the next
        // day to claim.
        int num = PlayerPrefs.GetInt("YetGetTimes", 0);
        if (num > 0)
        {
            DateTime nowtimes = DateTime.Now;
            DateTime preTimes = DateTime.Parse(PlayerPrefs.GetString("preGetTimes"));
            // TimeSpan.Days counts whole days, so the next day unlocks 24 hours after the last
            // claim rather than at midnight: a claim at 20:00 unlocks the next day at 20:00 the
            // following day.
            TimeSpan span = nowtimes - preTimes;
            bool HadChecked = false;
            for (int i = 0; i < Days.Length; i++)
            {
                // Example: with num 2 and 30 hours since the last claim, days 0 and 1 get gray
                // markers, day 2's marker appears, and days 3 to 6 stay hidden; HadChecked limits
                // the reveal to one day.
                if (i <= num - 1)
                {
                    Days[i].transform.GetChild(0).GetComponent<Image>().color = Color.gray;
                    Days[i].transform.GetChild(0).gameObject.SetActive(true);
                }
                else
                {
                    if (span.Days >= 1 && !HadChecked)
                    {
                        Days[i].transform.GetChild(0).gameObject.SetActive(true);
                        HadChecked = true;
                    }
                    else
                    {
                        Days[i].transform.GetChild(0).gameObject.SetActive(false);
                    }
                }
            }
        }
        else
        {
            Debug.Log("1111111111111111111111111111111");
            // With no claims yet, day 0 is offered without any time check.
            Days[0].transform.GetChild(0).gameObject.SetActive(true);
        }
        #endregion
    }

    #region 具体点击获取日期奖励的代码部分
    public void GetDaysToClickReward(bool IsWatchAds)
    {
        int NowGettingTimes = PlayerPrefs.GetInt("YetGetTimes", 0);
        // Once every slot has been claimed, a click does nothing.
        if (NowGettingTimes >= Days.Length)
        {
            return;
        }
        DateTime nowDate = DateTime.Now;
        Debug.Log("nowtime+++++++++++++++++++++++++++++++++++" + nowDate);
        // An empty preGetTimes means no earlier claim, so the else branch grants the next day
        // without the marker or time check.
        if (PlayerPrefs.GetString("preGetTimes", string.Empty) != string.Empty)
        {
            DateTime preTimes = DateTime.Parse(PlayerPrefs.GetString("preGetTimes"));
            TimeSpan span = nowDate - preTimes;
            // The claim needs the marker that Init7DaysPanel reveals and at least one whole day
            // since the last claim; otherwise the click does nothing.
            if (Days[NowGettingTimes].transform.GetChild(0).gameObject.activeInHierarchy && span.Days >= 1)
            {
                if (IsWatchAds)
                {
                    // With ads, ClickGetButton runs from the callback passed to
                    // CytarenSdk.PlayVideo rather than right here.
                    CytarenSdk.PlayVideo(
                        () =>
                        {
                            ClickGetButton(NowGettingTimes, true);
                        });
                }
                else
                {
                    ClickGetButton(NowGettingTimes, false);
                }
            }
        }
        else
        {
            if (IsWatchAds)
            {
                CytarenSdk.PlayVideo(
                    () =>
                    {
                        ClickGetButton(NowGettingTimes, true);
                    });
            }
            else
            {
                ClickGetButton(NowGettingTimes, false);
            }
        }
    }


    public void ClickGetButton(int num, bool IsWatchAds)
    {
        #region 获取日期奖励的实现部分

        DateTime now = DateTime.Now;
        // The time is stored in DateTime's default string form, which the DateTime.Parse calls
        // above read back for the day check.
        PlayerPrefs.SetString("preGetTimes", now.ToString());
        int YetGetTimes = PlayerPrefs.GetInt("YetGetTimes", 0);
        // Incrementing YetGetTimes moves the next claim to the following slot.
        PlayerPrefs.SetInt("YetGetTimes", YetGetTimes + 1);
        Days[num].transform.GetChild(0).gameObject.SetActive(true);
        Days[num].transform.GetChild(0).GetComponent<Image>().color = Color.gray;
        if (IsWatchAds)
        {
            // Copies the day's icon into the popup; the popup's icon, count Text and count object
            // sit under RewardPanel child 1, then child 1, at children 0, 1 and 2.
            RewardPanel.transform.GetChild(1).GetChild(1).GetChild(0).GetComponent<Image>().sprite = Days[num].transform.GetChild(1).GetComponent<Image>().sprite;
            // If a slot's count text is empty, the popup count text is cleared and the count
            // object is hidden.
            if (Days[num].transform.GetChild(2).GetComponent<Text>().text == string.Empty)
            {
                RewardPanel.transform.GetChild(1).GetChild(1).GetChild(1).GetComponent<Text>().text = string.Empty;
                RewardPanel.transform.GetChild(1).GetChild(1).GetChild(2).gameObject.SetActive(false);
            }
            else
            {
                // With ads the shown count is doubled, so a slot reading 200 shows 400; int.Parse
                // throws if the slot text is not an integer.
                RewardPanel.transform.GetChild(1).GetChild(1).GetChild(1).GetComponent<Text>().text = int.Parse(Days[num].transform.GetChild(2).GetComponent<Text>().text) * 2 + string.Empty;
                RewardPanel.transform.GetChild(1).GetChild(1).GetChild(2).gameObject.SetActive(true);
            }
        }
        else
        {
            RewardPanel.transform.GetChild(1).GetChild(1).GetChild(0).GetComponent<Image>().sprite = Days[num].transform.GetChild(1).GetComponent<Image>().sprite;
            if (Days[num].transform.GetChild(2).GetComponent<Text>().text == string.Empty)
            {
                RewardPanel.transform.GetChild(1).GetChild(1).GetChild(1).GetComponent<Text>().text = string.Empty;
                RewardPanel.transform.GetChild(1).GetChild(1).GetChild(2).gameObject.SetActive(false);
            }
            else
            {
                RewardPanel.transform.GetChild(1).GetChild(1).GetChild(1).GetComponent<Text>().text = int.Parse(Days[num].transform.GetChild(2).GetComponent<Text>().text) + string.Empty;
                RewardPanel.transform.GetChild(1).GetChild(1).GetChild(2).gameObject.SetActive(true);
            }
        }
        #endregion
        #region 获取日期奖励对应的物品数据部分的核心代码
        // The watched-ad amounts are larger: 400 against 200 diamonds, 40000 against 20000 coins,
        // and 1888 against 999 on slot 6, while slot 1 unlocks the "xiaoxing" hero either way.
        if (IsWatchAds)
        {
            switch (num)
            {
                case 0:
                    UserManager.Instance.userData.userDiamondsCount += 400;
                    MainPanel.instance.UpdatePlayerData();
                    break;
                case 1:
                    // Day 1 also refreshes MainPanel's hero unlock display before the player data.
                    UserManager.Instance.userData.heroes["xiaoxing"].isUnlucked = true;
                    MainPanel.instance.UpdateHerosLuck();
                    MainPanel.instance.UpdatePlayerData();
                    break;
                case 2:
                    UserManager.Instance.userData.userCoinCount += 40000;
                    MainPanel.instance.UpdatePlayerData();
                    break;
                case 3:
                    UserManager.Instance.userData.userCoinCount += 40000;
                    MainPanel.instance.UpdatePlayerData();
                    break;
                case 4:
                    //获取钻石
                    UserManager.Instance.userData.userDiamondsCount += 400;
                    MainPanel.instance.UpdatePlayerData();
                    break;
                case 5:
                    UserManager.Instance.userData.userCoinCount += 40000;
                    MainPanel.instance.UpdatePlayerData();
                    break;
                case 6:
                    //获取钻石
                    UserManager.Instance.userData.userDiamondsCount += 1888;
                    MainPanel.instance.UpdatePlayerData();
                    break;
                // An index past 6 still records the claim and shows the popup, but grants nothing.
                default:
                    break;
            }
        }
        else
        {
            switch (num)
            {
                case 0:
                    UserManager.Instance.userData.userDiamondsCount += 200;
                    MainPanel.instance.UpdatePlayerData();
                    break;
                case 1:
                    UserManager.Instance.userData.heroes["xiaoxing"].isUnlucked = true;
                    MainPanel.instance.UpdateHerosLuck();
                    MainPanel.instance.UpdatePlayerData();
                    break;
                case 2:
                    UserManager.Instance.userData.userCoinCount += 20000;
                    MainPanel.instance.UpdatePlayerData();
                    break;
                case 3:
                    UserManager.Instance.userData.userCoinCount += 20000;
                    MainPanel.instance.UpdatePlayerData();
                    break;
                case 4:
                    //获取钻石
                    UserManager.Instance.userData.userDiamondsCount += 200;
                    MainPanel.instance.UpdatePlayerData();
                    break;
                case 5:
                    UserManager.Instance.userData.userCoinCount += 20000;
                    MainPanel.instance.UpdatePlayerData();
                    break;
                case 6:
                    //获取钻石
                    UserManager.Instance.userData.userDiamondsCount += 999;
                    MainPanel.instance.UpdatePlayerData();
                    break;
                default:
                    break;
            }

        }

        #endregion
        // The popup is shown only after the claim is stored and the reward is granted.
        RewardPanel.SetActive(true);
    }
    #endregion
}

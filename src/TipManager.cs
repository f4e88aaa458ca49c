/*
 * Scene-persistent tip dialog. ShowTip fills the dialog after an X-scale pop-in, with an optional
 * talker portrait and name. It replaces the confirm button's listener with the given action, or
 * with closing. ChoiseUseValue reuses the same frame as an exchange dialog, where useCount is
 * changed with the +/- buttons and converted at 100 coins per crystal. ShowEncourageTip and
 * ShowAdsTip pick a random tip from the user data. Tips with an empty eventLabel count as
 * encouragement. The others are ad prompts whose confirm broadcasts that label through
 * EventCenter.
 */
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using Helper;

/// <summary>
/// 提示管理器
/// </summary>
public class TipManager : MonoSingleton<TipManager>
{
    /// <summary>
    /// 取消按钮
    /// </summary>
    public Button cancelBtn;

    /// <summary>
    /// 确认按钮
    /// </summary>
    public Button confirmBtn;

    /// <summary>
    /// 遮罩
    /// </summary>
    public Button maskBg;

    /// <summary>
    /// 提示细节
    /// </summary>
    public Text tipDetailText;

    /// <summary>
    /// 提示标题
    /// </summary>
    public Text tipTitleText;

    /// <summary>
    /// 提示框
    /// </summary>
    public Transform tipFream;

    /// <summary>
    /// 选择货币的面板
    /// </summary>
    public Transform choiseValueFream;

    /// <summary>
    /// 增加值的按钮
    /// </summary>
    public Button addBtn;

    /// <summary>
    /// 减少值的按钮
    /// </summary>
    public Button reduceBtn;

    /// <summary>
    /// 增加减少文本
    /// </summary>
    public Text useCountText;

    /// <summary>
    /// 说话人动画
    /// </summary>
    public Transform roleAnis;

    /// <summary>
    /// 玩家名称背景
    /// </summary>
    public Transform roleNameBg;

    /// <summary>
    /// 计数器
    /// </summary>
    public int useCount = 1;

    /// <summary>
    /// 显示过的limited类型提示
    /// </summary>
    private static Dictionary<string, int> limitedTypeCount;

    private void Awake()
    {
        // Keeps the dialog alive across scene loads.
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// 绑定基本事件
    /// </summary>
    private void Start()
    {
        cancelBtn.onClick.AddListener(CloseTipPanel);
        maskBg.onClick.AddListener(CloseTipPanel);
        // The add button has no upper limit; the reduce button keeps useCount at 1 or more.
        addBtn.onClick.AddListener(() =>
        {
            useCount += 1;
            UpdateTextInfo();
        });
        reduceBtn.onClick.AddListener(() =>
        {
            if (useCount <= 1)
            {
                return;
            }

            useCount -= 1;
            UpdateTextInfo();
        });
    }

    /// <summary>
    /// 关闭提示框
    /// </summary>
    public void CloseTipPanel()
    {
        // SetUpdate(true) lets the tween run while Time.timeScale is 0, so the dialog can close
        // while the game is paused. Texts and the mask are cleared only after the frame has
        // collapsed.
        tipFream.DOScaleX(0.0f, 0.1f).SetUpdate(true).OnComplete(() =>
        {
            tipTitleText.text = string.Empty;
            tipDetailText.text = string.Empty;
            maskBg.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// 改变标题
    /// </summary>
    public void ChangeTitle(string str)
    {
        tipDetailText.text = str;
    }

    /// <summary>
    /// 显示提示框
    /// </summary>
    public void ShowTip(string detail, UnityAction canfirmBtnEvent = null, TextAnchor alignment = TextAnchor.MiddleCenter, string title = "提示", string talkerName = "")
    {
        // A null or empty detail closes the dialog instead of opening it.
        if (string.IsNullOrEmpty(detail))
        {
            CloseTipPanel();
            return;
        }

        // Every talker child is hidden first, so only the one named by talkerName shows. An
        // unknown name shows none but still shows the name plate.
        for (int i = 0; i < roleAnis.childCount; i++)
        {
            roleAnis.GetChild(i).gameObject.SetActive(false);
        }

        if (talkerName != string.Empty)
        {
            roleAnis.gameObject.SetActive(true);
            if (roleAnis.Find(talkerName) != null)
            {
                roleAnis.Find(talkerName).gameObject.SetActive(true);
            }

            roleNameBg.gameObject.SetActive(true);
            if (roleNameBg.GetComponentInChildren<Text>())
            {
                roleNameBg.GetComponentInChildren<Text>().text = ReturnName(talkerName);
            }
        }
        else
        {
            roleAnis.gameObject.SetActive(false);
            roleNameBg.gameObject.SetActive(false);
        }
        maskBg.gameObject.SetActive(true);
        choiseValueFream.gameObject.SetActive(false);
        tipDetailText.text = string.Empty;
        tipTitleText.text = string.Empty;
        tipDetailText.alignment = alignment;
        // X scale is reset to 0 before the tween, and the texts are set only when it completes, so
        // the text does not show in a half-open frame.
        tipFream.localScale = new Vector3(0.0f, tipFream.localScale.y, tipFream.localScale.z);
        tipFream.DOScaleX(1.0f, 0.1f).SetUpdate(true).OnComplete(() =>
        {
            tipDetailText.text = detail;
            tipTitleText.text = title;
        });

        // Earlier listeners are removed so callbacks from past tips do not pile up. A given action
        // replaces closing, so that action must close the dialog itself if needed.
        confirmBtn.onClick.RemoveAllListeners();
        if (canfirmBtnEvent != null)
        {
            confirmBtn.onClick.AddListener(canfirmBtnEvent);
        }
        else
        {
            confirmBtn.onClick.AddListener(CloseTipPanel);
        }
    }

    /// <summary>
    /// 返回名字
    /// </summary>
    private string ReturnName(string talkerName)
    {
        // Keys ending in "jj" or "tt" share a display name with their base key. Any key not listed
        // gets the default name.
        switch (talkerName)
        {
            case "meiqi":
              return "美  琪";
            case "meiqijj":
              return "美  琪";
            case "jieboshi":
              return "杰博士";
            case "shenlan":
              return "深  蓝";
            case "shenlanjj":
              return "深  蓝";
            case "chiyan":
              return "炽  焰";
            case "chiyanjj":
              return "炽  焰";
            case "xiaoxue":
              return "小  雪";
            case "tiequan":
              return "铁  拳";
            case "tiequanjj":
              return "铁  拳";
            case "xiaoxing":
              return "小  星";
            case "xiaoxingjj":
              return "小  星";
            case "aoteman":
              return "奥特曼";
            case "yite":
              return "伊  特";
            case "yitett":
              return "伊  特";
            case "luoke":
              return "洛  克";
            case "huolong":
              return "小火龙";
            case "jianyuzhang":
              return "监狱长";
            case "kebi":
              return "柯  比";
            case "daimeng":
              return "戴  蒙";
            case "landashi":
              return "兰大师";
            default:
              return "匿  名";
        }
    }

    /// <summary>
    /// 选择兑换金额
    /// </summary>
    public void ChoiseUseValue()
    {
        choiseValueFream.gameObject.SetActive(true);
        maskBg.gameObject.SetActive(true);
        // The count restarts at 1 each time the exchange dialog opens.
        useCount = 1;
        tipDetailText.text = string.Empty;
        tipDetailText.alignment = TextAnchor.MiddleCenter;
        tipFream.localScale = new Vector3(0.0f, tipFream.localScale.y, tipFream.localScale.z);
        tipFream.DOScaleX(1.0f, 0.1f).SetUpdate(true).OnComplete(() =>
        {
            UpdateTextInfo();
        });

        confirmBtn.onClick.RemoveAllListeners();
        confirmBtn.onClick.AddListener(() =>
        {
            // If the count is larger than the diamonds held, nothing is exchanged and a tip offers
            // free diamonds through an ad. Otherwise, for example, useCount 3 adds 300 coins and
            // removes 3 diamonds.
            if (UserManager.Instance.userData.userDiamondsCount < useCount)
            {
                ShowTip("您的创世晶石不足！", ()=> 
                {
                    AdsManager.Instance.GetFreeDiamondsByAds();
                });
            }
            else
            {
                UserManager.Instance.userData.userCoinCount += useCount * 100;
                UserManager.Instance.userData.userDiamondsCount -= useCount;
                MainPanel.instance.UpdatePlayerData();
                CloseTipPanel();
            }
        });
    }

    /// <summary>
    /// 更新文本信息
    /// </summary>
    private void UpdateTextInfo()
    {
        // For useCount 2 the message shows 2 and 200.
        tipDetailText.text = $"是否使用<color=yellow> {useCount} </color>创世晶石兑换<color=yellow> {useCount * 100} </color>金币？";
        useCountText.text = useCount.ToString();
    }

    /// <summary>
    /// 显示激励提示
    /// </summary>
    public void ShowEncourageTip()
    {
        // Only tips with an empty eventLabel qualify. With none, nothing is shown.
        List<Tip> canShowTips = new List<Tip>();

        for (int i = 0; i < UserManager.Instance.userData.tips.Length; i++)
        {
            if (UserManager.Instance.userData.tips[i].eventLabel == string.Empty)
            {
                canShowTips.Add(UserManager.Instance.userData.tips[i]);
            }
        }

        if (canShowTips.Count == 0)
        {
            return;
        }

        Tip tip = canShowTips[UnityEngine.Random.Range(0, canShowTips.Count)];

        //标题
        ShowTip(tip.messageDetail, null, TextAnchor.MiddleCenter, "提示", tip.talker);
    }

    /// <summary>
    /// 显示广告提示
    /// </summary>
    public void ShowAdsTip()
    {
        //提示概率
        if (UnityEngine.Random.Range(0.0f, 1.0f) > 0.25f)
        {
            return;
        }

        List<Tip> canShowTips = new List<Tip>();

        for (int i = 0; i < UserManager.Instance.userData.tips.Length; i++)
        {
            if (UserManager.Instance.userData.tips[i].eventLabel != string.Empty)
            {
                canShowTips.Add(UserManager.Instance.userData.tips[i]);
            }
        }

        if (canShowTips.Count == 0)
        {
            return;
        }

        //随机提示
        Tip randTip = canShowTips[UnityEngine.Random.Range(0, canShowTips.Count)];

        //标题
        ShowTip(randTip.messageDetail, () => 
        {
            // The tip is captured by the lambda, so the label broadcast is the one shown in this
            // dialog.
            EventCenter.Broadcast(randTip.eventLabel);
        }, TextAnchor.MiddleCenter, "提示", randTip.talker);
    }

}

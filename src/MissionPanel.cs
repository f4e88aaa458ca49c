/*
 * Shows the daily training missions stored in UserManager's user data as a list of rows and lets
 * the player claim each mission's crystal reward. Start subscribes one EventCenter listener per
 * mission label, and each listener adds one to that mission's currentTimes. OnEnter makes the
 * panel visible, widens the frame from zero width and rebuilds the rows from the current mission
 * state. OnExit shrinks the frame and hides the panel. A claim adds bonusCount to
 * userDiamondsCount only when the mission is complete and its bonus has not yet been taken.
 */
using DG.Tweening;
using Helper;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

//医师训练
public class MissionPanel : BasePanel
{
    private CanvasGroup canvasGroup;
    public Transform fream;
    public Transform missionContent;
    public GameObject missionItemPrefab;
    public Button returnBtn;
    private void Start()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        returnBtn.onClick.AddListener(ClosePanel);

        for (int i = 0; i < UserManager.Instance.userData.missions.Length; i++)
        {
            // C# shares one loop variable across all iterations, so capturing i itself would make
            // every listener see the final value; temp gives each listener its own index.
            var temp = i;
            EventCenter.AddListener(UserManager.Instance.userData.missions[i].missionLabel, () =>
            {
                UserManager.Instance.userData.missions[temp].currentTimes += 1;
            });
        }
    }
    public override void OnEnter()
    {
        // OnEnter can run before Start has cached the CanvasGroup, so the component is fetched
        // here if it is still missing.
        if (canvasGroup == null)
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }
        canvasGroup.alpha = 1;
        canvasGroup.blocksRaycasts = true;
        // The frame starts at zero width so that DOScaleX opens it to full width over 0.2 seconds.
        fream.localScale = new Vector3(0, 1, 1);
        fream.DOScaleX(1, 0.2f);

        UpdateMission();

    }

    /// <summary>
    /// 更新任务列表
    /// </summary>
    private void UpdateMission()
    {
        // Rows are rebuilt on every entry, so old rows must be removed first; otherwise each visit
        // would add a duplicate set.
        ClearContent();

        for (int i = 0; i < UserManager.Instance.userData.missions.Length; i++)
        {
            var temp = i;
            var obj = Instantiate(missionItemPrefab);
            obj.transform.localScale = Vector3.one;
            // Passing false keeps the prefab's local transform, so the row keeps the scale of one
            // set just above instead of adjusting for the parent.
            obj.transform.SetParent(missionContent, false);

            obj.transform.Find("MissionID").GetComponent<Text>().text = "每日训练任务" + UserManager.Instance.userData.missions[i].missionID + ":";
            obj.transform.Find("MissionDetail").GetComponent<Text>().text = UserManager.Instance.userData.missions[i].missionDetail + "(" + UserManager.Instance.userData.missions[i].currentTimes + "/" + UserManager.Instance.userData.missions[i].totalTimes + ")";
            obj.transform.Find("MissionBonus").GetComponent<Text>().text = UserManager.Instance.userData.missions[i].bonusCount + "晶石";
            // The button is clickable only when the mission is complete and unclaimed. A completed
            // and claimed mission, for example, gives true && false, which disables it.
            obj.transform.Find("ReceiveBtn").GetComponent<Button>().interactable = UserManager.Instance.userData.missions[temp].missionOver && !UserManager.Instance.userData.missions[temp].missionBonusGot;
            // The label shows claimed or claim depending on missionBonusGot. The check below then
            // replaces it with not achieved whenever the mission is incomplete.
            obj.transform.Find("ReceiveBtn").GetComponentInChildren<Text>().text = UserManager.Instance.userData.missions[temp].missionBonusGot ? "已领取" : "领取";
            //若任务未完成就将按钮上的字换成未达成
            if (!UserManager.Instance.userData.missions[temp].missionOver)
            {
                obj.transform.Find("ReceiveBtn").GetComponentInChildren<Text>().text = "未达成";
            }

            // The handler reads mission state when it is clicked, not when the row is built. That
            // way it applies the same checks as the button state, in order: already claimed first,
            // then incomplete.
            obj.transform.Find("ReceiveBtn").GetComponent<Button>().onClick.AddListener(delegate ()
            {
                GlobalAudioPlayer.PlaySFX("ButtonStart", true);
                //双重判断  1是否已领取过奖励，2任务是否完成
                if (UserManager.Instance.userData.missions[temp].missionBonusGot)
                {
                    TipManager.Instance.ShowTip("该任务奖励已领取过，请明日再来！");
                    return;
                }
                else 
                {
                    if (!UserManager.Instance.userData.missions[temp].missionOver)
                    {
                        TipManager.Instance.ShowTip("该任务未完成，请继续努力！");
                        return;
                    }
                    else
                    {
                        TipManager.Instance.ShowTip("奖励已领取，请查收！");
                        Debug.Log("UserManager.Instance.userData.missions[index].bonusCount----------------" + UserManager.Instance.userData.missions[temp].bonusCount);
                        // With a bonusCount of 10 and 50 diamonds, this leaves 60. The flag on the
                        // next line blocks a second claim.
                        UserManager.Instance.userData.userDiamondsCount += UserManager.Instance.userData.missions[temp].bonusCount;
                        UserManager.Instance.userData.missions[temp].missionBonusGot = true;
                    }
                }
                

            });

            list_allObj.Add(obj);
        }
    }

    //先清空列表  再清空content
    private void ClearContent()
    {
        ClearList();

        //需要清空missionContent下指定gameObject的子物体
        for (int i = missionContent.childCount - 1; i >= 0; i--)
        {
            WY_test w_test;
            
            w_test = missionContent.GetChild(i).GetComponent<WY_test>();
            if (w_test != null)
            {
                if (w_test.isReturn)
                {
                    continue;
                }
            }
            
            Destroy(missionContent.GetChild(i).gameObject);


        }
    }

    //列表特殊处理
    private void ClearList()
    {
        // Only the first entry with isReturn set is kept. The loop breaks at it, so any later such
        // entries are dropped when the list is cleared.
        GameObject temp = null;
        //需要清空显示列表  
        foreach (var item in list_allObj)
        {
            var w = item.GetComponent<WY_test>();
            if (w != null)
            {
                if (w.isReturn)
                {
                    temp = item;
                    break;
                }
            }
        }
        list_allObj.Clear();
        if (temp != null)
        {
            list_allObj.Add(temp);
        }
    }

    public override void OnExit()
    {
        fream.localScale = new Vector3(1, 1, 1);
        // Alpha and raycast blocking are turned off only when the shrink ends, so the panel stays
        // visible for the whole animation.
        fream.DOScaleX(0, 0.2f).OnComplete(() =>
        {
            canvasGroup.alpha = 0;
            canvasGroup.blocksRaycasts = false;
        });


    }

    #region button事件
    private void ClosePanel()
    {
        UIManager.Instance.PopPanel();
    }

    
    #endregion

    #region 多面板切换 脚本逻辑

    public override void ProcessAllBtnEvents()
    {
        base.ProcessAllBtnEvents();
    }

    //面板切换
    IEnumerator SetPanelActiveIdx()
    {
        yield return new WaitForSeconds(0.5f);

        GameObject _objset = GetCurPanel(UIPanelType.MainMenu).gameObject;
    }


    public BasePanel GetCurPanel(UIPanelType panelType)
    {
        return UIManager.Instance.GetPanel(panelType);

    }
    public BasePanel GetCurPanel(string panelTypeString)
    {
        //返回枚举类型
        UIPanelType meunPanel = (UIPanelType)System.Enum.Parse(typeof(UIPanelType), panelTypeString);
        return UIManager.Instance.GetPanel(meunPanel);
    }


    #endregion
}

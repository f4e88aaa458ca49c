/*
 * Cover screen offering guest or normal login; each path pops this panel from the UI stack and
 * pushes the next one. Visibility is switched through the CanvasGroup, as in the other panels.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Helper;
using ApplicationManagment;

public class LoginCoverUI : BasePanel
{
    private CanvasGroup canvasGroup;

    public Button touristsBtn;
    public Button loginBtn;

    private void Start()
    {
        canvasGroup = GetComponent<CanvasGroup>();

        touristsBtn.onClick.AddListener(TouristsLogin);
        loginBtn.onClick.AddListener(NormalLogin);
    }

    void ExitGameUI()
    {
        Application.Quit();
    }

    #region 不同场景的切换
    /// <summary> 游客登录 </summary>
    void TouristsLogin()
    {
        // The guest notice's confirm callback closes this panel, opens VerificationUI and calls
        // ShowTip again with empty text to dismiss the dialog.
        MonoSingleton<TipManager>.Instance.ShowTip("您当前处于游客体验模式，在游客体验模式下，用户无须实名注册，但不能充值和付费消费。对使用同一硬件设备的用户，" +
            "在15天内不能重复体验该游戏的游戏模式。若您超过1小时或者同一设备15天内重复体验该游戏，游戏会强制退出。但是您可以实名注册来继续游戏。", 
            () =>
        {
            ClosePanel();
            UIManager.Instance.PushPanel(UIPanelType.VerificationUI);

            MonoSingleton<TipManager>.Instance.ShowTip(string.Empty, null, TextAnchor.MiddleCenter, "提示", string.Empty);// 关闭提示框
            
        }, TextAnchor.MiddleLeft, "游客体验模式", string.Empty);
    }
    /// <summary> 普通登陆 </summary>
    void NormalLogin()
    {
        ClosePanel();
        UIManager.Instance.PushPanel(UIPanelType.LoginUI);
    }
    #endregion

    #region 通用关闭、打开面板方法
    public override void OnEnter()
    {
        // Fetched lazily so OnEnter works even if it is called before Start.
        if (canvasGroup == null)
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }
        canvasGroup.alpha = 1;
        canvasGroup.blocksRaycasts = true;
    }

    void ClosePanel()
    {
        UIManager.Instance.PopPanel();
    }

    public override void OnExit()
    {
        canvasGroup.alpha = 0;
        canvasGroup.blocksRaycasts = false;
    }
    #endregion
}

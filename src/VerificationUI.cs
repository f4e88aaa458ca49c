/*
 * Real-name registration panel that shows and hides itself through its CanvasGroup when the UI
 * manager calls OnEnter and OnExit. Register checks the inputs, logs them and swaps this panel for
 * the cover page, while the return button swaps it for the login cover.
 */
using UnityEngine.UI;
using UnityEngine;

public class VerificationUI : BasePanel
{

    /// <summary>
    /// The panel is hidden by alpha and raycast blocking rather than by deactivation, so it stays
    /// active but cannot be clicked.
    /// </summary>
    private CanvasGroup canvasGroup;

    public Button returnToGameBtn;
    public Button regesterBtn;
    public InputField nameInputField; // 姓名输入框
    public InputField idInputField; // 证件号输入框
    public Toggle confirmToggle; // 玩家确认


    void Start()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        returnToGameBtn.onClick.AddListener(ClosePanel);

        regesterBtn.onClick.AddListener(Regeter);
    }

    /// <summary>
    /// An empty name or ID is reported before the consent toggle is checked; any failure shows a
    /// tip and leaves the panel open.
    /// </summary>
    void Regeter()
    {
        if(string.IsNullOrEmpty(nameInputField.text) || string.IsNullOrEmpty(idInputField.text))
        {
            Helper.MonoSingleton<TipManager>.Instance.ShowTip("姓名或证件号不能为空！");
            return;
        }

        if (!confirmToggle.isOn)
        {
            Helper.MonoSingleton<TipManager>.Instance.ShowTip("请确认勾选同意用户隐私政策");
            return;
        }

        string name = nameInputField.text;
        int id = 0;
        // Text that doesn't parse as an int, such as letters or more digits than an int holds,
        // leaves id at 0 in the log.
        int.TryParse(idInputField.text ,out id);

        print("提交注册-姓名：" + name + "，证件号：" + id);

        // 返回登陆界面
        UIManager.Instance.PopPanel();
        UIManager.Instance.PushPanel(UIPanelType.CoverPagePanel);




    }

    public override void OnEnter()
    {
        // OnEnter can run before Start has cached the group, so it is fetched here too.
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
        // This goes to LoginCoverUI, whereas a successful registration goes to CoverPagePanel.
        UIManager.Instance.PushPanel(UIPanelType.LoginCoverUI);
    }

    public override void OnExit()
    {
        canvasGroup.alpha = 0;
        canvasGroup.blocksRaycasts = false;
    }


    /// <summary>
    /// Shows the minors' play-time and spending notices in turn; both play-time notices quit the
    /// application from their callback.
    /// </summary>
    void Fun()
    {
        Helper.MonoSingleton<TipManager>.Instance.ShowTip("您当前注册的用户属于未成年，根据国家关于防止未成年人沉迷网络相关规定，每日22时至次日8时，该游戏将不以任何形式为未成年人提供游戏服务。请在时段内登录游戏进行游玩，请好好休息爱护身体。", () =>
        {
            Application.Quit();
        }
        , TextAnchor.MiddleLeft, "未成年游戏使用时段");


        Helper.MonoSingleton<TipManager>.Instance.ShowTip("您当前注册的用户属于未成年，根据国家关于防止未成年人沉迷网络相关规定，法定节假日每日累计不得超过3小时，其他时间每日累计不得超过1.5小时。若未成年人用户体验游戏内容累计时间超过上述限制，则强制关闭游戏。今日游戏时长已满，请好好休息明日再来。",
            () =>
            {
                Application.Quit();
            }, TextAnchor.MiddleLeft, "未成年游戏时长");

        Helper.MonoSingleton<TipManager>.Instance.ShowTip("您当前注册的用户属于未成年，根据国家关于防止未成年人沉迷网络相关规定，限制未成年人使用与其民事行为能力不符的付费服务。该游戏中将不为未满8周岁的用户提供游戏付费服务。8周岁以上未满16周岁的用户，单次充值金额不得超过50元人民币，每月充值金额累计不得超过200元人民币；16周岁以上未满18周岁的用户，单次充值金额不得超过100元人民币，每月充值金额累计不得超过400元人民币。您的充值金额已到达上限。", () =>
        {
            Helper.MonoSingleton<TipManager>.Instance.ShowTip("");
            return;

        }, TextAnchor.MiddleLeft, "未成年人付费服务");
    }
}

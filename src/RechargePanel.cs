/*
 * Shows a recharge panel with six purchase tiers whose frame drops in from above and slides back
 * up before closing. Awake finds the frame and return button and fills three parallel tables
 * indexed by button position. Start wires the buttons, and each tier button opens a prompt whose
 * callback adds that tier's base and bonus amounts to the user's diamond count. OnEnter and OnExit
 * show and hide the panel and its input through the CanvasGroup, and OnClosePanel pops it from
 * UIManager.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class RechargePanel : BasePanel
{
    CanvasGroup canvasGroup;

    Button returnBtn;

    RectTransform fream;

    public Button[] rechargeBtns;
    public Button vipBtn;

    /// <summary>
    /// Entry k of amounts, rewords and gifts all belong to rechargeBtns[k], so the inspector array
    /// must hold no more than six buttons.
    /// </summary>
    private int[] amounts;
    private int[] rewords;
    private int[] gifts;

    private void Awake()
    {
        returnBtn = transform.Find("BG/Fream/ReturnBtn").GetComponent<Button>();

        fream = transform.Find("BG/Fream").GetComponent<RectTransform>();

        amounts = new int[6] { 6, 25, 68, 198, 398, 648 };
        rewords = new int[6] { 100, 425, 1150, 3300, 6650, 11800 };
        gifts = new int[6] { 5, 10, 80, 150, 300, 450 };
    }

    void Start()
    {
        if (canvasGroup == null)
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }


        //返回按钮监听
        returnBtn.onClick.AddListener(() =>
        {
            // The frame slides up to y 1000 over 0.3 seconds, and the panel is popped only once
            // that tween completes.
            fream.DOLocalMoveY(1000f, 0.3f).OnComplete(() =>
            {
                OnClosePanel();
            });
        });

        //非至尊vip按钮监听
        vipBtn.onClick.AddListener(() => 
        {
            TipManager.Instance.ShowTip("至尊特权功能暂未开启，敬请期待！");
        });

        //充值按钮监听
        for (int index = 0; index < rechargeBtns.Length; index++)
        {
            // Each lambda needs its own copy, because capturing the for variable directly would
            // leave every listener reading its final value, rechargeBtns.Length.
            var i = index;

            rechargeBtns[index].onClick.AddListener(() =>
            {
                Recharge(i);
            });
        }

    }

    /// <summary>
    /// 充值
    /// </summary>
    private void Recharge(int btnIndex)
    {
        TipManager.Instance.ShowTip("是否花费<color=yellow> " + amounts[btnIndex] + " </color>元购买<color=yellow> " + rewords[btnIndex] + " </color> 个创世晶石？" + "额外赠送<color=yellow> " + gifts[btnIndex] + " </color>个创世晶石！",
            () =>
            {
                // For the third button this is 1150 + 80 = 1230.
                var otherReward = rewords[btnIndex] + gifts[btnIndex];
                UserManager.Instance.userData.userDiamondsCount += otherReward;
                TipManager.Instance.ShowTip("购买成功，您一共获得<color=yellow> " + otherReward + " </color>个创世晶石！请查收。");
            });
    }

    /// <summary>
    /// 面板进入时动画
    /// </summary>
    public override void OnEnter()
    {
        if (canvasGroup == null)
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }

        canvasGroup.alpha = 1;
        canvasGroup.blocksRaycasts = true;

        // Starting at y 1000 matches where the return button sends the frame, so every entry
        // slides down from the same point.
        fream.localPosition = new Vector3(0f, 1000f, 0f);
        fream.DOLocalMoveY(0f, 0.3f);
    }

    /// <summary>
    /// 面板退出时动画
    /// </summary>
    public override void OnExit()
    {
        canvasGroup.alpha = 0;
        canvasGroup.blocksRaycasts = false;
    }

    /// <summary>
    /// 退出面板按钮
    /// </summary>
    public void OnClosePanel()
    {
        UIManager.Instance.PopPanel();
    }
}

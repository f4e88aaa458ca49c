/// <summary>
/// 面板类型，名称与面板表（Resources/UIPanelType.json）中的 panelTypeString 一一对应
/// </summary>
public enum UIPanelType
{
    CoverPagePanel,        // 封面
    MainPanel,             // 主菜单（GameRoot 不显示封面时直接进入）
    MainMenu,              // 主菜单，与 MainPanel 同一面板
    LoginCoverUI,          // 登录封面
    LoginUI,               // 登录
    RegesterUI,            // 注册
    VerificationUI,        // 实名认证
    GamingPanel,           // 关卡中的操作界面
    GameSettingPanel,      // 关卡中的暂停设置
    GameWinPanel,          // 闯关成功
    GameFailPanel,         // 闯关失败
    FieryDragonPanel,      // 小火龙
    MissionPanel,          // 每日任务
    SevenDaysRewardPanel,  // 七日登录奖励
    UpdateRolePanel,       // 英雄养成
    MainSettingPanel,      // 主菜单设置
    UpdateArmorPanel,      // 装备升级（UpdateEquipPanel）
    RechargePanel,         // 钻石商店（代码中无人入栈，由按钮 OnPushPanel("RechargePanel") 打开）
}

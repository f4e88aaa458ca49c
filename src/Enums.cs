/// <summary>
/// 掉落物类型
/// </summary>
public enum DropGoodsType
{
    Cash,            // 金币
    HP,              // 回血
    MP,              // 回蓝
    SHIELD,          // 护盾
    Attack,          // 攻击加成
    Defence,         // 防御加成
    Crit,            // 暴击加成
    CD,              // 刷新技能冷却
    BlueSpar,        // 蓝晶石
    RedSpar,         // 红晶石
    PurpleSpar,      // 紫晶石
    YellowSpar,      // 黄晶石
    GreenSpar,       // 绿晶石
    ExpCard_green,   // 经验卡
    ExpCard_blue,
    ExpCard_red,
    ExpCard_purple,
    ExpCard_orange,
}

/// <summary>
/// 敌人名称
/// </summary>
public enum EnemyName
{
    None,
    EnemyC,
    EnemyD,
    BossYite,
    EliteLuoke,
    ElitePaopao,
    EliteZuanshi,
    EliteMofang,
    EliteJianshang,
    BossUltraman,
}

/// <summary>
/// 敌人类型：普通、精英、Boss
/// </summary>
public enum EnemyType
{
    Normal,
    Elite,
    Boss,
}

/// <summary>
/// 敌人状态：只有 Normal 时才能攻击（默认值）
/// </summary>
public enum EnemyStatus
{
    Normal,     // 正常
    Fly,        // 击飞
    Stiff,      // 僵直
    StopMove,   // 禁锢
}

/// <summary>
/// 敌人出场方式
/// </summary>
public enum AppearanceMode
{
    Null,     // 直接出现
    WalkIn,   // 走入
    FallIn,   // 落下
    JumpIn,   // 跳入
    RunIn,    // 跑入
}

/// <summary>
/// 技能的控制效果
/// </summary>
public enum SkillType
{
    Null,       // 无（受击）
    JiTui,      // 击退
    JiFei,      // 击飞
    JiangZhi,   // 僵直
    JinGu,      // 禁锢
}

/// <summary>
/// 技能伤害的判定方式
/// </summary>
public enum DamageType
{
    Distance,    // 距离
    Ray,         // 射线
    Range,       // 范围
    Collision,   // 碰撞
}

/// <summary>
/// 小火龙形态
/// </summary>
public enum DragonType
{
    Small,
    Middle,
    Big,
}

/// <summary>
/// 英雄类型
/// </summary>
public enum HeroTpye
{
    Ultraman,
    Chiyan,
    XiaoXing,
    TieQuan,
    WeiLan,
    MeiQi,
}

/// <summary>
/// 可破坏物被打后的漂浮方向
/// </summary>
public enum FloatingDirection
{
    None,
    Up,
    Down,
    Left,
    Right,
}

/*
 * Holds the tunable settings of one skill as a ScriptableObject asset, grouped in the inspector
 * into hero, enemy and shared sections. SkillManager reads these fields when the skill is released
 * and when each damage segment is resolved. The asset's name is also used to find child transforms
 * on the caster, such as the effect spawn point and the warning object. isCoding is the one field
 * SkillManager writes at runtime, so cooldown state sits on the asset and is seen by every unit
 * that uses it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Helper;
using AI.FSM;

/// <summary>
/// Pure data: it has no methods, and all behaviour driven by these values lives in SkillManager.
/// </summary>
public class SkillInfo : ScriptableObject
{
    #region 基础属性
    /// <summary>
    /// Hero section: flags that ReleaseSkills and DoAttack check to switch each effect on or off.
    /// </summary>
    [Space(5)]
    [Header("================英雄技能属性================")]
    [Header("技能图标")]
    public Sprite icon;
    //释放技能时可否移动
    [Header("释放技能时是否可移动")]
    public bool canMoveWithAttacking;
    //技能释放时是否瞬移
    [Header("是否瞬移到目标面前")]
    public bool isTeleport;
    //是否是连击技能
    [Header("是否连击检测")]
    public bool needCheckCombo;
    //打击特效的x轴偏移量
    [Header("打击特效X轴偏移")]
    public float hitEffectXDelta;
    //打击特效的y轴偏移量
    [Header("打击特效Y轴偏移")]
    public float hitEffectYDelta;
    //是否显示预警特效
    [Header("是否显示技能预警")]
    public bool isShowWarning;
    //技能释放是否始终面向目标
    [Header("释放技能时始终面向目标")]
    public bool alwaysFaceTarget;
    //技能释放时是否无敌
    [Header("释放技能时是否无敌")]
    public bool isInvincible;
    //技能释放时是否霸体
    [Header("释放技能时是否霸体")]
    public bool isUncontrollable;
    //伤害检测方式
    [Header("伤害检测方式")]
    public DamageType damageType;
    //技能伤害信息
    [Header("技能伤害信息(几段伤害就填几)")]
    public List<DamageInfo> damageInfos;
    //是否镜头拉近
    [Header("是否镜头拉近效果")]
    public bool isCameraFollow;
    //技能打击特效
    [Header("技能打击特效")]
    public GameObject hitEffect;
    //技能冷却器True表示在冷却
    [HideInInspector]
    public bool isCoding;
    //技能释放特效
    [Header("技能释放特效")]
    public GameObject startEffect;
    /// <summary>
    /// Spawned instead of startEffect when the caster's Y rotation is not 0 (facing left), so a
    /// mirrored effect can be authored separately.
    /// </summary>
    [Header("技能释放特效2(用于需要镜像的技能)")]
    public GameObject startEffect2;
    /// <summary>
    /// The shake uses shakeDur and shakeForce from the shared section, started after
    /// shakeScreenDelay seconds.
    /// </summary>
    [Header("技能释放时是否造成震屏效果")]
    public bool isShakeScreenAtStart;
    [Header("震屏延迟")]
    public float shakeScreenDelay;
    /// <summary>
    /// The dash covers moveDis units over 0.1 / moveSpeed seconds, so moveSpeed 2 gives a 0.05 s
    /// tween.
    /// </summary>
    [Header("技能释放时是否位移一段距离")]
    public bool needMove;
    /// <summary>
    /// Flips the dash sign, so a unit facing right moves left instead of right.
    /// </summary>
    [Header("是否反向位移")]
    public bool isBackMove;
    /// <summary>
    /// Passed to the tween as its start delay, in seconds.
    /// </summary>
    [Header("位移延迟时间")]
    public float moveDelay;
    /// <summary>
    /// The child named "shadow" is hidden for deatroyDelay seconds, then shown again.
    /// </summary>
    [Header("是否隐藏影子")]
    public bool isHideShadow;
    /// <summary>
    /// The black screen is requested with deatroyDelay as its argument, the same value that sets
    /// the lifetime of the release effect.
    /// </summary>
    [Header("释放技能是否黑屏")]
    public bool isBlackScreen;
    #endregion

    #region 基础属性
    //技能蓝耗
    [Header("技能蓝耗")]
    public float mpExpend = 5;

    /// <summary>
    /// Enemy section: teleport and range-check values read only on the enemy paths of SkillManager.
    /// </summary>
    [Space(5)]
    [Header("================敌人技能属性================")]
    //攻击完成时间
    [Header("攻击完成时间")]
    public float attckCompleteTime = .5f;
    //瞬移延迟
    [Header("瞬移延迟")]
    public float teleportDelay = .5f;
    //瞬移到目标x轴上的偏移量，确定瞬移的位置
    [Header("瞬移到目标面前的偏移量")]
    public float teleportOffset = 3;
    //连击概率
    [Header("连击概率")]
    public float comboProbability = .3f;
    //连击次数
    [Header("连击次数")]
    public int comboCount = 3;
    //x轴攻击有效范围
    [Header("x轴攻击有效范围")]
    public float effctiveAttackRangeX = 3f;
    //y轴攻击有效范围
    [Header("y轴攻击有效范围")]
    public float effctiveAttackRangeY = 0.5f;
    #endregion

    #region 公用技能属性
    /// <summary>
    /// Shared section: range and rangeY size the ray and box used by DoAttack, and damage is added
    /// flat on top of the scaled attack.
    /// </summary>
    [Space(5)]
    [Header("================公用技能属性================")]
    //攻击x轴长度
    [Header("x轴攻击范围")]
    public float range = 3;
    //攻击y轴长度
    [Header("y轴攻击范围")]
    public float rangeY = 0.5f;
    //固定伤害值
    [Header("固定伤害值")]
    public int damage = 10;
    //技能加成系数
    [Header("技能加成系数")]
    public float skillRatio = 1;
    //镜头移动的距离
    [Header("镜头移动的距离")]
    public float focusDistance = 5f;
    //镜头移动的速度
    [Header("镜头移动的速度")]
    public float focusSpeed = 5f;
    //聚焦程度(0--1)
    [Header("聚焦程度(0到1)")]
    public float focusDegree = 0.2f;
    //聚焦延迟
    [Header("聚焦延迟时间")]
    public float focusDelay = 1f;
    //聚焦持续时间
    [Header("聚焦持续时间")]
    public float focusDur = 1f;
    //计算伤害延迟
    [Header("计算伤害延迟")]
    public float damageDelay = 0.2f;

    //技能冷却时间
    [Header("技能冷却时间")]
    public float cd = 5;
    //技能释放特效是否跟随玩家或怪物
    [Header("技能释放特效是否跟随")]
    public bool isFollow = true;
    //技能释放特效销毁时间
    [Header("技能释放特效销毁时间")]
    public float deatroyDelay = 2f;
    //技能释放震屏效果的持续时间
    [Header("震屏持续时间")]
    public float shakeDur = 0.1f;
    //技能释放震屏效果造成的强度
    [Header("震屏效果强度")]
    public float shakeForce = 0.3f;
    //技能释放时移动距离
    [Header("技能释放时移动距离")]
    public float moveDis = 1f;
    //技能释放时移动速度
    [Header("技能释放时移动速度")]
    public float moveSpeed = 1f;
    //技能释放点x轴向背面偏移
    [Header("技能释放点x轴向背面偏移")]
    public float skillXAxisDelta = 0.2f;
    //技能佛发时播放的动画名
    [Header("技能释放时播放的动画名")]
    public string skillAniName = string.Empty;
    //技能释放时的声音名字
    [Header("技能释放时的声音名字")]
    public string skillVoice = string.Empty;
    //技能打击到敌人的声音名字
    [Header("技能打击到敌人的声音名字")]
    public string skillHitVoice = string.Empty; 
    #endregion
}

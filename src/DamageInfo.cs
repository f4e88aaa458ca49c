/*
 * Serializable, inspector-editable settings for how one hit of a skill plays out: its control
 * effect, hit pause, spacing from the previous hit, optional screen shake, self-displacement,
 * knockback, launch and stiffness time. It holds only data with defaults and has no logic of its
 * own.
 */
using Sirenix.OdinInspector;
using UnityEngine;
/// <summary>
/// 技能伤害信息
/// </summary>
[System.Serializable]
public class DamageInfo
{
    //技能效果类型
    [Header("技能控制效果")]
    public SkillType impactType;
    /// <summary>
    /// Counted in frames, not seconds, unlike the other timing fields here.
    /// </summary>
    [Header("技能打击到敌人的停顿帧数")]
    public int pauseFrameCount;
    /// <summary>
    /// Seconds between this hit and the previous one; defaults to 0.1.
    /// </summary>
    [Header("与上一段伤害的间隔时间")]
    public float hitInterval = 0.1f;
    
    /// <summary>
    /// shakeDur and shakeForce below describe the shake this flag switches on.
    /// </summary>
    [Header("造成伤害时是否造成震屏效果")]
    public bool isShakeScreen;
    /// <summary>
    /// 震屏效果持续时间
    /// </summary>
    [Header("震屏持续时间")]
    public float shakeDur = 0.1f;
    /// <summary>
    /// 震屏效果强度
    /// </summary>
    [Header("震屏效果强度")]
    public float shakeForce = 0.3f;
    //是否需要位移
    [Header("是否位移一段距离")]
    public bool needMove;
    
    //距离
    [Header("位移距离")]
    public float moveDis = 1.0f;
    //速度
    [Header("位移速度")]
    public float moveSpeed = 1.0f;
    /// <summary>
    /// Reverses the direction of the displacement set by needMove, moveDis and moveSpeed.
    /// </summary>
    [Header("是否反向位移")]
    public bool isBackMove;
    /// <summary>
    /// 技能伤害方向，是否根据技能施放方向
    /// </summary>
    [Header("伤害方向是否根据英雄面朝方向")]
    public bool directionByFace = true;
    //击退距离
    [Header("击退距离")]
    public float reapelDis = 1;
    //击退速度
    [Header("击退速度")]
    public float reapelSpeed = 1;
    //击飞距离
    [Header("击飞距离")]
    public float flyDis = 1;
    //击飞高度
    [Header("击飞高度")]
    public float flyHeight = 5;
    //击飞速度
    [Header("击飞速度")]
    public float flySpeed = 1;

    //位移延迟时间
    [Header("位移延迟时间")]
    public float moveDelay;
    
    /// <summary>
    /// 技能造成僵直时间，若怪物处于僵直状态，则不进行反击
    /// </summary>
    [Header("技能造成僵直时间")]
    public float stiffDur = 0.5f;
}

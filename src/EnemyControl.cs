/*
 * Drives one enemy unit in a 2D side-scrolling fight. Public methods such as Appear, CheckRange,
 * Attack, MoveToTarget, Headache and Taunt are entry points for other components, and EnemyHurt is
 * where damage arrives. The FSMBase on the same object supplies the target and the move speeds,
 * and this class switches it on and off around dialogues, hits and death. Spine start and complete
 * callbacks move the multi-stage attack chains and the hurt, knock-down and get-up sequence
 * forward, and they set the flags that the decisions read. DOTween tweens, Invoke and coroutines
 * supply every timed movement and delay; on zero HP the unit is launched, blinked out, destroyed
 * and converted into experience.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using DG.Tweening;
using LitJson;
using AI.FSM;

/// 完全AI版敌人控制
[RequireComponent(typeof(HealthSystem))]
[RequireComponent(typeof(SkillManager))]
public class EnemyControl : MonoBehaviour
{
    #region Fields

    /// <summary>
    /// Both the skeleton and its renderer come from the child named EnemyAni. The renderer's
    /// sortingOrder is rewritten on every physics step for depth ordering.
    /// </summary>
    private SkeletonAnimation enemyAnim;
    private MeshRenderer enemyMesh;
    /// <summary>
    /// Its targetTF is the target used for range checks, facing and death direction. Its walk,
    /// fall, jump and run speeds turn tween distances into durations.
    /// </summary>
    private FSMBase fsm;
    private HealthSystem enemyHelath;
    private EnemyCombat enemyCombat;
    private SkillManager skillManager;
    private EnemyStatus enemyStatus;

    #endregion

    #region Variable

    /// ====================== 属性设置 ======================
    [Space(10)]
    [Header(">>>>>>>> 属性 >>>>>>")]
    [Header("敌人名字")]
    public EnemyName enemyName;
    /// <summary>
    /// enemyType selects the Normal, Elite or Boss behaviour below. enemyLevel feeds the combo
    /// count and experience. enemyHp plus extraHp becomes the maximum HP.
    /// </summary>
    [Header("敌人属性")]
    public EnemyAttri enemyAttri;
    [Header("额外血量加成")]
    public int extraHp;

    /// ====================== 初始状态 ======================
    [Space(10)]
    [Header(">>>>>>>> 初始状态 >>>>>>")]
    [Header("其它条件触发可见？")]
    public bool needTriggerVisible = false;
    [Header("其它条件激活AI？")]
    public bool needTriggerAppear = false;
    [Header("是否限制向下位移")]
    public bool limitWalkDown = true;
    [Header("根据与玩家距离切换走路动画？")]
    public bool changeWalkAniByRange;
    [Header("与玩家距离值-切换走路动画")]
    public float changeWalkRange = 10;

    /// ====================== 登场 ======================
    [Space(10)]
    [Header(">>>>>>>> 登场 >>>>>>")]
    [Header("敌人登场方式")]
    public AppearanceMode appearanceMode;
    [Header("登场目标点")]
    public Transform targetPos;
    [Header("登场延迟时间")]
    public float appearDelay;
    [Header("登场时是否播放预警特效")]
    public bool isShowWarning;
    [Header("登场预警特效持续时间")]
    public float warningDur = 1;
    [Header("奔跑过程技能")]
    public SkillInfo sprintSkill;
    [Header("奔跑结束技能")]
    public SkillInfo appearSkill;

    /// ====================== 攻击 ======================
    [Space(10)]
    [Header(">>>>>>>> 攻击 >>>>>>")]
    [Header("追逐时与目标保持的距离")]
    public float closeRangeDistance = 2;
    [Header("技能概率")]
    public float[] attackProbability;
    [Header("攻击CD")]
    public float attackInterval = 3f;
    [Header("精英怪化攻击CD")]
    public float attackIntervalOfElite = 2.0f;
    [Header("是否根据技能距离更改技能概率")]
    public bool needChangeAttackPro;
    /// <summary>
    /// Index into enemyCombat.skillInfos. CheckRange compares the first in-range skill with this
    /// entry to decide which probability table RandomSkill uses.
    /// </summary>
    [Header("需要检测是否更改概率的技能索引")]
    public int needCheckSkillIndex;
    [Header("根据技能距离更改后的技能概率")]
    public float[] attackProbability2;
    [Header("根据血量变化增加相应能力")]
    public bool addBuffWithHpChange;
    /// <summary>
    /// When addBuffWithHpChange is set, OnEnemyHpChange swaps these two tables in once HP is at or
    /// below 50%.
    /// </summary>
    [Header("20%-50%血量技能概率")]
    public float[] attackProbabilityOfHp;
    [Header("20%-50%血量技能概率2")]
    public float[] attackProbability2OfHp;
    [Header("连击攻击间隔")]
    public float comboAttackInterval = 0.5f;
    [Header("根据等级来决定连击次数")]
    public bool comboCountByLevel;
    [Header("01-10级连击次数")]
    public int comboCountUnderTen = 2;
    [Header("10-20级连击次数")]
    public int comboCountUnderTwenty = 3;
    [Header("20-30级连击次数")]
    public int comboCountUnderThirty = 4;
    [Header("30-40级连击次数")]
    public int comboCountUnderForty = 5;
    [Header("40-50级连击次数")]
    public int comboCountUnderFifty = 6;
    [Header("身为精英怪或者Boss的时的连击增量")]
    public int comboCountAdd = 1;
    [Header("触发冲刺技能概率")]
    public float sprintAttackPro = 0.5f;
    [Header("不进入范围检测的技能")]
    public SkillInfo cantCheckRangeSkill;
    [Header("触发嘲讽状态的攻击次数")]
    public int triggerTauntAtkCount = 5;
    [Header("召唤技能")]
    public SkillInfo summonSkill;//召唤技能
    [Header("被召唤的帮手们")]
    public List<GameObject> enemyHelpers = new List<GameObject>();//被召唤的帮手们
    /// <summary>
    /// Example: with MaxHp 1000 and ratio 0.15, the helpers are summoned each time 150 accumulated
    /// damage is reached.
    /// </summary>
    [Header("累计受伤血量比率触发召唤帮手")]
    public float injuredBloodRatio = 0.15f;
    /// <summary>
    /// Running total of damage since the last summon; EnemyHurt resets it to 0 when it triggers
    /// CallHelpers.
    /// </summary>
    private float injuredBloodValue;//受伤血量累计
    [Header("防御技能")]
    public SkillInfo defenceSkill;
    [Header("瞬斩技能")]
    public SkillInfo teleportSkill;
    [Header("死亡时是否镜头跟随")]
    public bool isCameraFocusOfDie;

    /// ====================== 防御 ======================
    [Space(10)]
    [Header(">>>>>>>> 防御 >>>>>>")]
    [Header("主动防御的时间间隔")]
    public float defenceInterval = 30;//防御时间
    /// <summary>
    /// Countdown in seconds. Update grants hasDefenceChance when it reaches zero, and an active
    /// Defense restarts it.
    /// </summary>
    private float defenceTime;//防御时间
    [Header("主动防御的概率")]
    public float defenceProbability = 0.5f;//设置防御概率
    [Header("触发概率防御的受击次数")]
    public int hitCountToDefence = 5;
    [Header("触发防御的概率")]
    public float hitProToDefence = 0.25f;
    [Header("触发防御瞬斩的概率")]
    public float defenceToTeleportPro = 0.5f;
    [Header("未触发防御后触发概率防御的受击次数")]
    public int hitCountWithoutDefence = 2;
    [Header("100%触发防御的受击次数")]
    public int hitCountDoDefence = 15;

    /// ====================== 受伤 ======================
    [Space(10)]
    [Header(">>>>>>>> 受伤 >>>>>>")]
    [Header("受伤变的颜色")]
    public Color hurtColor = Color.red;
    /// <summary>
    /// Restarted on each new hurt animation start, so rapid hits keep isHurt set until this long
    /// after the last one.
    /// </summary>
    [Header("受伤到站立的延迟时间")]
    public float hitToIdleDelay = 0.3f;
    /// <summary>
    /// Wait after dead_stand completes before playing the get-up animation or, if the skeleton has
    /// none, before clearing isHurt.
    /// </summary>
    [Header("击倒到站立的延迟时间")]
    public float downToIdleDelay = 0.6f;//击倒到站立的延迟时间

    /// ====================== 当前状态检测 ======================
    [Space(10)]
    [Header(">>>>>>>> 当前状态 >>>>>>")]
    [Header("登场完毕")]
    public bool isAppearred;
    [Header("受伤")]
    public bool isHurt;
    [Header("死亡")]
    public bool isDied;
    [Header("目标在攻击范围内")]
    public bool reachTarget;
    [Header("允许攻击")]
    public bool allowAttack = true;
    [Header("攻击中")]
    public bool isAttacking;
    [Header("正在连击")]
    [SerializeField] private bool isComboAttacking;
    [Header("是否头疼状态")]
    public bool isHeadache;
    [Header("是否嘲讽状态")]
    public bool isTaunt;
    [Header("是否无敌")]
    public bool isInvincible;
    [Header("是否霸体")]
    public bool isUncontrolled;

    public delegate void UnitEventHandler(GameObject Unit);
    /// <summary>
    /// Static, so it is shared by all enemies; EnemyDie raises it with the dying object.
    /// </summary>
    public static event UnitEventHandler OnUnitDestroy;
    /// <summary>
    /// Hits counted for the probabilistic defence; it is reset only when hitCountDoDefence is
    /// exceeded.
    /// </summary>
    private int hitCount;
    [Header("有主动防御的机会")]
    [SerializeField] private bool hasDefenceChance;//主动防御的机会

    /// <summary>
    /// Set by CheckRange when only the sprint skill's range reaches the target; cleared only when
    /// Attack actually starts the sprint.
    /// </summary>
    private bool triggerSprintAttack;
    /// <summary>
    /// Every warning object shown so far; HideWarning reparents and hides all of them at once.
    /// </summary>
    private List<GameObject> warnings = new List<GameObject>();
    /// <summary>
    /// Follow-up attacks done in the current combo; AttackComplete compares it with the combo
    /// length and resets it to 0 when the combo ends.
    /// </summary>
    private int comboCount;
    /// <summary>
    /// Attacks started through Attack after the range check; it drives the taunt trigger.
    /// </summary>
    private int currentAtkCount;
    /// <summary>
    /// Index chosen by RandomSkill into enemyCombat.skillInfos; it is reused by the following combo
    /// attacks.
    /// </summary>
    private int skillIndex;

    private bool grade1HeadacheTriggered;//血量减少到75%触发一次仪式
    private bool grade2HeadacheTriggered;//血量减少到50%触发一次仪式
    private bool grade3HeadacheTriggered;//血量减少到30%触发一次仪式
    private bool grade4HeadacheTriggered;//血量减少到15%触发一次仪式
    private int minSummonCount = 2;//召唤帮手的最小数量
    /// <summary>
    /// Completions of stand3_1 since stand3 finished; the third one ends the headache.
    /// </summary>
    private int headacheCount;

    /// <summary>
    /// Sign of the last launch set by BeFly; the dead_down start slides the body 2.5 units further
    /// in this direction.
    /// </summary>
    private float direction;

    /// <summary>
    /// Timer tween for the entrance delay; it is paused when the entrance completes or when a hit
    /// interrupts.
    /// </summary>
    private Tweener delayTweenr;
    /// <summary>
    /// The current entrance or sprint movement; it is paused in the same places as delayTweenr.
    /// </summary>
    private Tweener moveTweenr;

    /// <summary>
    /// Reset when each sprint starts; three hero hits end the sprint's repeated skill.
    /// </summary>
    private int heroHurtCount;//玩家受击次数
    private bool cantSprintAttack;

    #endregion

    /// <summary>
    /// Kept so a new skill release stops the pending completion of the previous one instead of
    /// running two.
    /// </summary>
    Coroutine attackCompleteCoroutine;
    /// <summary>
    /// True when the first in-range skill found by CheckRange is the entry at needCheckSkillIndex
    /// and needChangeAttackPro is on; RandomSkill then uses attackProbability.
    /// </summary>
    bool hasCheckedSkill;

    /// <summary>
    /// Records that DialoguesStart disabled the state machine, so DialoguesEnd re-enables only what
    /// it turned off.
    /// </summary>
    bool fsmIsChange;

    #region Initial

    /// <summary>
    /// Caches components; the child EnemyAni must exist with a SkeletonAnimation and a
    /// MeshRenderer, or these lookups fail.
    /// </summary>
    void Awake()
    {
        fsm = GetComponent<FSMBase>();
        enemyHelath = GetComponent<HealthSystem>();
        enemyAnim = transform.Find("EnemyAni").GetComponent<SkeletonAnimation>();
        enemyMesh = transform.Find("EnemyAni").GetComponent<MeshRenderer>();
        enemyCombat = GetComponent<EnemyCombat>();
        skillManager = GetComponent<SkillManager>();
        InitStatus();
    }

    void Start()
    {
        // Passing the current level makes the level assignment a no-op here; the call still fills
        // HP to maximum.
        InitEnemyHp(enemyAttri.enemyLevel);
        // Spine start and complete events drive the state flags and the multi-stage attack chains
        // below.
        enemyAnim.state.Start += EnemyAniStart;
        enemyAnim.state.Complete += EnemyAniComplete;
        gameObject.GetComponent<BoxCollider2D>().isTrigger = false;
    }

    /// <summary>
    /// The level only changes enemyAttri.enemyLevel, and Bosses keep their configured level. HP
    /// does not scale with it: both max and current HP become enemyHp plus extraHp, which is also a
    /// full heal.
    /// </summary>
    public void InitEnemyHp(int level)
    {
        if (enemyAttri.enemyType != EnemyType.Boss)
        {
            enemyAttri.enemyLevel = level;
        }
        if (!enemyHelath)
        {
            enemyHelath = GetComponent<HealthSystem>();
        }
        enemyHelath.MaxHp = enemyAttri.enemyHp + extraHp;
        enemyHelath.CurrentHp = enemyAttri.enemyHp + extraHp;
    }

    /// <summary>
    /// The event is static, so every enemy receives every HP change; the GameObject check keeps
    /// only its own. Both tiers are reapplied on each change, so repeated calls set the same values
    /// again.
    /// </summary>
    private void OnEnemyHpChange(float percentage, GameObject GO)
    {
        if (GO == gameObject && addBuffWithHpChange)
        {
            // At or below 20%: the attack cooldown drops to 1 second, the Kuangnu child shows if
            // present, and the unit can no longer be interrupted.
            if (percentage <= 0.2f)//狂怒
            {
                attackInterval = 1f;
                if (transform.Find("Kuangnu"))
                {
                    transform.Find("Kuangnu").gameObject.SetActive(true);
                }
                isUncontrolled = true;
            }
            else if (percentage <= 0.5f)//召唤几轮
            {
                attackProbability = attackProbabilityOfHp;
                attackProbability2 = attackProbability2OfHp;
                minSummonCount = 4;
            }
        }
    }

    /// <summary>
    /// Subscriptions to static events are paired with removals in OnDisable so a disabled or
    /// destroyed enemy stops receiving them.
    /// </summary>
    void OnEnable()
    {
        Dialogues.onDialogueStart += DialoguesStart;
        Dialogues.onDialogueEnd += DialoguesEnd;
        HealthSystem.onHpChange += OnEnemyHpChange;
    }

    void OnDisable()
    {
        Dialogues.onDialogueStart -= DialoguesStart;
        Dialogues.onDialogueEnd -= DialoguesEnd;
        HealthSystem.onHpChange -= OnEnemyHpChange;
        // Also drops a hero-hurt subscription left by a sprint that was still running.
        RemoveHeroHurtListener();
    }

    

    /// <summary>
    /// Freezes the AI during a dialogue and shows the idle loop.
    /// </summary>
    void DialoguesStart()
    {
        if (fsm.enabled)
        {
            fsm.enabled = false;
            fsmIsChange = true;
        }
        PlayAni("stand", true);
    }

    void DialoguesEnd()
    {
        if (fsmIsChange)
        {
            fsmIsChange = false;
            fsm.enabled = true;
        }
    }
    /// <summary>
    /// Resets the combat flags; it runs from Awake.
    /// </summary>
    void InitStatus()
    {
        isAppearred = false;
        isHurt = false;
        isAttacking = false;
        isComboAttacking = false;
        allowAttack = true;
    }
    #endregion

    /// <summary>
    /// Sorting and clamping run each physics step; clamping waits for isAppearred so entrances from
    /// outside the view are not pulled in early.
    /// </summary>
    void FixedUpdate()
    {
        SetEnemyZorder();
        if (isAppearred)
        {
            KeepRoleInCameraView();
        }
    }

    void Update()
    {
        if (defenceTime > 0)
        {
            defenceTime -= Time.deltaTime;
        }
        else
        {
            hasDefenceChance = true;
            defenceTime = defenceInterval;
        }
    }

    void SetEnemyZorder()
    {
        // Lower on screen means a higher order, so the unit draws in front; for example, y = -1.23
        // gives sortingOrder 12.
        enemyMesh.sortingOrder = Mathf.RoundToInt(-transform.position.y * 10f);
    }

    public float enemyLimitLeftX
    {
        // Half a unit inside the camera's left position as reported by CameraFollow, so the sprite
        // is not cut off at the edge.
        get { return Camera.main.GetComponent<CameraFollow>().CameraLeftPos.x + 0.5f; }
    }

    public float enemyLimitRightX
    {
        get { return Camera.main.GetComponent<CameraFollow>().CameraRightPos.x - 0.5f; }
    }
    /// <summary>
    /// Applies three limits in turn: a bottom screen margin, the horizontal camera bounds, and an
    /// optional top world limit.
    /// </summary>
    void KeepRoleInCameraView()
    {
        Vector2 screenPoint = Camera.main.WorldToScreenPoint(transform.position);
        // If the unit is less than 10 pixels above the screen bottom, it is moved onto the
        // 10-pixel row. The depth passed is the distance to the camera so the conversion lands on
        // the unit's own plane.
        if (screenPoint.y - 10 < 0 && limitWalkDown)
        {
            transform.position = Camera.main.ScreenToWorldPoint(new Vector3(screenPoint.x, 10, transform.position.z - Camera.main.transform.position.z));
        }

        //角色限制在横向镜头内
        Vector3 pos = transform.position;
        pos.x = Mathf.Clamp(pos.x, enemyLimitLeftX, enemyLimitRightX);

        //角色y限制
        if (Camera.main.GetComponent<CameraFollow>().limitPosY)
        {
            // Caps y at the limit object's height, so the unit cannot walk above that line.
            float maxY = Camera.main.GetComponent<CameraFollow>().limitPosY.position.y;
            pos.y = Mathf.Min(pos.y, maxY);
        }

        transform.position = pos;
    }

    #region Method

    #region Animation

    /// <summary>
    /// Reacts when an animation begins, so hurt, launch and landing effects line up with the
    /// visuals.
    /// </summary>
    void EnemyAniStart(Spine.TrackEntry trackEntry)
    {
        switch (trackEntry.Animation.Name)
        {
            case "stand":
                // Normal status is what EnemyHurt's hurt reaction and DoAttack require, so
                // starting the idle animation is what lets the unit fight again after a launch.
                enemyStatus = EnemyStatus.Normal;
                isAppearred = true;
                break;
            case "hurt":
                isTaunt = false;
                isHeadache = false;
                isAppearred = true;
                isAttacking = false;
                // The pending reset is cancelled before it is scheduled, so each new hurt restarts
                // the hitToIdleDelay window.
                CancelInvoke("ResetHurtState");
                Invoke("ResetHurtState", hitToIdleDelay);
                break;
            case "dead_up"://飞天
                // A launch supersedes any pending hurt reset. Fly status blocks hurt reactions and
                // attacks until stand starts again.
                CancelInvoke("ResetHurtState");
                enemyStatus = EnemyStatus.Fly;
                break;
            case "dead_down":
                Camera.main.GetComponent<CameraFollow>().CamShake(0.3f, 0.2f, 0.1f);
                GlobalAudioPlayer.PlaySFX("FallGround");
                // SetUpdate(true) makes the slide ignore Time.timeScale, so it still finishes
                // during the death slow motion.
                transform.DOMoveX(transform.position.x + direction * 2.5f, 0.5f).SetEase(Ease.OutCubic).SetUpdate(true);
                break;
        }
    }

    /// <summary>
    /// First handles sequences shared by all enemies, then passes the same name to the handler for
    /// this enemyName to move that enemy's attack chain on.
    /// </summary>
    void EnemyAniComplete(Spine.TrackEntry trackEntry)
    {
        switch (trackEntry.Animation.Name)
        {
            case "appear1_2":
                isAppearred = true;
                break;
            case "appear2":
                isAppearred = true;
                break;
            case "appear3-2":
                isAppearred = true;
                break;
            // The headache or taunt pose leads into stand3_1; its first play loops, so complete
            // fires at the end of each cycle.
            case "stand3":
                isTaunt = false;
                headacheCount = 0;
                PlayAni("stand3_1", true);
                break;
            case "stand3_1":
                headacheCount += 1;
                // Example: the count reaches 1, then 2, each time replaying stand3_1; the third
                // completion clears isHeadache and stops the chain.
                if (headacheCount < 3)
                {
                    PlayAni("stand3_1", false);
                }
                else
                {
                    headacheCount = 0;
                    isHeadache = false;
                }
                break;
            case "dead_up":
                isAppearred = true;
                PlayAni("dead_air", false);
                break;
            case "dead_down"://倒地
                PlayAni("dead_stand", false);
                break;
            case "dead_stand"://默认情况倒地不起
                // A living enemy gets up after downToIdleDelay, through daodiqishen when the
                // skeleton has that animation and otherwise by clearing isHurt directly. A dead
                // one plays dead_stand01 instead.
                if (!isDied)
                {
                    if (enemyAnim.skeleton.Data.FindAnimation("daodiqishen") != null)
                    {
                        StartCoroutine(DelayToInvoke.DelayToInvokeDo(() =>
                        {
                            PlayAni("daodiqishen", false);
                        }, downToIdleDelay));
                    }
                    else
                    {
                        StartCoroutine(DelayToInvoke.DelayToInvokeDo(() =>
                        {
                            ResetHurtState();
                        }, downToIdleDelay));
                    }
                }
                else
                {
                    PlayAni("dead_stand01", false);
                }
                break;
            case "daodiqishen"://倒地起身
                // Getting up is where BossYite checks whether a new HP stage should start a
                // headache.
                CheckCurrentHp();
                ResetHurtState();
                break;
        }
        switch (enemyName)
        {
            case EnemyName.None:
                break;
            case EnemyName.EnemyC:
                EnemyCAniComplete(trackEntry.Animation.Name);
                break;
            case EnemyName.EnemyD:
                EnemyDAniComplete(trackEntry.Animation.Name);
                break;
            case EnemyName.BossYite:
                BossYiteAniComplete(trackEntry.Animation.Name);
                break;
            case EnemyName.EliteLuoke:
                EliteLuokeAniComplete(trackEntry.Animation.Name);
                break;
            case EnemyName.ElitePaopao:
                ElitePaopaoAniComplete(trackEntry.Animation.Name);
                break;
            case EnemyName.EliteZuanshi:
                EliteZuanshiAniComplete(trackEntry.Animation.Name);
                break;
            case EnemyName.EliteMofang:
                EliteMofangAniComplete(trackEntry.Animation.Name);
                break;
            case EnemyName.EliteJianshang:
                EliteJianshangAniComplete(trackEntry.Animation.Name);
                break;
            case EnemyName.BossUltraman:
                BossUltramanAniComplete(trackEntry.Animation.Name);
                break;
        }
    }

    /// <summary>
    /// Each handler below maps a finished stage of a multi-part attack to the next stage, typically
    /// pre, then main, then post. Names missing from the skeleton are skipped by PlayAni.
    /// </summary>
    void EnemyCAniComplete(string aniName)
    {
        switch (aniName)
        {
            case "attack2_pre":
                PlayAni("attack2", false);
                break;
            case "attack2":
                PlayAni("attack2_post", false);
                break;
            default:
                break;
        }
    }

    void EnemyDAniComplete(string aniName)
    {
        switch (aniName)
        {
            case "attack_pre":
                PlayAni("attack", false);
                break;
            case "attack":
                PlayAni("attack_post", false);
                break;
            case "attack2_pre":
                PlayAni("attack2", false);
                break;
            case "attack2":
                PlayAni("attack2_post", false);
                break;
            default:
                break;
        }
    }

    void EliteLuokeAniComplete(string aniName)
    {
        switch (aniName)
        {
            case "attack3_pre":
                PlayAni("attack3", false);
                break;
            case "attack3":
                PlayAni("attack3_post", false);
                break;
            case "attack2_pre":
                PlayAni("attack2", false);
                break;
            case "attack2":
                PlayAni("attack2_post", false);
                break;
            case "skill_pre":
                PlayAni("skill", false);
                break;
            case "skill":
                PlayAni("skill_post", false);
                break;
            default:
                break;
        }
    }

    void EliteZuanshiAniComplete(string aniName)
    {
        switch (aniName)
        {
            // Holds the end of the pre stage for 1.5 seconds before the main attack plays.
            case "attac3_pre":
                StartCoroutine(DelayToInvoke.DelayToInvokeDo(() =>
                {
                    PlayAni("attck3", false);
                }, 1.5f));
                break;
            case "attck3":
                PlayAni("attack3_post", false);
                break;
            case "attack2_pre":
                PlayAni("attack2", false);
                break;
            case "attack2":
                PlayAni("attack2_post", false);
                break;
            default:
                break;
        }
    }

    void ElitePaopaoAniComplete(string aniName)
    {
        switch (aniName)
        {
            case "skill_pre":
                PlayAni("skill", false);
                break;
            case "skill":
                PlayAni("skill_post", false);
                break;
            case "skill2_pre":
                PlayAni("skill2", false);
                break;
            // Holds 1.7 seconds after skill2 before playing its post stage.
            case "skill2":
                StartCoroutine(DelayToInvoke.DelayToInvokeDo(() =>
                {
                    PlayAni("skill2_post", false);
                }, 1.7f));
                break;
        }
    }

    void EliteMofangAniComplete(string aniName)
    {
        switch (aniName)
        {
            // attack1, attack2 and attack3 play as one chain.
            case "attack1":
                PlayAni("attack2", false);
                break;
            case "attack2":
                PlayAni("attack3", false);
                break;
            case "skill1-pre":
                // Holds 1.1 seconds before skill1_post.
                StartCoroutine(DelayToInvoke.DelayToInvokeDo(() =>
                {
                    PlayAni("skill1_post", false);
                }, 1.1f));
                break;
            case "skill2_pre":
                PlayAni("skill2", false);
                break;
            case "skill3_pre":
                PlayAni("skill3", false);
                break;
        }
    }

    void EliteJianshangAniComplete(string aniName)
    {
        switch (aniName)
        {
            case "attack2":
                PlayAni("attack2_post", false);
                break;
            case "attack2_pre":
                PlayAni("attack2", false);
                break;
            case "skill1":
                PlayAni("skill1-pose2", false);
                break;
            case "skill1-pose2":
                // Holds half a second before the final pose.
                StartCoroutine(DelayToInvoke.DelayToInvokeDo(() =>
                {
                    PlayAni("skill1-pose", false);
                }, .5f));
                break;
        }
    }

    void BossYiteAniComplete(string aniName)
    {
        switch (aniName)
        {
            case "attack1":
                PlayAni("attack2", false);
                break;
            case "attack2":
                PlayAni("attack3", false);
                break;
            case "skill2_pre":
                PlayAni("skill2", false);
                break;
            case "skill3_pre":
                PlayAni("skill3", false);
                break;
        }
    }

    void BossUltramanAniComplete(string aniName)
    {
        switch (aniName)
        {
            case "attack":
                PlayAni("attack2", false);
                break;
            case "attack2":
                PlayAni("attack3", false);
                break;
            case "skill1_pre":
                PlayAni("skill1", false);
                break;
            case "skill1":
                // Holds 0.2 seconds before skill1_post.
                StartCoroutine(DelayToInvoke.DelayToInvokeDo(() =>
                {
                    PlayAni("skill1_post", false);
                }, .2f));
                break;
            case "skill3_pre":
                PlayAni("skill3", false);
                break;
            case "skill3":
                PlayAni("skill3_post", false);
                break;
        }
    }

    /// <summary>
    /// Only BossYite uses the HP stages. Each call triggers at most one stage and tests the lowest
    /// threshold first, so a drop straight to 10% triggers the 15% stage; later get-ups then
    /// trigger the 30%, 50% and 75% stages one at a time, because each is still untriggered and its
    /// condition still holds.
    /// </summary>
    void CheckCurrentHp()
    {
        if (enemyName != EnemyName.BossYite)
        {
            return;
        }
        //检查血量来决定是否封印
        int currentHp = enemyHelath.CurrentHp;
        int maxHp = enemyHelath.MaxHp;
        if (currentHp <= maxHp * 0.15f && !grade4HeadacheTriggered)
        {
            grade4HeadacheTriggered = true;
            isHeadache = true;
        }
        else if (currentHp <= maxHp * 0.3f && !grade3HeadacheTriggered)
        {
            grade3HeadacheTriggered = true;
            isHeadache = true;
        }
        else if (currentHp <= maxHp * 0.5f && !grade2HeadacheTriggered)
        {
            grade2HeadacheTriggered = true;
            isHeadache = true;
        }
        else if (currentHp <= maxHp * 0.75f && !grade1HeadacheTriggered)
        {
            grade1HeadacheTriggered = true;
            isHeadache = true;
        }
    }

    void ResetHurtState()
    {
        isHurt = false;
    }

    /// <summary>
    /// Names missing from the skeleton are ignored, so shared calls such as walk2 or daodiqishen
    /// are harmless on skeletons that lack them. A looping request for the animation already
    /// playing is also ignored, so per-frame calls do not restart the loop; non-looping calls
    /// always restart.
    /// </summary>
    public void PlayAni(string aniName, bool loop)
    {
        if (enemyAnim.skeleton.Data.FindAnimation(aniName) == null)
        {
            return;
        }
        if (loop && enemyAnim.AnimationName == aniName)
        {
            return;
        }
        enemyAnim.state.SetAnimation(0, aniName, loop);
    }

    #endregion

    #region Perform

    /// <summary>
    /// Shows a named child as a warning marker for dur seconds. With needSetPos it is detached and
    /// placed at pos so it stays fixed in the world while the enemy moves. The active check matters
    /// because a coroutine cannot be started on an inactive object.
    /// </summary>
    public void ShowWarning(string warningName, float dur, Vector2 pos, bool needSetPos = false)
    {
        if (gameObject.activeSelf && transform.Find(warningName) != null)
        {
            GameObject warning = transform.Find(warningName).gameObject;
            warning.SetActive(true);
            if (needSetPos)
            {
                warning.transform.SetParent(null);
                warning.transform.position = pos;
            }
            if (!warnings.Contains(warning))
            {
                warnings.Add(warning);
            }
            // When the timer ends, HideWarning hides every tracked warning, not only this one.
            StartCoroutine(DelayToInvoke.DelayToInvokeDo(() =>
            {
                HideWarning();
            }, dur));
        }
    }

    void HideWarning()
    {
        for (int i = 0; i < warnings.Count; i++)
        {
            // Reparenting first brings detached warnings back under the enemy, so a later Find by
            // name locates them again.
            warnings[i].transform.SetParent(transform);
            warnings[i].SetActive(false);
        }
    }

    /// <summary>
    /// Starts the entrance. The collider and shadow stay off until AppearComplete turns them back
    /// on, and a null targetPos makes the unit enter in place.
    /// </summary>
    public void Appear()
    {
        isAppearred = false;
        ToggleCollider(false);
        ToggleShadow(false);

        if (targetPos == null)
        {
            targetPos = transform;
        }
        // A move to the current position acts as a pausable timer: after appearDelay the chosen
        // entrance mode starts.
        delayTweenr = transform.DOMove(transform.position, appearDelay).OnComplete(() =>
        {
            switch (appearanceMode)
            {
                case AppearanceMode.Null:
                    break;
                case AppearanceMode.WalkIn:
                    WalkAppear();
                    break;
                case AppearanceMode.FallIn:
                    FallAppear();
                    break;
                case AppearanceMode.JumpIn:
                    JumpAppear();
                    break;
                case AppearanceMode.RunIn:
                    // RunIn reuses the sprint attack; it ends by releasing appearSkill.
                    SprintAttack(targetPos);
                    break;
            }
        });
    }
    void ToggleShadow(bool isOn)
    {
        if (transform.Find("yinzi") != null)
        {
            transform.Find("yinzi").gameObject.SetActive(isOn);
        }
    }
    void WalkAppear()
    {
        PlayAni("walk", true);
        LookAtTarget(targetPos.position);
        // Duration is distance divided by speed, for a constant pace; for example, 6 units at
        // walkSpeed 3 takes 2 seconds.
        moveTweenr = transform.DOMove(targetPos.position, Vector2.Distance(transform.position, targetPos.position) / fsm.walkSpeed).OnComplete(() =>
        {
            isAppearred = true;
        });
    }
    void FallAppear()
    {
        PlayAni("appear1_1", true);
        // Only y is tweened; isAppearred is set later, when appear1_2 completes.
        moveTweenr = transform.DOMoveY(targetPos.position.y, Mathf.Abs(transform.position.y - targetPos.position.y) / fsm.fallSpeed).OnComplete(() =>
        {
            PlayAni("appear1_2", false);
        });
    }
    void JumpAppear()
    {
        PlayAni("appear2", false);
        LookAtTarget(targetPos.position);
        // isAppearred is set when appear2 completes, not when this tween finishes.
        moveTweenr = transform.DOMove(targetPos.position, Vector2.Distance(transform.position, targetPos.position) / fsm.jumpSpeed);
    }

    /// <summary>
    /// Pausing the tweens stops any entrance movement still running at this point.
    /// </summary>
    public void AppearComplete()
    {
        allowAttack = true;
        ToggleShadow(true);
        ToggleCollider(true);
        if (delayTweenr != null)
        {
            delayTweenr.Pause();
        }
        if (moveTweenr != null)
        {
            moveTweenr.Pause();
        }
    }

    void ToggleCollider(bool isOn)
    {
        if (enemyAnim.GetComponentInChildren<Collider2D>() != null)
        {
            enemyAnim.GetComponentInChildren<Collider2D>().enabled = isOn;
        }
    }

    /// <summary>
    /// Damage entry point. Order matters: the dead and invincible checks come first, then a defence
    /// roll that can absorb the whole hit, then damage, then either death, a summon, or a hurt
    /// reaction that interrupts the current attack.
    /// </summary>
    public void EnemyHurt(int damage, bool isCrit = false, float direction = 1, DamageInfo damageInfo = null)
    {
        if (isDied)
        {
            return;
        }
        if (isInvincible)
        {
            return;
        }
        Helper.MonoSingleton<GameManager>.Instance.StartCombo();
        if (!fsm.enabled)
        {
            // Being hit wakes an AI that was disabled, for example during a dialogue.
            fsm.enabled = true;
        }
        hitCount += 1;
        ChangeColor();

        // Returning from any defence branch skips the damage entirely, so the hit is negated.
        if (enemyAttri.enemyType != EnemyType.Normal && defenceSkill != null)//强号怪和Boss有防御动作
        {
            if (!isUncontrolled && !isHeadache)
            {
                // The timed chance is consumed only by this active defence; the hit-count branches
                // below use Defense(false) and leave the timer alone.
                if (hasDefenceChance && UnityEngine.Random.Range(0f, 1f) <= defenceProbability)
                {
                    Defense();
                    return;
                }
                else if (hitCount > hitCountToDefence && hitCount <= hitCountDoDefence && hitCount % hitCountWithoutDefence == 0
                    && UnityEngine.Random.Range(0f, 1f) <= hitProToDefence)
                {
                    if (UnityEngine.Random.Range(0f, 1f) <= defenceToTeleportPro)
                    {
                        TeleportAttack();
                    }
                    else
                    {
                        Defense(false);
                    }
                    return;
                }
                else if (hitCount > hitCountDoDefence)
                {
                    hitCount = 0;
                    if (UnityEngine.Random.Range(0f, 1f) <= defenceToTeleportPro)
                    {
                        TeleportAttack();
                    }
                    else
                    {
                        Defense(false);
                    }
                    return;
                }
            }
        }

        enemyHelath.SubstractHealth(damage);
        injuredBloodValue += damage;
        Helper.MonoSingleton<GameManager>.Instance.ShowHpTip(transform, damage.ToString(), isCrit);

        if (enemyHelath.CurrentHp <= 0)
        {
            EnemyDie();
        }
        else
        {
            if (summonSkill != null)
            {
                // A summon also returns early, so that hit causes no hurt animation or
                // interruption.
                if (injuredBloodValue >= enemyHelath.MaxHp * injuredBloodRatio)
                {
                    injuredBloodValue = 0;
                    CallHelpers();
                    return;
                }
            }
            // Hurt reactions need Normal status, so a launched, stiffened or uncontrollable enemy
            // only loses HP.
            if (enemyStatus == EnemyStatus.Normal && !isUncontrolled && !isHeadache)
            {
                isHurt = true;
                // Interrupting stops skill effects, skill coroutines, audio, warnings and entrance
                // tweens, and clears the combo so AttackComplete ends it.
                ClearSkillEffects();
                ClearAttackCoroutines();
                isComboAttacking = false;
                isAttacking = false;
                if (damageInfo != null)
                {
                    switch (damageInfo.impactType)
                    {
                        case SkillType.Null:
                            PlayAni("hurt", false);
                            break;
                        case SkillType.JiTui:
                            BeRepelled(damageInfo.reapelDis, damageInfo.reapelSpeed, direction);
                            break;
                        case SkillType.JiFei:
                            BeFly(damageInfo.flyDis, damageInfo.flyHeight, damageInfo.flySpeed, direction);
                            break;
                        // These impact types leave the unit without any animation or movement
                        // here.
                        case SkillType.JiangZhi:
                            break;
                        case SkillType.JinGu:
                            break;
                    }
                }
                else
                {
                    PlayAni("hurt", false);
                }
            }
        }
    }

    /// <summary>
    /// Destroy takes effect only after the current frame, so the child count stays fixed while this
    /// loop indexes through it.
    /// </summary>
    void ClearSkillEffects()
    {
        if (transform.Find("Effect") != null)
        {
            for (int i = 0; i < transform.Find("Effect").childCount; i++)
            {
                Destroy(transform.Find("Effect").GetChild(i).gameObject);
            }
        }
    }

    void ClearAttackCoroutines()
    {
        skillManager.StopCoroutines();

        if (GetComponent<AudioSource>())
        {
            GetComponent<AudioSource>().Stop();
        }

        HideWarning();
        if (delayTweenr != null)
        {
            delayTweenr.Pause();
        }
        if (moveTweenr != null)
        {
            moveTweenr.Pause();
        }
    }

    /// <summary>
    /// Tints the whole skeleton with hurtColor for 0.1 seconds, then resets it to white.
    /// </summary>
    void ChangeColor()
    {
        enemyAnim.skeleton.SetColor(hurtColor);
        if (gameObject.activeSelf)
        {
            StartCoroutine(ClearColor());
        }
    }

    IEnumerator ClearColor()
    {
        yield return new WaitForSeconds(0.1f);
        enemyAnim.skeleton.SetColor(Color.white);
    }

    #endregion

    #region 死亡

    /// <summary>
    /// isUncontrolled is cleared first because BeFly does nothing while it is set, and the death
    /// launch must always happen.
    /// </summary>
    public void EnemyDie()
    {
        isUncontrolled = false;
        isDied = true;
        fsm.enabled = false;
        // Every child collider is turned off so the body can no longer be hit or block anything.
        Collider2D[] cols = GetComponentsInChildren<Collider2D>();
        for (int i = 0; i < cols.Length; i++)
        {
            cols[i].enabled = false;
        }
        if (transform.Find("Kuangnu") != null)
        {
            transform.Find("Kuangnu").gameObject.SetActive(false);
        }


        float direction = 1;
        if (fsm.targetTF != null)
        {
            // Positive when the enemy is right of the target, so the body flies away from it.
            direction = transform.position.x > fsm.targetTF.transform.position.x ? 1 : -1;
        }
        if (isCameraFocusOfDie)
        {
            CameraFollow cameraFollow = Camera.main.GetComponent<CameraFollow>();
            cameraFollow.SetOthersAsTarget(gameObject);
            cameraFollow.ShowBossKilledEffect();
            cameraFollow.StartSlowMotionDelay(3f, 0.5f);
        }
        // Launches 5 units away over 0.5 seconds; the body rises to local height 3 in 0.25 seconds
        // and falls back in 0.25 seconds.
        BeFly(5, 3, 2, direction);
        if (GetComponent<GameDrop>() != null)
        {
            GetComponent<GameDrop>().GetGameDrop();
        }

        if (OnUnitDestroy != null)
        {
            OnUnitDestroy(gameObject);
        }
        StartCoroutine(RemoveEnemy());
        if (enemyAttri.enemyType == EnemyType.Boss)
        {
            EventCenter.Broadcast("KillBoss");
            // A Boss death also forces the boss HP display to 0.
            GamingPanel.instance.bossHpText.text = "0";
        }
        EventCenter.Broadcast("KillEnemies");
    }

    /// <summary>
    /// After one second the sprite blinks: it is visible while sin((t - start) * speed) is
    /// positive, and speed grows by 15 per second. Starting from 3, it passes 25 after roughly 1.5
    /// more seconds, and the unit is destroyed then.
    /// </summary>
    IEnumerator RemoveEnemy()
    {
        float speed = 3;
        var startTime = Time.time;
        yield return new WaitForSeconds(1);
        while (true)
        {
            var osc = Mathf.Sin((Time.time - startTime) * speed);
            speed += Time.deltaTime * 15;
            enemyAnim.gameObject.SetActive(osc > 0);
            if (speed > 25)
            {
                DestroyUnit();
            }
            yield return null;
        }
    }

    /// <summary>
    /// 由DestroyUnit移除
    /// </summary>
    void DestroyUnit()
    {
        // Destroy is deferred to the end of the frame, so the experience and camera code below
        // still runs.
        Destroy(gameObject);
        int exp = 0;
        int level = enemyAttri.enemyLevel;
        int heroLevel = UserManager.Instance.userData.heroes[Helper.MonoSingleton<GameManager>.Instance.firstHeroName].heroLevel;
        switch (enemyAttri.enemyType)
        {
            case EnemyType.Normal:
                // Example for a level 10 enemy against a level 12 hero: Normal gives 20 + 3 - 2 =
                // 21; Elite gives 40 + 6 - 4 = 42; Boss gives 50 + 100 - 6 = 144. The floor of 1
                // applies when the hero is far above the enemy.
                exp = Mathf.Max(1, level * 2 + 3 + (level - heroLevel));
                break;
            case EnemyType.Elite:
                exp = Mathf.Max(1, level * 4 + 6 + (level - heroLevel) * 2);
                break;
            case EnemyType.Boss:
                exp = Mathf.Max(1, level * 5 + 100 + (level - heroLevel) * 3);
                break;
        }
        Helper.MonoSingleton<GameManager>.Instance.GetExp(exp);
        if (isCameraFocusOfDie)
        {
            Camera.main.GetComponent<CameraFollow>().ResumeCamera();
        }
    }

    /// <summary>
    /// The root moves only horizontally, while the animation child rises and falls. Keeping the
    /// root on the ground keeps depth sorting and the shadow at ground level. The landing plays
    /// dead_down, which starts the get-up sequence.
    /// </summary>
    public void BeFly(float moveDis, float flyHeight, float flySpeed, float direction)
    {
        if (isUncontrolled)
        {
            return;
        }
        PlayAni("dead_up", false);
        // Example: flySpeed 2 means the horizontal move takes 0.5 seconds, and the rise and fall
        // take 0.25 seconds each.
        transform.DOMoveX(transform.position.x + direction * moveDis, 1f / flySpeed).SetUpdate(true);
        this.direction = direction;
        ToggleCollider(false);

        enemyAnim.transform.DOLocalMoveY(flyHeight, 1f / flySpeed / 2).SetEase(Ease.OutCubic).OnComplete(() =>
        {
            enemyAnim.transform.DOLocalMoveY(0, 1f / flySpeed / 2).SetEase(Ease.InCubic).OnComplete(() =>
            {
                PlayAni("dead_down", false);
                ToggleCollider(false);
            });
        });
    }

    /// <summary>
    /// Plays hurt and slides the unit back; with reapelSpeed 1 the slide takes 0.1 seconds.
    /// </summary>
    void BeRepelled(float reapelDis, float reapelSpeed, float direction)
    {
        if (isUncontrolled)
        {
            return;
        }
        PlayAni("hurt", false);
        transform.DOMoveX(transform.position.x + direction * reapelDis, .1f / reapelSpeed).SetEase(Ease.OutCubic).SetUpdate(true);
    }

    /// <summary>
    /// Stiff and StopMove are not Normal, so hurt reactions and DoAttack are blocked until the
    /// stand animation starts again.
    /// </summary>
    public void BeStiffed(float impactTime)
    {
        enemyStatus = EnemyStatus.Stiff;
        StartCoroutine(ImpactStop(impactTime));
    }

    public void BeHolding(float impactTime)
    {
        enemyStatus = EnemyStatus.StopMove;
        StartCoroutine(ImpactStop(impactTime));
    }

    IEnumerator ImpactStop(float impactTime)
    {
        yield return new WaitForSeconds(impactTime);
    }
    #endregion

    #region Combat
    /// <summary>
    /// Sets reachTarget when some skill's horizontal and vertical ranges both contain the target;
    /// skills are checked in list order, and the first match stops the search. Failing that, Elites
    /// and Bosses with a sprint skill may count the target as reached and flag a sprint. With no
    /// target, reachTarget ends up false.
    /// </summary>
    public void CheckRange()
    {
        foreach (SkillInfo item in enemyCombat.skillInfos)
        {
            if (fsm.targetTF != null)
            {
                if (cantCheckRangeSkill != null && item == cantCheckRangeSkill)
                {
                    continue;
                }
                if (Mathf.Abs(transform.position.x - fsm.targetTF.position.x) <= item.range)
                {
                    if (Mathf.Abs(transform.position.y - fsm.targetTF.position.y) <= item.rangeY)
                    {
                        reachTarget = true;
                        hasCheckedSkill = needChangeAttackPro && item == enemyCombat.skillInfos[needCheckSkillIndex];
                        return;
                    }
                }
            }
        }

        if (enemyAttri.enemyType != EnemyType.Normal && sprintSkill != null && fsm.targetTF != null)
        {
            if (Mathf.Abs(transform.position.x - fsm.targetTF.position.x) <= sprintSkill.range)
            {
                if (Mathf.Abs(transform.position.y - fsm.targetTF.position.y) <= sprintSkill.rangeY)
                {
                    reachTarget = true;
                    triggerSprintAttack = true;
                    return;
                }
            }
        }
        reachTarget = false;
    }

    /// <summary>
    /// Cumulative pick: for example, with weights 0.5, 0.3, 0.2 and a roll of 0.65, the sum 0.5 is
    /// too small and 0.8 is enough, so skill 1 is chosen. If the weights total less than the roll,
    /// it returns false and nothing is chosen.
    /// </summary>
    bool RandomSkill()
    {
        float ratio = UnityEngine.Random.Range(0, 1f);

        float[] compareArray;

        // Note the direction: attackProbability2 is used when the in-range skill found by
        // CheckRange is not the checked one.
        if (hasCheckedSkill)
        {
            compareArray = attackProbability;
        }
        else
        {
            if (attackProbability2.Length != 0 && needChangeAttackPro)
            {
                compareArray = attackProbability2;
            }
            else
            {
                compareArray = attackProbability;
            }
        }
        for (int i = 0; i < compareArray.Length; i++)
        {
            if (ratio <= GetSum(compareArray, i))
            {
                skillIndex = i;
                return true;
            }
        }
        return false;
    }

    float GetSum(float[] array, int index)
    {
        float sum = 0;
        for (int i = 0; i <= index; i++)
        {
            sum += array[i];
        }
        return sum;
    }
    /// <summary>
    /// While an attack is running, this only turns skills with alwaysFaceTarget toward the target.
    /// Otherwise it may start a sprint, or rolls a skill, checks that skill's own range, and
    /// decides whether it opens a combo.
    /// </summary>
    public void Attack()
    {
        if (isAttacking)
        {
            if (fsm.targetTF != null)
            {
                if (enemyCombat.skillInfos[skillIndex].alwaysFaceTarget)
                {
                    LookAtTarget(fsm.targetTF.position);
                }
            }
            return;
        }

        if (triggerSprintAttack)
        {
            if (UnityEngine.Random.Range(0, 1f) <= sprintAttackPro)
            {
                triggerSprintAttack = false;
                SprintAttack(fsm.targetTF);
                return;
            }
        }

        if (RandomSkill())
        {
            if (fsm.targetTF != null)
            {
                // The rolled skill can be out of range even though some other skill was in range;
                // in that case this call does nothing.
                if (enemyCombat.skillInfos[skillIndex].range < Mathf.Abs(transform.position.x - fsm.targetTF.position.x) ||
                    enemyCombat.skillInfos[skillIndex].rangeY < Mathf.Abs(transform.position.y - fsm.targetTF.position.y))
                {
                    return;
                }
            }
            else
            {
                return;
            }
            currentAtkCount += 1;
            float comboRange = UnityEngine.Random.Range(0f, 1f);
            if (enemyCombat.skillInfos[skillIndex].needCheckCombo && comboRange <= enemyCombat.skillInfos[skillIndex].comboProbability)
            {
                DoAttack(true);
            }
            else
            {
                DoAttack(false);
            }
        }
    }
    /// <summary>
    /// Any status other than Normal cancels the attack; this also applies to combo follow-ups.
    /// </summary>
    void DoAttack(bool isCombo)
    {
        if (enemyStatus != EnemyStatus.Normal)
        {
            return;
        }
        isComboAttacking = isCombo;
        ReleaseSkill(enemyCombat.skillInfos[skillIndex]);
    }

    /// <summary>
    /// Order matters: the pending hurt reset is cancelled and old effects are cleared before
    /// isAttacking is raised. allowAttack stays false until the cooldown that AttackComplete
    /// schedules.
    /// </summary>
    void ReleaseSkill(SkillInfo skill)
    {
        CancelInvoke("ResetHurtState");
        ClearSkillEffects();
        isAttacking = true;
        isHurt = false;
        PlayAni(skill.skillAniName, false);
        if (fsm.targetTF != null)
        {
            LookAtTarget(fsm.targetTF.position);
        }
        skillManager.ReleaseSkills(skill);
        allowAttack = false;
        if (attackCompleteCoroutine != null)
        {
            StopCoroutine(attackCompleteCoroutine);
        }
        // Replacing the previous completion coroutine means an interrupted or overlapping release
        // is never completed twice.
        attackCompleteCoroutine = StartCoroutine(AttackComplete(skill.attckCompleteTime));
    }

    IEnumerator AttackComplete(float dur)
    {
        yield return new WaitForSeconds(dur);

        // Only Elites use the shorter cooldown; Bosses and Normals use attackInterval. The
        // cooldown is rescheduled after every attack in a combo.
        float attackCd = enemyAttri.enemyType == EnemyType.Elite ? attackIntervalOfElite : attackInterval;
        CancelInvoke("AttackInterval");
        Invoke("AttackInterval", attackCd);
        if (isComboAttacking)
        {
            yield return new WaitForSeconds(comboAttackInterval);
            int count = 0;
            if (comboCountByLevel)
            {
                count = ReturnComboCountByLevel();
            }
            else
            {
                count = enemyCombat.skillInfos[skillIndex].comboCount;
            }
            // Example: a count of 3 plus comboCountAdd 1 gives a combo length of 4 for Elites and
            // Bosses.
            if (enemyAttri.enemyType != EnemyType.Normal)
            {
                count += comboCountAdd;
            }
            comboCount += 1;
            // With a length of 3: after the first attack comboCount becomes 1, and another combo
            // attack follows. At 2 a final attack is released without the combo flag, and its
            // completion takes the else branch that ends the attack. That makes 3 attacks in
            // total.
            if (comboCount < count - 1)
            {
                DoAttack(true);
            }
            else if (comboCount == count - 1)
            {
                DoAttack(false);
            }
            else if (comboCount > count - 1)
            {
                isAttacking = false;
                comboCount = 0;
            }

        }
        else
        {
            isAttacking = false;
            comboCount = 0;
            // Invincibility and super armour also end here, when a non-combo attack completes.
            isInvincible = false;
            isUncontrolled = false;
        }

        if (currentAtkCount % triggerTauntAtkCount == 0)
        {
            isTaunt = true;
        }
    }

    void AttackInterval()
    {
        allowAttack = true;
    }

    /// <summary>
    /// Runs at the target after warningDur, at a constant runSpeed, firing sprintSkill on every
    /// tween update until the hero has been hurt three times. appearSkill is released on arrival.
    /// The delay applies even when no warning is shown.
    /// </summary>
    void SprintAttack(Transform targetPos)
    {
        isAttacking = true;
        if (isShowWarning)
        {
            ShowWarning("yujing", warningDur, Vector2.zero);
        }
        PlayAni("appear3-1", true);
        LookAtTarget(targetPos.position);
        moveTweenr = transform.DOMove(targetPos.position, Vector2.Distance(transform.position, targetPos.position) / fsm.runSpeed).SetEase(Ease.Linear).SetDelay(warningDur)
            .OnComplete(() =>
            {
                ReleaseSkill(appearSkill);
            }).OnStart(() =>
            {
                HandleHeroHurt();
            }).OnUpdate(() =>
            {
                if (cantSprintAttack)
                {
                    return;
                }
                skillManager.ReleaseSkills(sprintSkill);
            });
    }

    /// <summary>
    /// Removing before adding guarantees a single subscription, even if a previous sprint left one
    /// behind.
    /// </summary>
    void HandleHeroHurt()
    {
        heroHurtCount = 0;
        cantSprintAttack = false;
        HeroCombat.onHurtEvent -= OnHeroHurtCount;
        HeroCombat.onHurtEvent += OnHeroHurtCount;
    }

    void RemoveHeroHurtListener()
    {
        HeroCombat.onHurtEvent -= OnHeroHurtCount;
    }

    /// <summary>
    /// Unsubscribes itself on the third hit, so later hero hits are not counted.
    /// </summary>
    void OnHeroHurtCount()
    {
        ++heroHurtCount;
        if (heroHurtCount >= 3)
        {
            cantSprintAttack = true;
            HeroCombat.onHurtEvent -= OnHeroHurtCount;
        }
    }

    void TeleportAttack()
    {
        if (teleportSkill == null)
        {
            return;
        }
        ReleaseSkill(teleportSkill);
    }
    void CallHelpers()
    {
        if (summonSkill == null || enemyHelpers.Count == 0)
        {
            return;
        }
        ReleaseSkill(summonSkill);

        StartCoroutine(ActiveHelpers());
    }
    /// <summary>
    /// Random.Range with integers excludes the maximum, so 2 to 4 helpers are summoned by default
    /// and exactly 4 once minSummonCount is 4. They are activated one per second from the front of
    /// the list, and each is removed once used.
    /// </summary>
    IEnumerator ActiveHelpers()
    {
        
        int count = UnityEngine.Random.Range(minSummonCount, 5);
        for (int i = 0; i < count && enemyHelpers.Count > 0; i++)
        {
            yield return new WaitForSeconds(1);
            if (enemyHelpers.Count == 0)
            {
                yield break;
            }
            enemyHelpers[0].SetActive(true);
            enemyHelpers.RemoveAt(0);

        }
    }
    /// <summary>
    /// Active defences consume the timed chance and restart its countdown; hit-count defences pass
    /// false and leave it untouched.
    /// </summary>
    void Defense(bool isActive = true)//默认主动防御
    {
        if (defenceSkill == null)
        {
            return;
        }
        ReleaseSkill(defenceSkill);
        if (isActive)
        {
            hasDefenceChance = false;
            defenceTime = defenceInterval;
        }
    }

    /// <summary>
    /// The stand3 animation starts the three-cycle chain in EnemyAniComplete that clears
    /// isHeadache.
    /// </summary>
    public void Headache()
    {
        PlayAni("stand3", false);
        if (transform.Find("xuanyun"))
        {
            transform.Find("xuanyun").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Applies one buff by current HP. Example: MaxHp 1000 and 400 HP matches the 50% tier, so the
    /// defence interval becomes 20 and skill 0's combo chance becomes 0.8. At 15% or below the unit
    /// goes into frenzy and skill 0 always combos.
    /// </summary>
    public void HeadacheOver()
    {
        if (transform.Find("xuanyun"))
        {
            transform.Find("xuanyun").gameObject.SetActive(false);
        }
        int currentHp = enemyHelath.CurrentHp;
        int maxHp = enemyHelath.MaxHp;
        if (currentHp <= maxHp * 0.15f)
        {
            attackInterval = 1f;
            if (transform.Find("Kuangnu") != null)
            {
                transform.Find("Kuangnu").gameObject.SetActive(true);
            }
            isUncontrolled = true;
            enemyCombat.skillInfos[0].comboProbability = 1;
        }
        else if (currentHp <= maxHp * 0.3f)
        {
            hitProToDefence = 0.4f;
        }
        else if (currentHp <= maxHp * 0.5f)
        {
            defenceInterval = 20;
            enemyCombat.skillInfos[0].comboProbability = 0.8f;
        }
        else if (currentHp <= maxHp * 0.75f)
        {
            defenceInterval = 25;
        }
    }

    public void Taunt()
    {
        PlayAni("stand3", false);
    }
    /// <summary>
    /// Upper bounds are inclusive: level 10 uses comboCountUnderTen, level 11 uses
    /// comboCountUnderTwenty, and anything above 40, including above 50, uses comboCountUnderFifty.
    /// </summary>
    int ReturnComboCountByLevel()
    {
        if (enemyAttri.enemyLevel <= 10)
        {
            return comboCountUnderTen;
        }
        else if (enemyAttri.enemyLevel <= 20)
        {
            return comboCountUnderTwenty;
        }
        else if (enemyAttri.enemyLevel <= 30)
        {
            return comboCountUnderThirty;
        }
        else if (enemyAttri.enemyLevel <= 40)
        {
            return comboCountUnderForty;
        }
        else
        {
            return comboCountUnderFifty;
        }
    }

    #endregion

    #region Control

    public void LookAtTarget(Vector2 targetPos)
    {
        // Yaw 180 faces left; an equal x also counts as facing left.
        transform.eulerAngles = transform.position.x >= targetPos.x ? new Vector3(0, 180, 0) : Vector3.zero;
    }

    /// <summary>
    /// Position after the previous move; if it has not changed, MoveToTarget switches to the idle
    /// animation.
    /// </summary>
    Vector3 posOfLastFream;
    /// <summary>
    /// Walks toward a point distance units beside the target, on the side the enemy is facing from,
    /// at the target's height. The point is kept 0.1 units inside the camera limits. Nothing moves
    /// while an attack is running.
    /// </summary>
    public void MoveToTarget(Vector2 targetPos, float distance, float moveSpeed)
    {
        if (isAttacking)
        {
            return;
        }
        LookAtTarget(targetPos);
        // Facing left means the enemy is right of the target, so dir is 1 and the goal lies to the
        // target's right.
        int dir = transform.eulerAngles.y != 0 ? 1 : -1;
        Vector2 newPos = new Vector2(Mathf.Clamp(targetPos.x + distance * dir, enemyLimitLeftX + .1f, enemyLimitRightX - .1f), targetPos.y);
        transform.position = Vector2.MoveTowards(transform.position, newPos, Time.deltaTime * moveSpeed);

        // Unity compares Vector3 values approximately, so a blocked or arrived unit counts as
        // standing still.
        if (posOfLastFream == transform.position)
        {
            PlayAni("stand", true);
            return;
        }
        posOfLastFream = transform.position;

        // When changeWalkAniByRange is on, walk plays within changeWalkRange of the target and
        // walk2 plays beyond it.
        if (fsm.targetTF != null && changeWalkAniByRange)
        {
            if (Vector2.Distance(transform.position, fsm.targetTF.position) <= changeWalkRange)
            {
                PlayAni("walk", true);
            }
            else
            {
                PlayAni("walk2", true);
            }
        }
        else
        {
            PlayAni("walk", true);
        }
    }
    #endregion

    #endregion
}

/*
 * Per-enemy state machine run from Update. Each frame it stops on death, refreshes the target from
 * the active object tagged mainHero, and lets the blocking states (Appear, Hurt, Headache, Taunt)
 * hold until EnemyControl clears their flag. It then asks NextState for the state matching
 * EnemyControl's flags and acts on it. ChangeState does enter and exit work only on a real change,
 * so Appear, Headache and Taunt start once per entry. Timing and animation stay in EnemyControl:
 * this class reads its flags and calls its methods. Disabling the component stops Update and
 * freezes the enemy.
 */
using UnityEngine;
using Spine.Unity;

namespace AI.FSM
{
    /// <summary>
    /// 敌人状态机：寻找目标（标签为mainHero的英雄），登场，待机，追逐，进入范围后攻击，受伤时等待，死亡后停止
    /// 禁用此脚本即冻结敌人（剧情对话、新手引导）
    /// </summary>
    [RequireComponent(typeof(EnemyControl))]
    public class FSMBase : MonoBehaviour
    {
        /// <summary>
        /// 状态
        /// </summary>
        private enum FSMStateID
        {
            None,       //未开始
            Appear,     //登场
            Idle,       //待机
            Pursuit,    //追逐
            Attack,     //攻击
            Hurt,       //受伤
            Headache,   //头疼（封印仪式）
            Taunt,      //嘲讽
            Dead,       //死亡
        }

        /// <summary>
        /// May be set in the inspector; FindTarget replaces it whenever it is null or its object is
        /// inactive.
        /// </summary>
        [Header("目标")]
        public Transform targetTF;
        /// <summary>
        /// Passed to MoveToTarget on each Pursuit frame.
        /// </summary>
        [Header("走路速度")]
        public float walkSpeed = 3;
        [Header("奔跑速度")]
        public float runSpeed = 10;
        [Header("下落速度")]
        public float fallSpeed = 10;
        [Header("跳跃速度")]
        public float jumpSpeed = 8;

        private EnemyControl enemyControl;
        private SkeletonAnimation enemyAnim;
        /// <summary>
        /// None means the machine has not run; the first enabled Update moves it to Appear.
        /// </summary>
        private FSMStateID currentState = FSMStateID.None;

        void Awake()
        {
            enemyControl = GetComponent<EnemyControl>();
            //其它条件激活AI：等待其它脚本启用
            if (enemyControl.needTriggerAppear)
            {
                // A disabled component gets no Update, so the enemy stays in None until another
                // script enables it.
                enabled = false;
            }
        }

        void Update()
        {
            if (enemyControl.isDied)
            {
                // Dead is requested every frame after death; ChangeState ignores the repeats and
                // nothing else is ever chosen.
                ChangeState(FSMStateID.Dead);
                return;
            }
            FindTarget();

            //等待当前状态结束
            switch (currentState)
            {
                case FSMStateID.None:
                    // Appear gets a frame of its own; the check for appearance being finished runs
                    // from the next frame.
                    ChangeState(FSMStateID.Appear);
                    return;
                case FSMStateID.Appear:
                    //无登场方式的敌人直接登场完毕
                    if (enemyControl.isAppearred || enemyControl.appearanceMode == AppearanceMode.Null)
                    {
                        // Runs once, because the state leaves Appear in the same step.
                        enemyControl.AppearComplete();
                        ChangeState(FSMStateID.Idle);
                    }
                    return;
                case FSMStateID.Hurt:
                    // Hurt, Headache and Taunt hold while their flag is set; once it clears, the
                    // frame falls through to NextState.
                    if (enemyControl.isHurt)
                    {
                        return;
                    }
                    break;
                case FSMStateID.Headache:
                    if (enemyControl.isHeadache)
                    {
                        return;
                    }
                    break;
                case FSMStateID.Taunt:
                    if (enemyControl.isTaunt)
                    {
                        return;
                    }
                    break;
            }

            // Frames that returned above never get here, so a hurt enemy is not re-evaluated until
            // isHurt clears.
            ChangeState(NextState());

            //执行当前状态
            switch (currentState)
            {
                case FSMStateID.Idle:
                    enemyControl.PlayAni("stand", true);
                    if (targetTF != null)
                    {
                        enemyControl.LookAtTarget(targetTF.position);
                    }
                    break;
                case FSMStateID.Pursuit:
                    // Reached only with a target, because NextState returns Idle when targetTF is
                    // null.
                    enemyControl.MoveToTarget(targetTF.position, enemyControl.closeRangeDistance, walkSpeed);
                    break;
                case FSMStateID.Attack:
                    enemyControl.Attack();
                    // Attack is called on every frame spent in Attack; whenever it leaves
                    // isAttacking false, the stand loop plays instead.
                    if (!enemyControl.isAttacking)
                    {
                        enemyControl.PlayAni("stand", true);
                    }
                    break;
            }
        }

        /// <summary>
        /// 目标为当前激活的主角（切换英雄后重新查找）
        /// </summary>
        void FindTarget()
        {
            if (targetTF == null || !targetTF.gameObject.activeSelf)
            {
                GameObject hero = GameObject.FindGameObjectWithTag("mainHero");
                targetTF = hero != null ? hero.transform : null;
            }
        }

        /// <summary>
        /// 根据敌人当前的状态标记决定下一个状态
        /// </summary>
        FSMStateID NextState()
        {
            // The order sets priority: an enemy with both isAttacking and isHeadache set goes to
            // Attack, and isHurt overrides both.
            if (enemyControl.isHurt)
            {
                return FSMStateID.Hurt;
            }
            if (enemyControl.isAttacking)
            {
                return FSMStateID.Attack;
            }
            if (enemyControl.isHeadache)
            {
                return FSMStateID.Headache;
            }
            if (enemyControl.isTaunt)
            {
                return FSMStateID.Taunt;
            }
            if (targetTF == null)
            {
                return FSMStateID.Idle;
            }
            // Range is checked only when a target exists, just before reachTarget and allowAttack
            // are read.
            enemyControl.CheckRange();
            if (!enemyControl.reachTarget)
            {
                return FSMStateID.Pursuit;
            }
            return enemyControl.allowAttack ? FSMStateID.Attack : FSMStateID.Idle;
        }

        void ChangeState(FSMStateID state)
        {
            // Repeated requests are ignored, so enter actions do not restart every frame.
            if (state == currentState)
            {
                return;
            }
            FSMStateID lastState = currentState;
            currentState = state;

            //离开状态
            if (lastState == FSMStateID.Headache)
            {
                // Leaving Headache for any state, including Hurt or Dead, calls HeadacheOver.
                enemyControl.HeadacheOver();
            }

            //进入状态
            switch (state)
            {
                case FSMStateID.Appear:
                    enemyControl.Appear();
                    break;
                case FSMStateID.Idle:
                    enemyControl.PlayAni("stand", true);
                    break;
                case FSMStateID.Headache:
                    //没有头疼动画的敌人不会结束头疼，直接结束
                    if (!HasAni("stand3"))
                    {
                        enemyControl.isHeadache = false;
                        break;
                    }
                    enemyControl.Headache();
                    break;
                case FSMStateID.Taunt:
                    //没有嘲讽动画的敌人不会结束嘲讽，直接结束
                    if (!HasAni("stand3"))
                    {
                        enemyControl.isTaunt = false;
                        break;
                    }
                    enemyControl.Taunt();
                    break;
            }
        }

        bool HasAni(string aniName)
        {
            if (enemyAnim == null)
            {
                // Found once on the child named EnemyAni and cached for later calls.
                enemyAnim = transform.Find("EnemyAni").GetComponent<SkeletonAnimation>();
            }
            // FindAnimation returns null for an unknown name, which gives false.
            return enemyAnim.skeleton.Data.FindAnimation(aniName) != null;
        }
    }
}

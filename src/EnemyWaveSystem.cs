/*
 * Drives a level's enemy waves. Start subscribes to EnemyControl's unit-destroyed event and
 * activates wave 0, and each death re-runs CheckWave. CheckWave starts the next wave once every
 * enemy of the current one is dead or gone, and after the last wave AllWaveDestroy raises the
 * completion events. The isOver flag, set by AllWaveDestroy or ClearEnemys, stops all further wave
 * checks. ToggleEnemyAI freezes live enemies by disabling their FSMBase and remembers them in
 * pausedAIs, so only those are re-enabled later.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Helper;
using AI.FSM;

/// <summary>
/// 一波敌人
/// </summary>
[Serializable]
public class EnemyWave
{
    [Header("本波敌人")]
    public List<GameObject> EnemyList;
}

/// <summary>
/// 敌人波次系统：关卡开始出现第一波敌人，一波敌人全部死亡后出现下一波，全部波次消灭后关卡胜利
/// </summary>
public class EnemyWaveSystem : MonoSingleton<EnemyWaveSystem>
{
    [Header("敌人波次")]
    public EnemyWave[] EnemyWaves;

    public delegate void OnWaveEvent();

    //一波敌人全部死亡的事件
    public static event OnWaveEvent onWaveDestroy;

    //全部波次消灭的事件
    public static event OnWaveEvent onAllWaveDestroy;

    //当前波次
    private int currentWave = -1;

    //全部波次结束（消灭或清除）
    private bool isOver;

    //被暂停AI的敌人
    private List<FSMBase> pausedAIs = new List<FSMBase>();

    void Start()
    {
        // Subscribed before the empty-waves return, so deaths still reach CheckWave, which then
        // exits because currentWave stays -1.
        EnemyControl.OnUnitDestroy += OnUnitDestroy;

        //没有波次的关卡不由波次决定胜利
        if (EnemyWaves.Length == 0)
        {
            return;
        }
        StartWave(0);
    }

    void OnDestroy()
    {
        // The event is static and would keep calling into this destroyed instance if the handler
        // stayed attached.
        EnemyControl.OnUnitDestroy -= OnUnitDestroy;
    }

    /// <summary>
    /// 出现第index波敌人（其它条件触发可见的敌人除外）
    /// </summary>
    void StartWave(int index)
    {
        currentWave = index;
        foreach (GameObject enemy in EnemyWaves[index].EnemyList)
        {
            // Enemies flagged needTriggerVisible stay inactive here, but they still count toward
            // the wave in CheckWave until they die or are destroyed.
            if (enemy != null && !enemy.GetComponent<EnemyControl>().needTriggerVisible)
            {
                enemy.SetActive(true);
            }
        }
        //第二波敌人出现后提示技能键
        if (index == 1)
        {
            EventCenter.Broadcast(EventsType.ShowGuide3_1);
        }
        // Checked at once, so a wave whose entries are all null or already dead advances
        // immediately; this recurses through consecutive cleared waves.
        CheckWave();
    }

    /// <summary>
    /// 任何敌人死亡时检查当前波次
    /// </summary>
    void OnUnitDestroy(GameObject unit)
    {
        CheckWave();
    }

    /// <summary>
    /// 当前波次的敌人全部死亡（或已移除）则出现下一波，最后一波后关卡胜利
    /// </summary>
    void CheckWave()
    {
        if (isOver || currentWave < 0)
        {
            return;
        }
        // Null entries, including destroyed enemies, count as cleared; any enemy not yet dead
        // keeps the wave open, even a hidden one.
        foreach (GameObject enemy in EnemyWaves[currentWave].EnemyList)
        {
            if (enemy != null && !enemy.GetComponent<EnemyControl>().isDied)
            {
                return;
            }
        }

        if (onWaveDestroy != null)
        {
            onWaveDestroy();
        }

        // Example: with 3 waves, clearing wave 1 starts wave 2, and clearing wave 2 calls
        // AllWaveDestroy because 3 < 3 fails.
        if (currentWave + 1 < EnemyWaves.Length)
        {
            StartWave(currentWave + 1);
        }
        else
        {
            AllWaveDestroy();
        }
    }

    /// <summary>
    /// 全部波次消灭
    /// </summary>
    void AllWaveDestroy()
    {
        // Set first, so deaths caused by the listeners or by GameWin cannot re-enter CheckWave and
        // start anything.
        isOver = true;

        //剧情关卡监听了此事件，由剧情决定何时胜利（如播放动画后胜利）
        bool handledByLevel = onAllWaveDestroy != null;
        if (onAllWaveDestroy != null)
        {
            onAllWaveDestroy();
        }

        //英雄已死亡（关卡已结束）时，由英雄重生检测敌人全部死亡后胜利
        if (!handledByLevel && !GameManager.Instance.gameComplete)
        {
            // Runs only when no listener was attached and the game has not already completed.
            GameManager.Instance.GameWin();
        }
    }

    /// <summary>
    /// 暂停或恢复场景中敌人的AI
    /// </summary>
    public void ToggleEnemyAI(bool isOn)
    {
        if (isOn)
        {
            //只恢复被暂停的敌人
            for (int i = 0; i < pausedAIs.Count; i++)
            {
                // Enemies that died while paused are left disabled.
                if (pausedAIs[i] != null && !pausedAIs[i].GetComponent<EnemyControl>().isDied)
                {
                    pausedAIs[i].enabled = true;
                }
            }
            // Emptied so the next pause starts from a fresh list and a second resume re-enables
            // nothing.
            pausedAIs.Clear();
            return;
        }

        foreach (EnemyWave wave in EnemyWaves)
        {
            foreach (GameObject enemy in wave.EnemyList)
            {
                // Inactive enemies (later waves, untriggered ones) and enemies whose FSM is
                // already off are skipped, so a resume never enables an AI that was not running.
                if (enemy == null || !enemy.activeInHierarchy)
                {
                    continue;
                }
                EnemyControl enemyControl = enemy.GetComponent<EnemyControl>();
                FSMBase fsm = enemy.GetComponent<FSMBase>();
                if (enemyControl.isDied || !fsm.enabled)
                {
                    continue;
                }
                fsm.enabled = false;
                pausedAIs.Add(fsm);
                // The disabled FSM no longer drives animation, so the stand loop is set here.
                enemyControl.PlayAni("stand", true);
            }
        }
    }

    /// <summary>
    /// 清除剩余的全部敌人（返回主界面），不再出现下一波
    /// </summary>
    public void ClearEnemys()
    {
        // Keeps any later CheckWave from starting another wave or declaring victory.
        isOver = true;
        // The paused FSMs belong to enemies being destroyed, so there is nothing left to resume.
        pausedAIs.Clear();
        foreach (EnemyWave wave in EnemyWaves)
        {
            foreach (GameObject enemy in wave.EnemyList)
            {
                if (enemy != null)
                {
                    Destroy(enemy);
                }
            }
            // Emptied so later passes over the waves find no entries.
            wave.EnemyList.Clear();
        }
    }
}

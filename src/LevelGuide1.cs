/*
 * Runs a scripted tutorial for the chosen level, or switches straight to the normal enemy waves
 * when the level's guideComplete flag or jumpGuideCheck is set. In tutorial mode, Awake registers
 * EventCenter handlers that each remove themselves after one call. Together with Dialogues
 * callbacks, Invoke delays and static HeroCombat and EnemyWaveSystem events, they step through an
 * enemy intro, a retreating character, then guides for normal attacks, combos, three skills and
 * the dragon skill. Each guide step subscribes to a counter event and unsubscribes when its target
 * is met or its wave is destroyed. StartGuide1 ends the tutorial by persisting guideComplete.
 */
using AI.FSM;
using DG.Tweening;
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 第一章剧情教学的脚本控制
/// </summary>
public class LevelGuide1 : MonoBehaviour
{
    [Header("剧情教学关卡敌人波次")]
    public GameObject teachLevelWaves;

    [Header("正常关卡敌人波次")]
    public GameObject normalLevelWaves;

    public GameObject[] enemys;

    [Header("第一波怪出现到第二段对话之间的延迟")]
    public float showDialogue2Delay = 7;

    [Header("第一波出现的伊特")]
    public GameObject yite;

    [Header("第一波伊特撤退的速度")]
    public float yiteRunSpeed = 8;

    [Header("跳过剧情完毕检测(用于测试)")]
    public bool jumpGuideCheck;

    /// <summary>
    /// These counters for the normal attack, combo and dragon skill thresholds start at 0 each time
    /// the level loads.
    /// </summary>
    int normalAttackCount;
    int comboCount;
    int dragonSkillCount;

    private void Awake()
    {
        // choicedLevelIndex is treated as 1-based here, so index 1 reads levels[0].
        if (jumpGuideCheck || UserManager.Instance.userData.chapters[GameManager.Instance.choicedChapterIndex].levels[GameManager.Instance.choicedLevelIndex - 1].guideComplete)
        {
            teachLevelWaves.SetActive(false);
            normalLevelWaves.SetActive(true);
            return;
        }

        teachLevelWaves.SetActive(true);
        normalLevelWaves.SetActive(false);

        UserManager.Instance.userData.dragonSkill = 2;

        // Invoke finds the method by its name string, so renaming HideSkills without updating the
        // string stops it from running.
        Invoke("HideSkills", 1f);
        EventCenter.AddListener(EventsType.ShowEnemys, ShowEnemys);
        EventCenter.AddListener(EventsType.ShowGuide3_1, ShowGuide3_1);
        EventCenter.AddListener(EventsType.ShowGuide4, ShowGuide4);
        EventCenter.AddListener(EventsType.HideControl, HideControl);
        EventCenter.AddListener(EventsType.StartGuide1, StartGuide1);
    }

    /// <summary>
    /// 隐藏技能按钮
    /// </summary>
    void HideSkills()
    {
        GamingPanel.instance.ToggleBtns(new List<string>() { "PlayerJoystick" }, true);
        GamingPanel.instance.settingBtn.gameObject.SetActive(false);
        GamingPanel.instance.ShowArow(false);
        // Raises max HP by 10000 and refills current HP to it; for example, 500 max becomes 10500
        // for both.
        GameManager.Instance.mainHero.GetComponent<HealthSystem>().MaxHp += 10000;
        GameManager.Instance.mainHero.GetComponent<HealthSystem>().CurrentHp = GameManager.Instance.mainHero.GetComponent<HealthSystem>().MaxHp;
    }

    /// <summary>
    /// 战斗开始出现的第一波怪物展示完毕 出现第一段对话
    /// </summary>
    void ShowEnemys()
    {
        GamingPanel.instance.HideArow();
        EventCenter.RemoveListener(EventsType.ShowEnemys, ShowEnemys);
        GamingPanel.instance.ToggleAllBtns(false);
        // Reuses the dialogue freeze so the hero stands still while the enemies appear.
        GameManager.Instance.mainHero.GetComponent<HeroControl>().DialogueStart();
        for (int i = 0; i < enemys.Length; i++)
        {
            enemys[i].SetActive(true);
        }
        // Dialogue 2 opens showDialogue2Delay seconds later (7 by default), with Showyite passed
        // as its callback.
        Invoke("ShowDialogue2", showDialogue2Delay);
    }

    void ShowDialogue2()
    {
        Dialogues.instance.ShowDialogue("0_1.st_2", Showyite);
    }

    /// <summary>
    /// 伊特出场（控制镜头跟随等）
    /// </summary>
    void Showyite()
    {
        GamingPanel.instance.ToggleAllBtns(false);

        //敌人停止移动
        for (int i = 0; i < enemys.Length; i++)
        {
            // Only objects that still exist and are tagged Enemy have their FSMBase disabled,
            // which freezes their AI.
            if (enemys[i] && enemys[i].CompareTag("Enemy"))
            {
                enemys[i].GetComponent<FSMBase>().enabled = false;
            }
        }

        yite.transform.eulerAngles = Vector3.zero;
        yite.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "walk", true);
        // The tween moves 20 units right over 20 / yiteRunSpeed seconds, which is 2.5 s at the
        // default of 8, so yiteRunSpeed must be above 0.
        yite.transform.DOMoveX(yite.transform.position.x + 20, 20 / yiteRunSpeed).OnComplete(() =>
        {
            for (int i = 0; i < enemys.Length; i++)
            {
                if (enemys[i] && enemys[i].CompareTag("Enemy"))
                {
                    // AI comes back only when the tween finishes; then the character is destroyed
                    // and the camera resumes.
                    enemys[i].GetComponent<FSMBase>().enabled = true;
                }
            }
            Destroy(yite);
            Camera.main.GetComponent<CameraFollow>().ResumeCamera();
        });

        // At the default speed, ShowGuide1 runs 1 second in, while the retreat tween is still
        // playing.
        Invoke("ShowGuide1", 1f);
    }

    /// <summary>
    /// 打击键提示
    /// </summary>
    void ShowGuide1()
    {
        GamingPanel.instance.ShowGuide(1);
        GamingPanel.instance.ToggleBtns(new List<string>() { "PlayerJoystick", "normalAttack" }, true);

        // Guide 1 has two exits: five normal attacks lead to ShowGuide2, and destroying the wave
        // calls HideGuide2, which hides guide 2 and drops both subscriptions.
        HeroCombat.onNormalAttackCount += HeroCombat_onNormalAttackCount;
        EnemyWaveSystem.onWaveDestroy += HideGuide2;
    }

    private void HeroCombat_onNormalAttackCount()
    {
        normalAttackCount++;
        // The equality check fires once, because the handler unsubscribes itself on the fifth
        // attack.
        if (normalAttackCount == 5)
        {
            HeroCombat.onNormalAttackCount -= HeroCombat_onNormalAttackCount;
            ShowGuide2();
        }
    }

    void ShowGuide2()
    {
        GamingPanel.instance.HideGuide(1);
        GamingPanel.instance.ShowGuide(2);
        GamingPanel.instance.ToggleBtns(new List<string>() { "PlayerJoystick", "normalAttack" }, true);
        HeroCombat.onComboAttackCount += HeroCombat_onComboAttackCount;
    }

    private void HeroCombat_onComboAttackCount()
    {
        comboCount++;
        if (comboCount == 3)
        {
            // HideGuide2 removes this handler, so the count reaches 3 only once.
            HideGuide2();
        }
    }

    /// <summary>
    /// 击杀指引隐藏，攻击连击键提示
    /// </summary>
    void HideGuide2()
    {
        // Removing a handler that isn't attached does nothing in C#, so this works whichever path
        // arrives first.
        HeroCombat.onComboAttackCount -= HeroCombat_onComboAttackCount;
        EnemyWaveSystem.onWaveDestroy -= HideGuide2;
        GamingPanel.instance.HideGuide(2);
    }

    /// <summary>
    /// 战斗开始出现的第二波怪物展示完毕 
    /// 提示出现技能键
    /// </summary>
    void ShowGuide3_1()
    {
        // Destroying the wave ends the skill guides early through HideSkillGuide; otherwise uses
        // of skills 1, 2 and 3 move through guides 3, 4 and 5 one step at a time.
        EnemyWaveSystem.onWaveDestroy += HideSkillGuide;
        EventCenter.RemoveListener(EventsType.ShowGuide3_1, ShowGuide3_1);
        GamingPanel.instance.HideGuide(2);
        GamingPanel.instance.ShowGuide(3);
        GamingPanel.instance.ToggleBtns(new List<string>() { "PlayerJoystick", "normalAttack", "skill1", "skill2", "skill3" }, true);

        HeroCombat.onSkill1Count += HeroCombat_onSkill1Count;
    }

    private void HeroCombat_onSkill1Count()
    {
        // Each skill handler unsubscribes itself first, so repeated use of the same skill cannot
        // advance the chain twice.
        HeroCombat.onSkill1Count -= HeroCombat_onSkill1Count;

        ShowGuide3_2();
    }

    void ShowGuide3_2()
    {
        GamingPanel.instance.HideGuide(3);
        GamingPanel.instance.ShowGuide(4);
        GamingPanel.instance.ToggleBtns(new List<string>() { "PlayerJoystick", "normalAttack", "skill1", "skill2", "skill3" }, true);

        HeroCombat.onSkill2Count += HeroCombat_onSkill2Count;
    }

    private void HeroCombat_onSkill2Count()
    {
        HeroCombat.onSkill2Count -= HeroCombat_onSkill2Count;

        ShowGuide3_3();
    }

    void ShowGuide3_3()
    {
        GamingPanel.instance.HideGuide(4);
        GamingPanel.instance.ShowGuide(5);
        GamingPanel.instance.ToggleBtns(new List<string>() { "PlayerJoystick", "normalAttack", "skill1", "skill2", "skill3" }, true);

        HeroCombat.onSkill3Count += HeroCombat_onSkill3Count;
    }

    private void HeroCombat_onSkill3Count()
    {
        HeroCombat.onSkill3Count -= HeroCombat_onSkill3Count;

        HideSkillGuide();
    }

    
    void HideSkillGuide()
    {
        // Clears every skill subscription and all three guides, whichever step the chain had
        // reached.
        EnemyWaveSystem.onWaveDestroy -= HideSkillGuide;
        HeroCombat.onSkill1Count -= HeroCombat_onSkill1Count;
        HeroCombat.onSkill2Count -= HeroCombat_onSkill2Count;
        HeroCombat.onSkill3Count -= HeroCombat_onSkill3Count;

        GamingPanel.instance.HideGuide(3);
        GamingPanel.instance.HideGuide(4);
        GamingPanel.instance.HideGuide(5);
    }

    /// <summary>
    /// 关卡播放剧情动画前 隐藏摇杆Ui
    /// </summary>
    void HideControl()
    {
        // Freezes the hero through DialogueStart; ShowGuide4 later calls DialogueEnd to release
        // it.
        GameManager.Instance.mainHero.GetComponent<HeroControl>().DialogueStart();
        GamingPanel.instance.ToggleAllBtns(false);
        EventCenter.RemoveListener(EventsType.HideControl, HideControl);
    }

    /// <summary>
    /// 出现大招键提示
    /// </summary>
    void ShowGuide4()
    {
        GameManager.Instance.mainHero.GetComponent<HeroControl>().DialogueEnd();
        EventCenter.RemoveListener(EventsType.ShowGuide4, ShowGuide4);
        GamingPanel.instance.ShowGuide(6);
        GamingPanel.instance.ToggleBtns(new List<string>() { "dragonSkill" }, true);

        // Enemy AI stays off from here until the dragon skill is first used.
        HeroCombat.onDragonSkillCount += HeroCombat_onDragonSkillCount;
        //敌人停止移动
        EnemyWaveSystem.Instance.ToggleEnemyAI(false);
    }

    private void HeroCombat_onDragonSkillCount()
    {
        // Each dragon skill use turns enemy AI back on, and only the first use hides the guide,
        // because the handler is removed at that point.
        EnemyWaveSystem.Instance.ToggleEnemyAI(true);
        dragonSkillCount++;
        if (dragonSkillCount == 1)
        {
            HideGuide4();
        }
    }

    void HideGuide4()
    {
        GamingPanel.instance.ToggleBtns(new List<string>() { "powerSkill" }, false);
        HeroCombat.onDragonSkillCount -= HeroCombat_onDragonSkillCount;
        GamingPanel.instance.HideGuide(6);
    }
       
    void StartGuide1()
    {
        GuideManager.Instance.StartGuide("Guide1", null);
        EventCenter.RemoveListener(EventsType.StartGuide1, StartGuide1);
        // Persists guideComplete through Level's setter, so the next Awake on this level takes the
        // normal-wave path.
        UserManager.Instance.userData.chapters[GameManager.Instance.choicedChapterIndex].levels[GameManager.Instance.choicedLevelIndex - 1].guideComplete = true;
        GamingPanel.instance.settingBtn.gameObject.SetActive(true);
        PlayerPrefs.SetInt("Introduction", 1);
    }
}

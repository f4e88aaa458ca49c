/*
 * Scripts a boss level that ends as a forced win. Unless the guide is already complete, it listens
 * for four story events. TakeOnBossAi arms the boss and hooks the static hero-death and
 * all-waves-destroyed events. Either of those leads to PlayMovie3: a video, then a tip and
 * GameManager.GameWin. UnluckHeros changes which heroes and dragon features the user data grants,
 * and StartGuide2 starts a tutorial. Both of these mark the level's guide complete, which makes
 * later loads take the normal-wave branch in Awake.
 */
using UnityEngine;
using DG.Tweening;
using Spine.Unity;
using System.Linq;

/// <summary>
/// 第二关剧情化
/// </summary>
public class LevelGuide3 : MonoBehaviour
{
    [Header("剧情教学关卡敌人波次")]
    public GameObject teachLevelWaves;
    [Header("正常关卡敌人波次")]
    public GameObject normalLevelWaves;
    public GameObject yite;
    [Header("跳过剧情完毕检测(用于测试)")]
    public bool jumpGuideCheck = false;


    void Awake()
    {
        if (jumpGuideCheck || UserManager.Instance.userData.chapters[GameManager.Instance.choicedChapterIndex].levels[GameManager.Instance.choicedLevelIndex - 1].guideComplete)
        {
            teachLevelWaves.SetActive(false);
            normalLevelWaves.SetActive(true);
            return;
        }
        EventCenter.AddListener(EventsType.ShowBossAni, ShowBossAni);
        EventCenter.AddListener(EventsType.TakeOnBossAi, TakeOnBossAi);
        EventCenter.AddListener(EventsType.UnluckHeros, UnluckHeros);
        EventCenter.AddListener(EventsType.StartGuide2, StartGuide2);
    }
    /// <summary>
    /// boss动画
    /// </summary>
    void ShowBossAni()
    {
        EventCenter.RemoveListener(EventsType.ShowBossAni, ShowBossAni);
        // Plays stand3 once on track 0, replacing whatever that track was playing.
        yite.GetComponentInChildren<SkeletonAnimation>().state.SetAnimation(0,"stand3",false);
    }
    /// <summary>
    /// 启动Boss ai
    /// </summary>
    void TakeOnBossAi()
    {
        EventCenter.RemoveListener(EventsType.TakeOnBossAi, TakeOnBossAi);
        Camera.main.GetComponent<CameraFollow>().ResumeCamera();
        // Enabling both here lets the boss be hit and run its FSMBase behaviour from this event
        // on.
        yite.GetComponent<Collider2D>().enabled = true; ;
        yite.GetComponent<AI.FSM.FSMBase>().enabled = true;
        // Both are static events, so these subscriptions outlive this object unless removed;
        // PlayMovie3 and OnDestroy remove them.
        HeroCombat.onDieEvent += HeroCombat_onDieEvent;
        EnemyWaveSystem.onAllWaveDestroy += PlayMovie3;
    }

    private void HeroCombat_onDieEvent()
    {
        // Dying also ends the level through the same movie, so the outcome does not depend on
        // beating the boss.
        PlayMovie3();
    }

    void PlayMovie3()
    {
        // Both subscriptions are dropped in this method so a later death or wave clear does not
        // start the movie again.
        EnemyWaveSystem.onAllWaveDestroy -= PlayMovie3;
        MediaPlayerManager.Instance.PlayVideo("aoteman_movie3", () =>
        {
            GameWin();
        });
        HeroCombat.onDieEvent -= HeroCombat_onDieEvent;
    }

    /// <summary>
    /// Removing a handler that was never added does nothing, so this works whether or not
    /// TakeOnBossAi ran.
    /// </summary>
    void OnDestroy()
    {
        HeroCombat.onDieEvent -= HeroCombat_onDieEvent;
        EnemyWaveSystem.onAllWaveDestroy -= PlayMovie3;
    }

    void GameWin()
    {
        TipManager.Instance.ShowTip("该关卡为剧情杀！", null, TextAnchor.MiddleCenter, "提示", string.Empty);
        GameManager.Instance.GameWin();
    }

    /// <summary>
    /// 解锁英雄并锁定奥特曼及火龙技能
    /// </summary>
    void UnluckHeros()
    {
        EventCenter.RemoveListener(EventsType.UnluckHeros, UnluckHeros);
        MainPanel.instance.ClearAllHeroBtns();
        for (int i = 0; i < UserManager.Instance.userData.heroes.Count; i++)
        {
            var currentHero = UserManager.Instance.userData.heroes.ElementAt(i).Key;
            // Hero ids other than these four keep their current unlock state.
            if (currentHero == "chiyan" || currentHero == "weilan" ||currentHero == "meiqi")
            {
                UserManager.Instance.userData.heroes.ElementAt(i).Value.isUnlucked = true;

            }

            if (currentHero == "ultraman")
            {
                UserManager.Instance.userData.heroes.ElementAt(i).Value.isUnlucked = false;
            }
        }
        TipManager.Instance.ShowTip("奥特曼及火龙技能已锁定！",null,TextAnchor.MiddleCenter,"提示",string.Empty);
        // Clearing both flags locks the fire dragon and its skill in user data, as the tip above
        // announces.
        UserManager.Instance.userData.hasFieryDragon = false;
        UserManager.Instance.userData.hasDragonSkill = false;
        UserManager.Instance.userData.chapters[GameManager.Instance.choicedChapterIndex].levels[GameManager.Instance.choicedLevelIndex-1].guideComplete = true;
    }
    /// <summary>
    /// 启动第一次引导
    /// </summary>
    void StartGuide2()
    {
        EventCenter.RemoveListener(EventsType.StartGuide2, StartGuide2);
        MainPanel.instance.UnluckUpdateArmor();
        GuideManager.Instance.StartGuide("Guide2");
        UserManager.Instance.userData.chapters[GameManager.Instance.choicedChapterIndex].levels[GameManager.Instance.choicedLevelIndex - 1].guideComplete = true;
    }
}

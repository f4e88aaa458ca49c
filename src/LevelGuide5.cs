/*
 * Scripts the prologue level. With the guide already complete, it only swaps the teaching waves
 * for the normal waves; otherwise it waits for four events. ShowOtherHeros swaps the main hero for
 * the other heroes, and HideOtherHeros destroys them, restores the main hero and wakes the enemy
 * AI. PlayMovie4 ends the level with a video, a dialogue and the win panel. ShowPrologueOver
 * starts a chain in which each step passes the next as its completion callback: two text cards, an
 * end picture, a video and the chapter-one title. The chain ends with chapter-one music and
 * dialogue, marking chapter 0 complete and the guide done.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using AI.FSM;
using DG.Tweening;
using Spine.Unity;
using Sirenix.OdinInspector;

/// <summary>
/// 序章剧情化
/// </summary>
public class LevelGuide5 : MonoBehaviour
{
    [Header("剧情教学关卡敌人波次")]
    public GameObject teachLevelWaves;
    [Header("正常关卡敌人波次")]
    public GameObject normalLevelWaves;
    [Header("其他四个英雄的生成点")]
    public GameObject[] heros;
    [Header("敌人ai")]
    public FSMBase[] enemyAIs;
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
        EventCenter.AddListener(EventsType.ShowOtherHeros, ShowOtherHeros);
        EventCenter.AddListener(EventsType.HideOtherHeros, HideOtherHeros);
        EventCenter.AddListener(EventsType.PlayMovie4, PlayMovie4);
        EventCenter.AddListener(EventsType.ShowPrologueOver, ShowPrologueOver1);
    }
    /// <summary>
    /// 显示其他英雄
    /// </summary>
    void ShowOtherHeros()
    {
        foreach (GameObject hero in heros)
        {
            hero.SetActive(true);
            // The renderer is enabled explicitly because activating a GameObject does not turn on
            // a disabled component.
            hero.GetComponent<MeshRenderer>().enabled = true;

        }
        // The main hero's mesh and shadow stay hidden while the others are shown; HideOtherHeros
        // restores both.
        GameManager.Instance.mainHero.GetComponentInChildren<MeshRenderer>().enabled = false;
        ToggleShadow(GameManager.Instance.mainHero.transform, false);
        EventCenter.RemoveListener(EventsType.ShowOtherHeros, ShowOtherHeros);
    }

    void ToggleShadow(Transform hero, bool isOn)
    {
        // Heroes without a direct child named shadow are skipped instead of throwing.
        if (hero.Find("shadow") != null)
        {
            hero.Find("shadow").gameObject.SetActive(isOn);
        }
    }
    /// <summary>
    /// 隐藏其他英雄
    /// </summary>
    void HideOtherHeros()
    {
        foreach (GameObject hero in heros)
        {
            // Destroyed rather than hidden, so these heroes cannot be shown again.
            Destroy(hero);
        }
        GameManager.Instance.mainHero.GetComponentInChildren<MeshRenderer>().enabled = true;
        ToggleShadow(GameManager.Instance.mainHero.transform, true);
        ActivateEnemysAI();
        Camera.main.GetComponent<CameraFollow>().ResumeCamera();
        EventCenter.RemoveListener(EventsType.HideOtherHeros, HideOtherHeros);
    }

    void ActivateEnemysAI()
    {
        for(int i = 0;i < enemyAIs.Length;i ++)
        {
            // The copy gives each delayed callback its own index, since a for-loop variable is
            // shared across iterations. Every AI is enabled after the same 0.1 s, not staggered.
            int index = i;
            StartCoroutine(DelayToInvoke.DelayToInvokeDo(() =>
            {
                enemyAIs[index].enabled = true;
            }, 0.1f));
        }
    }
    void PlayMovie4()
    {
        MediaPlayerManager.Instance.PlayVideo("aoteman_movie4", () =>
        {
            Dialogues.instance.ShowDialogue("0_5.dialogend", () =>
            {
                UIManager.Instance.PushPanel(UIPanelType.GameWinPanel);
            });
        });
        EventCenter.RemoveListener(EventsType.PlayMovie4, PlayMovie4);
    }
    /// <summary>
    /// 显示序章结束文字
    /// </summary>
    void ShowPrologueOver1()
    {
        EventCenter.RemoveListener(EventsType.ShowPrologueOver, ShowPrologueOver1);
        IntroductionManager.Instance.ShowIntroduction("PrologueOver1", ShowPrologueOver2);
    }
    void ShowPrologueOver2()
    {
        IntroductionManager.Instance.OpenIntroductionBg();
        IntroductionManager.Instance.ShowIntroduction("PrologueOver2", ShowPrologueOverPic);
    }
    void ShowPrologueOverPic()
    {
        IntroductionManager.Instance.OpenIntroductionBg();
        IntroductionManager.Instance.ShowPrologueOverPic(PlayMovie5);
    }
    /// <summary>
    /// 播放动画5
    /// </summary>
    void PlayMovie5()
    {
        MediaPlayerManager.Instance.PlayVideo("aoteman_movie5", PlayLevel1Introduction);

    }
    /// <summary>
    /// 显示第一章标题
    /// </summary>
    void PlayLevel1Introduction()
    {
        // Stops the current music before the title; PlayDialogue starts Chapter1BGM after the
        // title ends.
        MainPanel.instance.ShowChoicedFream(1);
        GlobalAudioPlayer.StopMusic();
        IntroductionManager.Instance.ShowIntroduction("Chapter1Title", PlayDialogue);
    }
    void PlayDialogue()
    {
        GlobalAudioPlayer.PlayMusic("Chapter1BGM");
        // Uses the fixed index 0 while Awake checks choicedChapterIndex, so the guide flag stops
        // the replay only when the chosen chapter is 0.
        UserManager.Instance.userData.chapters[0].isCompleted = true;
        Dialogues.instance.ShowDialogue("0_prologue.end");
        UserManager.Instance.userData.chapters[0].levels[GameManager.Instance.choicedLevelIndex - 1].guideComplete = true;
    }
}

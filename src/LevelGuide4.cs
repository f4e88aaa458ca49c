/*
 * Handles two story hooks while the level's guide is unfinished. A screen-shake event is forwarded
 * to UICameraClick, and a dialogue event shows 0_4.jm_2 and marks the guide complete. With the
 * guide already done, neither listener is registered and only a log line is printed.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using DG.Tweening;

public class LevelGuide4 : MonoBehaviour
{
    [Header("跳过剧情完毕检测(用于测试)")]
    public bool jumpGuideCheck = false;

    void Awake()
    {
        if (jumpGuideCheck || UserManager.Instance.userData.chapters[GameManager.Instance.choicedChapterIndex].levels[GameManager.Instance.choicedLevelIndex - 1].guideComplete)
        {
            print("该关卡剧情完毕");
            return;
        }
        EventCenter.AddListener(EventsType.DoShakeScreen, DoShakeScreen);
        EventCenter.AddListener(EventsType.PlayDialogue04jm2, PlayDialogue04jm2);
    }
    /// <summary>
    /// 震屏
    /// </summary>
    void DoShakeScreen()
    {
        UICameraClick.Instance.DoShakeScreen();
        EventCenter.RemoveListener(EventsType.DoShakeScreen, DoShakeScreen);
    }
    void PlayDialogue04jm2()
    {
        Dialogues.instance.ShowDialogue("0_4.jm_2", () =>
        {
            // This listener is removed only in the dialogue's completion callback, so the event
            // fired again before then requests the dialogue again.
            EventCenter.RemoveListener(EventsType.PlayDialogue04jm2, PlayDialogue04jm2);
        });
        // The guide flag is set right away, not when the dialogue ends.
        UserManager.Instance.userData.chapters[GameManager.Instance.choicedChapterIndex].levels[GameManager.Instance.choicedLevelIndex - 1].guideComplete = true;
    }
}

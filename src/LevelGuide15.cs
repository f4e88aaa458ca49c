/*
 * Runs a one-time story sequence. When the chapter-two ending event fires, it marks the level's
 * guide done and plays the ending dialogue. That is followed by the chapter-three title card and
 * then the next dialogue, each step started by the previous step's completion callback. Once the
 * guide flag is set, later loads skip the whole sequence.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// 第三关剧情化
/// </summary>
public class LevelGuide15 : MonoBehaviour
{
    [Header("跳过剧情完毕检测(用于测试)")]
    public bool jumpGuideCheck = false;

    void Awake()
    {
        // choicedLevelIndex counts from 1 (Loading turns 0 into 1), so level 1 reads levels[0].
        if (jumpGuideCheck || UserManager.Instance.userData.chapters[GameManager.Instance.choicedChapterIndex].levels[GameManager.Instance.choicedLevelIndex - 1].guideComplete)
        {
            return;
        }
        EventCenter.AddListener(EventsType.ShowCha2EndDialogue, ShowCha2EndDialogue);
    }
    /// <summary>
    /// 第二章剧情结束
    /// </summary>
    void ShowCha2EndDialogue()
    {
        // The listener is removed first so the sequence runs once even if the event fires again.
        EventCenter.RemoveListener(EventsType.ShowCha2EndDialogue, ShowCha2EndDialogue);
        UserManager.Instance.userData.chapters[GameManager.Instance.choicedChapterIndex].levels[GameManager.Instance.choicedLevelIndex - 1].guideComplete = true;

        Dialogues.instance.ShowDialogue("2_prologue.end",ShowChapter3Title);
    }
    /// <summary>
    /// 显示第三章标题
    /// </summary>
    void ShowChapter3Title()
    {
        // Uses the fixed chapter index 2, not choicedChapterIndex.
        UserManager.Instance.userData.chapters[2].isCompleted = true;
        IntroductionManager.Instance.ShowIntroduction("Chapter3Title", ShowDialogue1);
    }
    void ShowDialogue1()
    {
        Dialogues.instance.ShowDialogue("2_5.jm1");
    }
}

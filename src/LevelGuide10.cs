/*
 * Plays a chain of scripted steps for the chosen level once, starting when EventCenter raises
 * ShowChapter2Title, and skips it when the level's guideComplete flag or jumpGuideCheck is set.
 * Each step passes the next as its callback: an introduction, a dialogue, unlocking the dragon,
 * two guides with dialogues between them, and finally a listener that shows one more dialogue when
 * its event fires.
 */
using UnityEngine;

public class LevelGuide10 : MonoBehaviour
{
    [Header("跳过剧情完毕检测(用于测试)")]
    public bool jumpGuideCheck;


    private void Awake()
    {
        if (jumpGuideCheck || UserManager.Instance.userData.chapters[GameManager.Instance.choicedChapterIndex].levels[GameManager.Instance.choicedLevelIndex - 1].guideComplete)
        {
            return;
        }
        EventCenter.AddListener(EventsType.ShowChapter2Title, ShowChapter2Title);
    }

    void ShowChapter2Title()
    {
        EventCenter.RemoveListener(EventsType.ShowChapter2Title, ShowChapter2Title);

        // Both flags are written before the chain plays, so a later Awake returns early even if
        // the chain was left unfinished. chapters[1] is a fixed index, not the chosen chapter.
        UserManager.Instance.userData.chapters[1].isCompleted = true;
        UserManager.Instance.userData.chapters[GameManager.Instance.choicedChapterIndex].levels[GameManager.Instance.choicedLevelIndex - 1].guideComplete = true;
        IntroductionManager.Instance.ShowIntroduction("Chapter2Title",ShowDialogue);
    }

    void ShowDialogue()
    {
        Dialogues.instance.ShowDialogue("1_5.huolong",StartDragonGuide);
    }

    void StartDragonGuide()
    {
        MainPanel.instance.UnluckDragon();

        GuideManager.Instance.StartGuide("DragonGuide1", () => {
            // ShowDialogue1 is invoked by name 1 second after DragonGuide1's callback runs.
            Invoke("ShowDialogue1", 1f);
        });
    }

    void ShowDialogue1()
    {
        Dialogues.instance.ShowDialogue("dragon1", UpdateDragonGuide);
    }

    void UpdateDragonGuide()
    {
        GuideManager.Instance.StartGuide("DragonGuide2", ShowDialogue2);
    }

    void ShowDialogue2()
    {
        Dialogues.instance.ShowDialogue("dragon2",()=> {
            // The last listener is added only in dialogue2's callback, and it removes itself on
            // its first call.
            EventCenter.AddListener(EventsType.Show1_5JmDialogue, Show1_5JmDialogue);
        });
    }

    void Show1_5JmDialogue()
    {
        EventCenter.RemoveListener(EventsType.Show1_5JmDialogue, Show1_5JmDialogue);
        Dialogues.instance.ShowDialogue("1_5.jm1",null);
    }
}

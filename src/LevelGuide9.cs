/*
 * Runs in Start, after Awake, and reads MainPanel.instance. It registers the ShowDialogue listener
 * only if a role button named xiaoxing exists, and then shows dialogue 1_4.jm1 once when that
 * event arrives.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// 第6关引导
/// </summary>
public class LevelGuide9 : MonoBehaviour
{
	void Start ()
    {
        for(int i = 0;i < MainPanel.instance.roleBtns.Length;i ++)
        {
            print(MainPanel.instance.roleBtns[i].name);
            if(MainPanel.instance.roleBtns[i].name == "xiaoxing")
            {
                EventCenter.AddListener(EventsType.ShowDialogue, ShowDialogue);
            }
        }
	}

    void ShowDialogue()
    {
        EventCenter.RemoveListener(EventsType.ShowDialogue, ShowDialogue);
        Dialogues.instance.ShowDialogue("1_4.jm1");
    }
}

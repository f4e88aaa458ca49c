/*
 * Plays text introductions and the prologue ending. ShowIntroduction loads a config text file,
 * fades in the background if needed, types the text out, fades it away and then runs the optional
 * callback. ShowPrologueOverPic fades in a picture with music and hides it after 3 s before
 * running its callback.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class IntroductionManager : Helper.MonoSingleton<IntroductionManager>
{
    public Image bg;
    public Text introduction;

    public Image prologueOverPic;

    private string introductionInfo;

    public void ShowIntroduction(string fileName, Action action = null)
    {
        introductionInfo = Helper.ConfigurationReader.GetConfigFile(fileName + ".txt");
        // An empty file shows nothing and runs the callback at once.
        if (introductionInfo == string.Empty)
        {
            if (action != null)
            {
                action();
            }
            return;
        }

        // 只打开一次背景框
        if (!bg.gameObject.activeSelf)
        {
            bg.gameObject.SetActive(true);
            Color c = bg.color;
            c.a = 0;
            bg.color = c;
            bg.DOFade(1, 0.5f);// 淡入
        }

        // Restores full opacity, since a previous run faded the text to zero.
        introduction.color = Color.white;

        // Keeps every segment but the last, each with its newline restored; text ending in a
        // newline splits into its lines plus an empty tail, and only the tail is dropped.
        string[] temp = introductionInfo.Split('\n');
        string content = string.Empty;
        for (int i = 0; i < temp.Length - 1; i++)
        {
            content += temp[i] + '\n';
        }

        // Typing lasts 2 s per split segment after a 1 s delay, so 3 segments take 6 s.
        introduction.DOText(content, temp.Length * 2f).SetDelay(1f).OnComplete(() =>
        {
            // 淡出
            introduction.DOFade(0, 0.5f).OnComplete(() =>
            {
                introduction.text = string.Empty;
                bg.gameObject.SetActive(false);

                if (action != null)
                {
                    action();
                }
            });
        });
    }

    public void OpenIntroductionBg()
    {
        bg.gameObject.SetActive(true);
    }

    public void ShowPrologueOverPic(Action action)
    {
        prologueOverPic.gameObject.SetActive(true);

        GlobalAudioPlayer.PlayMusic("PrologueEnd");

        var temp = prologueOverPic.color;
        temp.a = 0;
        prologueOverPic.color = temp;
        prologueOverPic.DOFade(1, 0.5f);

        StartCoroutine(DelayToInvoke.DelayToInvokeDo(() =>
        {
            prologueOverPic.gameObject.SetActive(false);

            if (action != null)
            {
                action();
            }
        }, 3));
    }
}

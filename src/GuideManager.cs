/*
 * Runs tutorial guides as coroutines. StartGuide stops any run with the same name, copies the
 * steps from the MakeGuide object named after the guide, writes 0 for it in PlayerPrefs and starts
 * DoGuide. DoGuide takes the steps in order, waiting each frame until the step's object is active
 * and then until its Button is clicked. GuideComplete writes 1 and calls the callback.
 * runningGuides maps each name to its coroutine so a restart can stop the old run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Helper;

/// <summary>
/// 新手引导管理：引导的每一步是同名MakeGuide中的一个界面对象，玩家点击该对象的按钮后进入下一步
/// 引导进度保存在以引导名为键的PlayerPrefs中（0 未完成，1 已完成）
/// </summary>
public class GuideManager : MonoSingleton<GuideManager>
{
    //正在进行的引导
    private Dictionary<string, Coroutine> runningGuides = new Dictionary<string, Coroutine>();

    private void Awake()
    {
        // Kept across scene loads, so guide coroutines keep running.
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// 开始引导（不阻塞），完成后调用onComplete
    /// </summary>
    public void StartGuide(string guideName, Action onComplete = null)
    {
        //同名引导重新开始
        Coroutine running;
        if (runningGuides.TryGetValue(guideName, out running))
        {
            if (running != null)
            {
                StopCoroutine(running);
            }
            // After a restart, the stopped run's onComplete never fires.
            runningGuides.Remove(guideName);
        }

        List<GuideUI> steps = GetGuideSteps(guideName);
        // With no steps the guide still counts as done: PlayerPrefs gets 1 and onComplete runs
        // before StartGuide returns.
        if (steps.Count == 0)
        {
            //场景中没有此引导的步骤，直接完成
            GuideComplete(guideName, onComplete);
            return;
        }

        // Written before the first step, so a guide left unfinished reads as incomplete.
        PlayerPrefs.SetInt(guideName, 0);
        runningGuides[guideName] = StartCoroutine(DoGuide(guideName, steps, onComplete));
    }

    /// <summary>
    /// 引导的步骤：物体名为引导名的MakeGuide中的条目
    /// </summary>
    List<GuideUI> GetGuideSteps(string guideName)
    {
        foreach (MakeGuide makeGuide in FindObjectsOfType<MakeGuide>())
        {
            if (makeGuide.gameObject.name == guideName)
            {
                // A copy, so later edits to the MakeGuide list do not reach a running guide; the
                // first object found with that name wins.
                return new List<GuideUI>(makeGuide.guideList);
            }
        }
        return new List<GuideUI>();
    }

    IEnumerator DoGuide(string guideName, List<GuideUI> steps, Action onComplete)
    {
        for (int i = 0; i < steps.Count; i++)
        {
            //等待引导对象出现（界面可能还未打开）
            GameObject target = FindGuideObject(steps[i]);
            // Polls once a frame with no time limit.
            while (target == null)
            {
                yield return null;
                target = FindGuideObject(steps[i]);
            }

            Button button = target.GetComponent<Button>();
            if (button == null)
            {
                Debug.LogWarning("引导" + guideName + "的第" + (i + 1) + "步没有按钮：" + steps[i].hierarchyPath);
                // A step without a Button is skipped after the warning instead of blocking the
                // guide.
                continue;
            }

            //等待玩家点击
            bool clicked = false;
            UnityEngine.Events.UnityAction onClick = null;
            // Declared before it is assigned so the lambda can remove itself on the first click,
            // leaving no listener behind.
            onClick = () =>
            {
                clicked = true;
                button.onClick.RemoveListener(onClick);
            };
            button.onClick.AddListener(onClick);
            while (!clicked)
            {
                yield return null;
            }
        }

        // Removed before GuideComplete, so an onComplete that starts the same guide again finds no
        // old entry.
        runningGuides.Remove(guideName);
        GuideComplete(guideName, onComplete);
    }

    /// <summary>
    /// 引导对象：指定的对象，没有指定时按层级路径查找；未激活时视为还未出现
    /// </summary>
    GameObject FindGuideObject(GuideUI step)
    {
        GameObject target = step.go;
        if (target == null && !string.IsNullOrEmpty(step.hierarchyPath))
        {
            target = GameObject.Find(step.hierarchyPath);
        }
        // An inactive object counts as not yet shown, so the step keeps waiting.
        if (target == null || !target.activeInHierarchy)
        {
            return null;
        }
        return target;
    }

    void GuideComplete(string guideName, Action onComplete)
    {
        PlayerPrefs.SetInt(guideName, 1);
        if (onComplete != null)
        {
            onComplete();
        }
    }
}

/*
 * Loading screen. Start begins an asynchronous load of the scene named after the chosen chapter
 * and level, with activation held back. Update eases a slider and percentage text toward the load
 * progress. Once the slider reaches 1, it counts down a one-second delay, then lets the scene
 * activate and calls GameManager.GameStart.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class Loading : MonoBehaviour
{
    /// <summary>
    /// 进度条
    /// </summary>
    public Slider loadingSlider;

    public Text loadingText;
    /// <summary>
    /// 目标进度条值
    /// </summary>
    float targetValue;
    /// <summary>
    /// 异步场景加载器
    /// </summary>
    AsyncOperation operation;
    /// <summary>
    /// 加载场景速度
    /// </summary>
    float loadingSpeed = 1f;
    /// <summary>
    /// 延时
    /// </summary>
    float delay = 1;
    // Use this for initialization
    void Start()
    {
        loadingSlider.value = 0;
        StartCoroutine(AsyncLoading());
    }

    /// <summary>
    /// 异步加载
    /// </summary>
    /// <returns></returns>
    IEnumerator AsyncLoading()
    {
        LoadSceneMode mode = LoadSceneMode.Single;

        delay = 1;

        // A level index of 0 is treated as 1: for example, chapter 2 with level 0 loads Level2_1.
        if (GameManager.Instance.choicedLevelIndex == 0)
        {
            GameManager.Instance.choicedLevelIndex = 1;
        }
        int chaIndex = GameManager.Instance.choicedChapterIndex;
        int levelIndex = GameManager.Instance.choicedLevelIndex;
        operation = SceneManager.LoadSceneAsync("Level" + chaIndex.ToString() + "_" + levelIndex.ToString(), mode);
        //运行此句代码加载场景自动切换将的失效  
        operation.allowSceneActivation = false;
        // With activation held, progress stops at 0.9 and this wait does not end until Update sets
        // allowSceneActivation.
        yield return operation;
    }

    void Update()
    {
        if(operation == null)
        {
            return;
        }
        targetValue = operation.progress;
        // 0.9 is the highest progress reached while activation is held, so it counts as full to
        // let the slider reach 1.
        if (operation.progress >= 0.9f)
        {
            targetValue = 1.0f;
        }

        if (targetValue != loadingSlider.value)
        {
            // Each frame closes a share of the gap: at 60 fps and speed 1 that is about 1.7% of
            // what remains, so the slider never lands on the target without the snap below.
            loadingSlider.value = Mathf.Lerp(loadingSlider.value, targetValue, Time.deltaTime * loadingSpeed);
            // Snapping within 0.01 lets the slider hit exactly 1, which the countdown below waits
            // for.
            if (Mathf.Abs(loadingSlider.value - targetValue) < 0.01f)
            {
                loadingSlider.value = targetValue;
            }
        }
        // The cast truncates, so a value of 0.999 shows 99%.
        loadingText.text = ((int)(loadingSlider.value * 100)).ToString() + "%";

        if (loadingSlider.value >= 1)
        {
            // After the countdown reaches zero, both calls below repeat every frame until the new
            // scene replaces this one.
            delay -= Time.deltaTime;
            if(delay <= 0)
            {
                operation.allowSceneActivation = true;
                GameManager.Instance.GameStart();
            }
        }
    }

}

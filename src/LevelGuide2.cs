/*
 * Drives the scripted first play of a level. If the guide is already complete or the test flag is
 * set, it shows the normal enemy waves instead of the teaching ones and stops there. Otherwise it
 * waits for two events. ShowEnemys resumes the camera, walks the yite character off to the right
 * and destroys it, and activates the preset enemies. PlayMovie2 plays a video and, in its
 * callback, shows a dialogue and marks the guide complete. Each handler removes its own listener,
 * so it runs at most once.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using DG.Tweening;
using Spine.Unity;
/// <summary>
/// 第一关剧情化
/// </summary>
public class LevelGuide2 : MonoBehaviour
{
    [Header("剧情教学关卡敌人波次")]
    public GameObject teachLevelWaves;
    [Header("正常关卡敌人波次")]
    public GameObject normalLevelWaves;
    public GameObject[] enemys;
    [Header("伊特移动速度")]
    public float yiteMoveSpeed = 5;
    [Header("伊特移动距离")]
    public float yiteMoveDis = 15;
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
        EventCenter.AddListener(EventsType.ShowEnemys, ShowEnemys);
        EventCenter.AddListener(EventsType.PlayMovie2, PlayMovie2);
    }
    /// <summary>
    /// 显示怪物
    /// </summary>
    void ShowEnemys()
    {
        Camera.main.GetComponent<CameraFollow>().ResumeCamera();
        EventCenter.RemoveListener(EventsType.ShowEnemys, ShowEnemys);
        yite.gameObject.SetActive(true);
        yite.transform.eulerAngles = new Vector3(0, 0, 0);
        yite.transform.GetComponent<SkeletonAnimation>().state.SetAnimation(0,"walk",true);
        // Tween time is distance over speed: with the defaults 15 / 5, yite moves 15 units right
        // in 3 seconds.
        yite.transform.DOMoveX(yite.transform.position.x + yiteMoveDis,yiteMoveDis/yiteMoveSpeed).OnComplete(() =>
        {
            // yite is destroyed when the tween completes, so it must not be used after this.
            Destroy(yite);
        });
        for(int i = 0;i < enemys.Length;i++)
        {
            enemys[i].SetActive(true);
        }
    }
    /// <summary>
    /// 开始播放动画2
    /// </summary>
    void PlayMovie2()
    {
        EventCenter.RemoveListener(EventsType.PlayMovie2, PlayMovie2);
        MediaPlayerManager.Instance.PlayVideo("aoteman_movie2", () =>
        {
            Dialogues.instance.ShowDialogue("0_2.dialog2");
            // The guide flag is written inside the video callback, so it is set only when that
            // callback runs.
            UserManager.Instance.userData.chapters[GameManager.Instance.choicedChapterIndex].levels[GameManager.Instance.choicedLevelIndex - 1].guideComplete = true;
        });
    }
}

/*
 * Fourth-level hook. If the guide is unfinished, it waits for one event that resumes the main
 * camera's follow; otherwise it shows the normal enemy waves instead of the teaching ones. This
 * class does not set the guide flag itself.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// 第四关剧情化
/// </summary>
public class LevelGuide6 : MonoBehaviour
{
    [Header("剧情教学关卡敌人波次")]
    public GameObject teachLevelWaves;
    [Header("正常关卡敌人波次")]
    public GameObject normalLevelWaves;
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
        EventCenter.AddListener(EventsType.ResumeCamera, ResumeCamera);
    }
    /// <summary>
    /// 恢复相机
    /// </summary>
    void ResumeCamera()
    {
        // The listener is removed before acting so a repeated event does not resume the camera
        // again.
        EventCenter.RemoveListener(EventsType.ResumeCamera, ResumeCamera);
        Camera.main.GetComponent<CameraFollow>().ResumeCamera();
    }
}

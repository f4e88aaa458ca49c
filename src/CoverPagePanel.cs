/*
 * Cover panel that leaves the UI stack when the start button or joystick button 0 is pressed. On
 * exit it hides itself. If the "Introduction" PlayerPrefs key is absent and jumpTeach is off, it
 * plays the introduction, then a video, then loads the "Loading" scene. Otherwise it pushes the
 * main menu.
 */
using UnityEngine;
using UnityEngine.UI;
using Helper;

public class CoverPagePanel : BasePanel
{
    private CanvasGroup canvasGroup;
    public Button startBtn;

    /// <summary>
    /// 是否直接跳过剧情引导
    /// </summary>
    [Header("是否直接跳过剧情引导")]
    public bool jumpTeach;

    void Start()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        startBtn.onClick.AddListener(EnterGame);
    }

    void Update()
    {
        // Joystick button 0 does the same as the start button.
        if (Input.GetKeyDown(KeyCode.JoystickButton0))
        {
            UIManager.Instance.PopPanel();
        }
    }

    private void EnterGame()
    {
        UIManager.Instance.PopPanel();
    }

    #region BasePanel 方法
    public override void OnEnter()
    {

    }

    public override void OnExit()
    {
        // Alpha 0 and blocksRaycasts false hide the panel and stop it taking input before the
        // object is deactivated.
        canvasGroup.alpha = 0;
        canvasGroup.blocksRaycasts = false;
        gameObject.SetActive(false);

        //首次进入游戏
        if (!PlayerPrefs.HasKey("Introduction") && !jumpTeach)
        {
            IntroductionManager.Instance.ShowIntroduction("Introduction", () =>
            {
                MediaPlayerManager.Instance.PlayVideo("aoteman_movie1", () =>
                {
                    UnityEngine.SceneManagement.SceneManager.LoadScene("Loading");
                });
            });
        }
        //否则进入主菜单
        else
        {
            UIManager.Instance.PushPanel(UIPanelType.MainMenu);
        }
    }
    #endregion
}

/*
 * Pauses the game behind a settings panel with music and sound sliders, the current level and the
 * bonus collected so far. OnEnter sets Time.timeScale to 0 and restores the saved slider values,
 * and the continue, retry and exit handlers each set it back to 1 before leaving. A second page
 * for giving up slides in over the first, and those tweens use SetUpdate(true) so they move while
 * time is stopped. Slider changes go straight to the audio player and to PlayerPrefs under the
 * keys OnEnter reads.
 */
using Helper;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameSettingPanel : BasePanel
{
    public Text levelText;
    public Slider musicVolume;
    public Slider sfxVolume;
    public Transform getBonusSroll;
    public Button giveUpBtn;
    public Button continueBtn1;
    public Button tryAgainBtn;
    public Button exitBtn;

    public Button continueBtn2;
    //panel1, 2 表示左右页面，2为放弃退出panel
    public Transform settingPanel_1;

    public Transform settingPanel_2;

    private CanvasGroup canvasGroup;
    private Coroutine coroutine;

    //初始化设定面板
    private void Start()
    {
        if (canvasGroup == null)
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }

        musicVolume.onValueChanged.AddListener(SetMusicVolume);
        sfxVolume.onValueChanged.AddListener(SetSfxVolume);

        continueBtn1.onClick.AddListener(GameContinue);
        continueBtn2.onClick.AddListener(BackToGameSetting);
        exitBtn.onClick.AddListener(ExitToMenu);
        tryAgainBtn.onClick.AddListener(TryAgain);
        giveUpBtn.onClick.AddListener(GiveUpGame);
    }

    /// <summary>
    /// Undoes GiveUpGame: page one back to x=0, page two out to x=2000, over 0.5 s.
    /// </summary>
    public void BackToGameSetting()
    {
        settingPanel_1.DOLocalMoveX(0f, 0.5f).SetUpdate(true);
        settingPanel_2.DOLocalMoveX(2000f, 0.5f).SetUpdate(true);
    }

    /// <summary>
    /// Page one leaves to x=-2000 as page two comes to x=0 in 0.5 s.
    /// </summary>
    public void GiveUpGame()
    {
        settingPanel_1.DOLocalMoveX(-2000f, 0.5f).SetUpdate(true);
        settingPanel_2.DOLocalMoveX(0f, 0.5f).SetUpdate(true);
    }

    /// <summary>
    /// Calls PopPanel twice, once through OnClosePanel, then marks the game complete, loads the
    /// Loading scene and removes every EventCenter listener.
    /// </summary>
    public void TryAgain()
    {
        Time.timeScale = 1f;
        OnClosePanel();
        UIManager.Instance.PopPanel();
        MonoSingleton<GameManager>.Instance.gameComplete = true;
        SceneManager.LoadScene("Loading");
        EventCenter.RemoveAllListener();
    }

    public void ExitToMenu()
    {
        // Time scale is restored first so the menu does not open paused.
        Time.timeScale = 1f;
        MonoSingleton<GameManager>.Instance.GameComplete();
        OnClosePanel();
        UIManager.Instance.PushPanel(UIPanelType.MainMenu);
        EventCenter.RemoveAllListener();
        MonoSingleton<EnemyWaveSystem>.Instance.ClearEnemys();
    }

    public void GameContinue()
    {
        Time.timeScale = 1f;
        OnClosePanel();
    }

    private void SetMusicVolume(float value)
    {
        GlobalAudioPlayer.audioPlayer.SetMusicVolume(value);
        // This key is the one OnEnter reads back, so the chosen volume is restored each time the
        // panel opens.
        PlayerPrefs.SetFloat("SetMusicVolume", value);
    }

    private void SetSfxVolume(float value)
    {
        GlobalAudioPlayer.audioPlayer.SetSfxVolume(value);
        PlayerPrefs.SetFloat("SetSfxVolume", value);
    }

    public override void OnEnter()
    {
        if (canvasGroup == null)
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }

        canvasGroup.alpha = 1;
        canvasGroup.blocksRaycasts = true;

        Time.timeScale = 0.0f;
        // Removes the first object named Click(Clone) that GameObject.Find returns.
        Destroy(GameObject.Find("Click(Clone)"));
        MonoSingleton<GameManager>.Instance.ShowBonus(getBonusSroll);

        if (GlobalAudioPlayer.audioPlayer.musicSource)
        {
            Debug.Log("GlobalAudioPlayer.audioPlayer.musicSource.volume------------" + GlobalAudioPlayer.audioPlayer.musicSource.volume);
            // Assigning value fires onValueChanged when it differs, which reapplies and saves the
            // volume. With nothing saved the defaults are 0.5 for music and 1 for sound effects.
            // Each slider is restored only when its audio source exists.
            musicVolume.value = PlayerPrefs.GetFloat("SetMusicVolume", 0.5f);
        }
        if (GlobalAudioPlayer.audioPlayer.sfxSource)
        {
            Debug.Log("GlobalAudioPlayer.audioPlayer.sfxSource.volume-----------------+" + GlobalAudioPlayer.audioPlayer.sfxSource.volume);
            sfxVolume.value = PlayerPrefs.GetFloat("SetSfxVolume", 1f);
        }
        // Shows the raw indices joined by a dash, e.g. chapter index 1 and level 3 give 1-3.
        levelText.text = MonoSingleton<GameManager>.Instance.choicedChapterIndex + "-" + MonoSingleton<GameManager>.Instance.choicedLevelIndex;
    }

    private void HideBonus()
    {
        // Destroy is deferred to frame end, so the loop sees a fixed childCount and clears every
        // child.
        for (int i = 0; i < getBonusSroll.childCount; i++)
        {
            Destroy(getBonusSroll.GetChild(i).gameObject);
        }
    }

    public override void OnExit()
    {
        canvasGroup.alpha = 0;
        canvasGroup.blocksRaycasts = false;
        HideBonus();
    }

    public void OnClosePanel()
    {
        UIManager.Instance.PopPanel();
    }

    public override void ProcessAllBtnEvents()
    {
        base.ProcessAllBtnEvents();
    }


    private IEnumerator SetPanelActiveIdx()
    {
        yield return new WaitForSeconds(0.5f);
        GameObject _objset = GetCurPanel(UIPanelType.GameSettingPanel).gameObject;
    }

    public BasePanel GetCurPanel(UIPanelType panelType)
    {
        return UIManager.Instance.GetPanel(panelType);
    }

    public BasePanel GetCurPanel(string panelTypeString)
    {
        // Enum.Parse is case-sensitive here and throws ArgumentException when the string names no
        // UIPanelType member.
        UIPanelType panelType = (UIPanelType)System.Enum.Parse(typeof(UIPanelType), panelTypeString);

        return UIManager.Instance.GetPanel(panelType);
    }
}

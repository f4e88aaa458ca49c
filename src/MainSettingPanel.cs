/*
 * Settings panel with music and sound-effect volume sliders plus quit and continue buttons. Awake
 * finds the two buttons by fixed child paths, and Start wires them and the sliders. OnEnter copies
 * the current audio source volumes into the sliders. Each slider change goes to the global audio
 * player and is saved to PlayerPrefs. Continue pops this panel, and quit asks for confirmation
 * first.
 */
using UnityEngine;
using UnityEngine.UI;
public class MainSettingPanel : BasePanel
{
    private CanvasGroup canvasGroup;

    private Button exitBtn;  //退出游戏按钮
    private Button continueBtn;  //返回继续游戏按钮

    public Slider musicVolume, sfxVolume;    //音乐大小滑动条
    private void Awake()
    {
        // Find returns null if a path under BG/Fream is missing, and the GetComponent call then
        // throws.
        exitBtn = transform.Find("BG/Fream/ExitBtn").GetComponent<Button>();
        continueBtn = transform.Find("BG/Fream/ContinueBtn").GetComponent<Button>();
    }
    void Start()
    {
        if (canvasGroup == null)
            canvasGroup = GetComponent<CanvasGroup>();
        exitBtn.onClick.AddListener(() =>
        {
            // Application.Quit is the confirm callback, so the game quits only if the player
            // accepts the tip.
            Helper.MonoSingleton<TipManager>.Instance.ShowTip("确认退出游戏？", Application.Quit, TextAnchor.MiddleCenter, "提示");
        });

        continueBtn.onClick.AddListener(() =>
        {
            OnClosePanel();
        });
        musicVolume.onValueChanged.AddListener(SetMusicVolume);
        sfxVolume.onValueChanged.AddListener(SetSfxVolume);
    }

    /// <summary>
    /// 获取当前面板
    /// </summary>
    /// <param name="panelTypeString"></param>
    /// <returns></returns>
    public BasePanel GetCurPanel(string panelTypeString)
    {
        UIPanelType _panelType = (UIPanelType)System.Enum.Parse(typeof(UIPanelType), panelTypeString);  //字符串转换成UIpanelType
        return UIManager.Instance.GetPanel(_panelType);
    }
    /// <summary>
    /// 获取当前面板
    /// </summary>
    /// <param name="panelType"></param>
    /// <returns></returns>
    public BasePanel GetCurPanel(UIPanelType panelType)
    {

        return UIManager.Instance.GetPanel(panelType);
    }

    public override void ProcessAllBtnEvents()
    {
        base.ProcessAllBtnEvents();
    }
    System.Collections.IEnumerator SetPanelActiveIdx()
    {

        yield return new WaitForSeconds(0.5f);
        GameObject _objset = GetCurPanel(UIPanelType.MainMenu).gameObject;
    }
    private void SetMusicVolume(float value)
    {
        GlobalAudioPlayer.audioPlayer.SetMusicVolume(value);
        Debug.Log("SetMusicVolumevalue---------" + value);
        // The music value is saved under the key SetMusicVolume; the sound-effect handler uses
        // SetSfxVolume.
        PlayerPrefs.SetFloat("SetMusicVolume", value);
    }

    private void SetSfxVolume(float value)
    {
        GlobalAudioPlayer.audioPlayer.SetSfxVolume(value);
        Debug.Log("SetSfxVolumevalue---------" + value);
        PlayerPrefs.SetFloat("SetSfxVolume", value);
    }
    /// <summary>
    /// 面板进入时执行
    /// </summary>
    public override void OnEnter()
    {
        // The null check covers OnEnter running before Start has cached the CanvasGroup.
        if (canvasGroup == null)
            canvasGroup = GetComponent<CanvasGroup>();
        canvasGroup.alpha = 1;
        canvasGroup.blocksRaycasts = true;
        Debug.Log("GlobalAudioPlayer.audioPlayer.musicSource.volume---------" + GlobalAudioPlayer.audioPlayer.musicSource.volume);
        Debug.Log("GlobalAudioPlayer.audioPlayer.sfxSource.volume----------------" + GlobalAudioPlayer.audioPlayer.sfxSource.volume);
        // Setting a slider value fires onValueChanged when the value differs, so the handlers
        // write the same volume back and save it to PlayerPrefs.
        musicVolume.value = GlobalAudioPlayer.audioPlayer.musicSource.volume;
        sfxVolume.value = GlobalAudioPlayer.audioPlayer.sfxSource.volume;
    }
    /// <summary>
    /// 离开面板时执行
    /// </summary>
    public override void OnExit()
    {
        canvasGroup.alpha = 0;
        canvasGroup.blocksRaycasts = false;
    }

    public void OnClosePanel()
    {

        UIManager.Instance.PopPanel();
    }
}

/*
 * Provides a registration panel that checks three input fields, closes itself through UIManager
 * and logs the parsed account number with the password masked; OnEnter and OnExit show and hide it
 * through the CanvasGroup.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 角色注册面板
/// </summary>
public class RegesterUI : BasePanel
{
    CanvasGroup canvasGroup;
    //返回按钮
    public Button returnBtn;
    //注册按钮
    public Button regesterBtn;

    public InputField idInputField;
    public InputField passwordInputField;
    public InputField confirmPsdInputField;

    private void Start()
    {
        canvasGroup = GetComponent<CanvasGroup>();

        //返回按钮监听，销毁此面板
        returnBtn.onClick.AddListener(ClosePanel);

        //注册按钮监听，注册账号密码并卸载面板
        regesterBtn.onClick.AddListener(Regester);
    }

    private void Regester()
    {
        // If any one field is empty, a tip is shown and the method stops before the panel closes.
        if (string.IsNullOrEmpty(idInputField.text) || string.IsNullOrEmpty(passwordInputField.text) || string.IsNullOrEmpty(confirmPsdInputField.text))
        {
            TipManager.Instance.ShowTip("账号或密码不能为空！");
            return;
        }

        ClosePanel();
        int id = 0;
        // TryParse leaves 0 when the text is not an integer or overflows int, so such input logs
        // account 0.
        int.TryParse(idInputField.text, out id);
        int password = 0;
        int.TryParse(passwordInputField.text, out password);
        print("账号：" + id + ",密码" + "******");
    }

    public override void OnEnter()
    {
        if (canvasGroup == null)
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }

        canvasGroup.alpha = 1;
        canvasGroup.blocksRaycasts = true;
    }

    private void ClosePanel()
    {
        UIManager.Instance.PopPanel();
    }

    public override void OnExit()
    {
        canvasGroup.alpha = 0;
        canvasGroup.blocksRaycasts = false;
    }

}

/*
 * Login panel that works on a panel stack. Start wires the exit, register and login buttons, and
 * OnEnter and OnExit show or hide the panel through its CanvasGroup. Exit and login both pop this
 * panel before pushing the next one, while register pushes on top of it. Login moves on to the
 * cover page only after checking that both fields are non-empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoginUI : BasePanel
{
    private CanvasGroup canvasGroup;
    public Button exitGameBtn;
    public Button regesterBtn;
    public Button loginBtn;
    public InputField idInputField,passwordInputField;
    // Start is called before the first frame update
    void Start()
    {
    
        canvasGroup = GetComponent<CanvasGroup>();
        exitGameBtn.onClick.AddListener(ExitGameUI);
        regesterBtn.onClick.AddListener(OpenRegeterUI);
        loginBtn.onClick.AddListener(EnterGame);

    }

    private void ExitGameUI()
    {
        ClosePanel();
        UIManager.Instance.PushPanel(UIPanelType.LoginCoverUI);
    }
    private void OpenRegeterUI()
    {
      
        UIManager.Instance.PushPanel(UIPanelType.RegesterUI);
    }
    private void EnterGame()
    {
        if (string.IsNullOrEmpty(idInputField.text) || string.IsNullOrEmpty(passwordInputField.text))
        {
            Helper.MonoSingleton<TipManager>.Instance.ShowTip("账号或密码不能为空！", null,TextAnchor.MiddleCenter,"提示");
            return;
        }
        int id = 0;
        int password = 0;
        int.TryParse(idInputField.text, out id);
        int.TryParse(passwordInputField.text, out password);
        // Popping first replaces this panel on the stack instead of leaving it under the cover
        // page.
        ClosePanel();
        UIManager.Instance.PushPanel(UIPanelType.CoverPagePanel);
    }
    public override void OnEnter()
    {
        // The null check covers OnEnter being called before Start has cached the CanvasGroup.
        if (canvasGroup == null)
            canvasGroup = GetComponent<CanvasGroup>();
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

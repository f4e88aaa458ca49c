/*
 * Panel stack for the UI. The lazily created instance loads the panel table from Resources and
 * finds or makes the canvas. GetPanel instantiates each panel prefab once under that canvas and
 * caches it. PushPanel and PopPanel pause and resume panels around the stack top. Instance is
 * rebuilt once the canvas has been destroyed, which drops every cached panel and the stack.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// UI管理类：用栈管理所有面板的入栈（显示）和出栈（关闭），面板每种类型只创建一次
/// </summary>
public class UIManager
{
    // 唯一实例
    private static UIManager instance;
    public static UIManager Instance
    {
        get
        {
            // 画布随根节点一起被销毁后（游戏重新开始），旧的面板都已不在，重新建立
            if (instance == null || instance.canvas == null)
            {
                // A new instance parses the table again and starts with empty caches and an empty
                // stack.
                instance = new UIManager();
            }
            return instance;
        }
    }

    // 面板表中的文件（Resources 下，不带扩展名）
    private const string panelTablePath = "UIPanelType";

    private GameObject canvas;                                                                   // 所有面板的父物体
    private Dictionary<UIPanelType, string> panelPathDict = new Dictionary<UIPanelType, string>();  // 面板类型 -> 预制体路径
    private Dictionary<UIPanelType, BasePanel> panelDict = new Dictionary<UIPanelType, BasePanel>(); // 已创建的面板
    private Stack<BasePanel> panelStack = new Stack<BasePanel>();                                 // 当前显示的面板

    /// <summary>
    /// The table is parsed before the canvas is found; both happen once per instance.
    /// </summary>
    private UIManager()
    {
        ParseUIPanelTypeJson();
        canvas = GetCanvas();
    }

    /// <summary>
    /// 入栈：暂停栈顶面板，显示新面板（OnEnter 在返回前执行完）
    /// </summary>
    public void PushPanel(UIPanelType panelType)
    {
        // 暂停当前栈顶面板
        if (panelStack.Count > 0)
        {
            // The old top's OnPause runs before the new panel's OnEnter.
            panelStack.Peek().OnPause();
        }

        BasePanel panel = GetPanel(panelType);
        if (panel == null) return;

        // Pushed only after OnEnter returns, so a panel pushed from inside OnEnter ends up below
        // this one.
        panel.gameObject.SetActive(true);
        panel.OnEnter();
        panelStack.Push(panel);
    }

    /// <summary>
    /// 出栈：关闭栈顶面板，继续下面的面板
    /// </summary>
    public void PopPanel()
    {
        if (panelStack.Count <= 0) return;

        // 先出栈再退出：有的面板在 OnExit 里又入栈了别的面板（如封面进入主菜单）
        BasePanel topPanel = panelStack.Pop();
        BasePanel nextPanel = panelStack.Count > 0 ? panelStack.Peek() : null;
        // Example: with stack [Menu, Cover], Cover is popped and nextPanel is Menu; if
        // Cover.OnExit pushes Settings, that push pauses Menu, the Peek check fails, and Menu is
        // not resumed.
        topPanel.OnExit();

        // OnExit 之后它仍在栈顶才继续，否则它已被新入栈的面板暂停
        if (nextPanel != null && panelStack.Count > 0 && panelStack.Peek() == nextPanel)
        {
            nextPanel.OnResume();
        }
    }

    /// <summary>
    /// 根据类型得到面板，没有就创建
    /// </summary>
    public BasePanel GetPanel(UIPanelType panelType)
    {
        // A cached panel is returned without loading the prefab.
        BasePanel panel = panelDict.TryGet(panelType);
        if (panel != null) return panel;

        string path = panelPathDict.TryGet(panelType);
        if (string.IsNullOrEmpty(path))
        {
            Debug.LogError("面板表中没有面板[" + panelType + "]的路径");
            return null;
        }

        // 不同类型指向同一预制体时（MainMenu 与 MainPanel）共用一个面板
        foreach (var pair in panelDict)
        {
            // A type whose path matches an already created panel's path is mapped to that panel,
            // so both keys share one object.
            if (pair.Value != null && panelPathDict.TryGet(pair.Key) == path)
            {
                panelDict[panelType] = pair.Value;
                return pair.Value;
            }
        }

        // SetParent with false keeps the prefab's local layout relative to the canvas.
        GameObject panelGo = GameObject.Instantiate(Resources.Load<GameObject>(path));
        panelGo.transform.SetParent(canvas.transform, false);
        panel = panelGo.GetComponent<BasePanel>();
        // Nothing is cached when the prefab has no BasePanel.
        if (panel == null)
        {
            Debug.LogError("面板[" + path + "]上没有 BasePanel 脚本");
            return null;
        }
        panelDict[panelType] = panel;
        return panel;
    }

    /// <summary>
    /// 读取面板表（json），得到每种面板的预制体路径
    /// </summary>
    private void ParseUIPanelTypeJson()
    {
        TextAsset ta = Resources.Load<TextAsset>(panelTablePath);
        // Each entry's name string becomes panelType before it is mapped; a later entry with the
        // same type overwrites the earlier path.
        List<UIPanelInfo> infoList = JsonMapper.ToObject<List<UIPanelInfo>>(ta.text);
        foreach (UIPanelInfo info in infoList)
        {
            info.OnAfterDeserialize();   // 把面板名称字符串转换成枚举
            panelPathDict[info.panelType] = info.path;
        }
    }

    /// <summary>
    /// 面板的画布放在游戏根节点下，随根节点跨场景保留
    /// </summary>
    private GameObject GetCanvas()
    {
        // An existing child named Canvas under GameRoot is reused; otherwise a bare one is created
        // there.
        if (GameRoot.Instance != null)
        {
            Transform canvasTF = GameRoot.Instance.transform.Find("Canvas");
            if (canvasTF != null) return canvasTF.gameObject;

            GameObject canvasGo = new GameObject("Canvas");
            canvasGo.transform.SetParent(GameRoot.Instance.transform, false);
            return canvasGo;
        }

        // 没有根节点时画布自己跨场景保留
        GameObject rootCanvas = new GameObject("Canvas");
        Object.DontDestroyOnLoad(rootCanvas);
        return rootCanvas;
    }
}

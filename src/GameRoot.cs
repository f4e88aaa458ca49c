/*
 * Keeps one root object alive across scene loads and, on Start, opens the cover page, or the main
 * panel when showLoginCover is off.
 */
using UnityEngine;

/// <summary>
/// 游戏根节点，整个游戏唯一
/// </summary>
public class GameRoot : MonoBehaviour
{

    // 唯一实例
    public static GameRoot Instance;
    // 是否显示封面
    public bool showLoginCover = true;

    private void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }
    private void Start()
    { 
        

        // 入栈操作
        UIManager.Instance.PushPanel(showLoginCover ? UIPanelType.CoverPagePanel : UIPanelType.MainPanel);
    }

}

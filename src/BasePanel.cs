using UnityEngine;

/// <summary>
/// 面板基类，所有面板都需要继承此类
/// </summary>
public class BasePanel : KeyDownTest
{
    // 进入状态 
    public virtual void OnEnter() { }
    // 暂停
    public virtual void OnPause() { }
    // 继续
    public virtual void OnResume() { }
    // 退出
    public virtual void OnExit() { }
}

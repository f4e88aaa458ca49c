/*
 * Listens for confirm key presses on a UI panel and passes them to ProcessAllBtnEvents, which
 * subclasses override. OnEnable calls EnableFunc to reset the selected button and mark a panel
 * active, and Update does nothing until that has happened. AddBtns appends objects to list_allObj.
 */
using Game;
using System.Collections.Generic;
using UnityEngine;

public class KeyDownTest : MonoBehaviour
{
    private GameObject[] button;        //按钮
    public List<GameObject> list_allObj;
    public GameObject curCursor;            //当前左侧游标 
    private int _curBtnIdx;             //选中的按钮Idx
    private int _curActiveIdx = -1;         //当前面板的Idx 默认没有面板 -1
    /// <summary>
    /// 界面开启时
    /// </summary>
    public virtual void OnEnable()
    {
        EnableFunc();
    }

    public void EnableFunc()
    {
        _curBtnIdx = 0;
        // Setting the panel index to 1 stops Update from returning early once the object is
        // enabled.
        _curActiveIdx = 1;
    }

    public void AddBtns(GameObject _obj)
    {
        list_allObj.Add(_obj);
    }

    /// <summary>
    /// 处理回车事件 子类重写 
    /// </summary> 
    public virtual void ProcessAllBtnEvents()
    { 
    }
   
    /// <summary>
    /// 用于选中按钮后，使用快捷键进入
    /// </summary>
    void Update()
    {
        // -1 means no panel is active, so confirm keys are ignored until EnableFunc runs.
        if (_curActiveIdx == -1)
            return;
        // Any of the four confirm keys calls ProcessAllBtnEvents, which does nothing unless a
        // subclass overrides it.
        if (Input.GetKeyDown(KeyCode.JoystickButton0) || Input.GetKeyDown(KeyCode.Joystick1Button0) || Input.GetKeyDown((KeyCode)10) || Input.GetKeyDown(KeyCode.Return))
        {
            Debug.Log("Input.GetKeyDown(KeyCode.Space)Input.GetKeyDown(KeyCode.Space)");
            ProcessAllBtnEvents();
        } 

        if (Input.GetKeyDown(KeyCode.Escape) && button != null)
        {
            for (int i = 0; i < button.Length; i++)
            {
            }
        }
        //键盘或摇杆左方向键
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
        }
        //键盘或摇杆上方向键
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
        }
        //键盘或摇杆右方向键
        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
        }
        //键盘或摇杆下方向键
        if (Input.GetKeyDown(KeyCode.DownArrow))
        {
        }
    }
}

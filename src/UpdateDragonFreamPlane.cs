/*
 * KeyDownTest subclass for the fire-dragon item popup that holds a FieryDragonPanel reference. Its
 * button handling is empty. It fetches panels from UIManager by UIPanelType or by a name string
 * parsed with Enum.Parse, which throws for an unknown name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 捷达道具界面
/// </summary>
public class UpdateDragonFreamPlane : KeyDownTest
{
    //道具弹窗界面脚本结构体
    public FieryDragonPanel fierydragonpanel;

	// Use this for initialization
	public UpdateDragonFreamPlane()
	{
	}

    public override void ProcessAllBtnEvents()
    {
    }

    private IEnumerator SetPanelActiveIdx()
    {
        yield return new WaitForSeconds(0.5f);
        GameObject _objset = (GetCurPanel(UIPanelType.FieryDragonPanel)).gameObject;
    }
    public BasePanel GetCurPanel(UIPanelType panelType)
    {
        return UIManager.Instance.GetPanel(panelType);
    }

    public BasePanel GetCurPanel(string panelTypeString)
    {
        UIPanelType panelType = (UIPanelType)Enum.Parse(typeof(UIPanelType), panelTypeString);
        return UIManager.Instance.GetPanel(panelType);
    }
}

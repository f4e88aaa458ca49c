/*
 * Settings-screen variant of KeyDownTest. Its button handling and OnEnable overrides are empty and
 * do not call base, so no base-class work in either runs here. Panels are fetched from UIManager
 * by UIPanelType or by a name parsed into it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class GameSettingPlane2 : KeyDownTest
{

	public GameSettingPanel gamesettingpanel;

	public GameSettingPlane2()
	{
	}

    public override void ProcessAllBtnEvents()
    {
    }
    private IEnumerator SetPanelActiveIdx()
	{
		yield return new WaitForSeconds(0.5f);
		GameObject _objset = (GetCurPanel(UIPanelType.GamingPanel)).gameObject;
	}

    public override void OnEnable()
	{
	}

	public BasePanel GetCurPanel(UIPanelType panelType)
	{
		return UIManager.Instance.GetPanel(panelType);
	}

	public BasePanel GetCurPanel(string panelTypeString)
	{
		// Throws for a string that is not exactly a UIPanelType member name.
		UIPanelType panelType = (UIPanelType)Enum.Parse(typeof(UIPanelType), panelTypeString);
		return UIManager.Instance.GetPanel(panelType);
	}
}

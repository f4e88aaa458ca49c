/*
 * Settings-screen subclass of KeyDownTest with empty button handling. It looks up UI panels
 * through UIManager, either by UIPanelType or by that enum's member name given as a string.
 */
using System;
using System.Collections;
using UnityEngine;

public class GameSettingPlane1 : KeyDownTest
{
	public GameSettingPanel gamesettingpanel;

	public GameSettingPlane1()
	{
	}

    public override void ProcessAllBtnEvents()
    {
    }

    /// <summary>
    /// Runs the game at normal speed for half a second, then freezes it again. WaitForSeconds
    /// counts scaled time, so timeScale must be 1 for the wait to end.
    /// </summary>
    private IEnumerator SetPanel2ActiveIdx()
	{
		Time.timeScale = 1;
		yield return new WaitForSeconds(0.5f);
		Time.timeScale = 0;
	}

	private IEnumerator SetPanelActiveIdx()
	{
		yield return new WaitForSeconds(0.5f);
		GameObject _objset = (GetCurPanel(UIPanelType.GamingPanel)).gameObject;
	}
	public BasePanel GetCurPanel(UIPanelType panelType)
	{
		return UIManager.Instance.GetPanel(panelType);
	}

	public BasePanel GetCurPanel(string panelTypeString)
	{
		// Enum.Parse is case-sensitive and throws if the string names no UIPanelType member.
		UIPanelType panelType = (UIPanelType)Enum.Parse(typeof(UIPanelType), panelTypeString);
		return UIManager.Instance.GetPanel(panelType);
	}
}

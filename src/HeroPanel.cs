/*
 * Hero-screen subclass of KeyDownTest that keeps a MainPanel reference and leaves button
 * processing empty. It fetches panels from UIManager by UIPanelType or by a string parsed into
 * that enum.
 */
using UnityEngine;
using System;
using System.Collections;

public class HeroPanel : KeyDownTest
{
    public MainPanel mainPanel;
	// Use this for initialization
	public HeroPanel()
    {
	}

    public override void ProcessAllBtnEvents()
    {
    }
    private IEnumerator SetPanelActiveIdx()
    {
        yield return new WaitForSeconds(0.5f);
        GameObject _objset = (GetCurPanel(UIPanelType.MainMenu)).gameObject;
    }
    public BasePanel GetCurPanel(UIPanelType panelType)
    {
        return UIManager.Instance.GetPanel(panelType);
    }

    public BasePanel GetCurPanel(string panelTypeString)
    {
        // Enum.Parse throws on an unknown or differently cased name.
        UIPanelType panelType = (UIPanelType)Enum.Parse(typeof(UIPanelType), panelTypeString);
        return UIManager.Instance.GetPanel(panelType);
    }
}

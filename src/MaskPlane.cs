/*
 * KeyDownTest subclass whose button handling just runs the base version. It adds UIManager panel
 * lookups by UIPanelType or by a name parsed into that enum.
 */
using System;
using System.Collections;
using UnityEngine;

public class  MaskPlane : KeyDownTest
{
	public MaskPlane()
    {
    }

    public override void ProcessAllBtnEvents()
    {
        // Calls base, unlike the other panels here, whose overrides are empty.
        base.ProcessAllBtnEvents();
    }

    private IEnumerator SetPanelActiveIdx()
    {
        yield return new WaitForSeconds(0.5f);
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

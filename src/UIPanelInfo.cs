/*
 * Panel entry read through Unity serialization: after deserializing, the stored type name is
 * parsed into the panelType enum.
 */
using System;
using UnityEngine;

/// <summary>
/// 面板数据信息类，根据类型区分每个子面板
/// </summary>
[Serializable]
public class UIPanelInfo : ISerializationCallbackReceiver
{
    [NonSerialized] public UIPanelType panelType; // 面板类型
    public string panelTypeString; // 存储面板名称
    public string path; // 存储路径

    public void OnAfterDeserialize()
    {
        // A name that matches no UIPanelType makes Enum.Parse throw.
        UIPanelType type = (UIPanelType)Enum.Parse(typeof(UIPanelType), panelTypeString);
        this.panelType = type;
    }

    public void OnBeforeSerialize()
    {
    }
}

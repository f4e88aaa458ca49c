/*
 * Keeps an Inspector-editable list of entries, each pairing a scene object with a hierarchy path
 * string.
 */
using Helper;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Highlighters;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using DG.Tweening;

[System.Serializable]
public class GuideUI
{
    public GameObject go;
    /// <summary>
    /// Stored as a plain string next to go; nothing here checks that it matches where the object
    /// actually sits.
    /// </summary>
    public string hierarchyPath;

    public GuideUI(GameObject go, string hierarchyPath)
    {
        this.go = go;
        this.hierarchyPath = hierarchyPath;
    }
}

public class MakeGuide : MonoBehaviour
{
    public List<GuideUI> guideList = new List<GuideUI>();
}

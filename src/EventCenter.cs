/*
 * Static event hub with two tables of multicast Action delegates, one keyed by EventsType and one
 * by string label. AddListener combines a callback into its entry, and RemoveListener subtracts it
 * and drops the key once the entry is empty. Broadcast invokes whatever is stored and does nothing
 * for an unknown key. RemoveAllListener clears only the EventsType table.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 事件中心：按事件类型或字符串（任务、提示的标签）注册、移除、广播无参事件
/// </summary>
public static class EventCenter
{
    private static Dictionary<EventsType, Action> eventTable = new Dictionary<EventsType, Action>();
    private static Dictionary<string, Action> labelTable = new Dictionary<string, Action>();

    public static void AddListener(EventsType eventType, Action callBack)
    {
        eventTable.TryGetValue(eventType, out Action current);
        // TryGetValue leaves current null for a new key, and null + callBack is just callBack;
        // adding the same callback twice makes it run twice per broadcast.
        eventTable[eventType] = current + callBack;
    }
    public static void AddListener(string label, Action callBack)
    {
        labelTable.TryGetValue(label, out Action current);
        labelTable[label] = current + callBack;
    }
    public static void RemoveListener(EventsType eventType, Action callBack)
    {
        if (!eventTable.TryGetValue(eventType, out Action current)) return;
        // Subtraction removes the last matching occurrence; subtracting a callback that is not
        // present leaves current unchanged.
        current -= callBack;
        // 最后一个监听移除后，事件类型也移除
        if (current == null) eventTable.Remove(eventType);
        else eventTable[eventType] = current;
    }
    public static void RemoveListener(string label, Action callBack)
    {
        if (!labelTable.TryGetValue(label, out Action current)) return;
        current -= callBack;
        if (current == null) labelTable.Remove(label);
        else labelTable[label] = current;
    }
    public static bool HasEventsType(EventsType eventType)
    {
        // True only while at least one listener remains, because emptied entries are removed.
        return eventTable.ContainsKey(eventType);
    }
    public static void Broadcast(EventsType eventType)
    {
        // Listeners run synchronously in the order added, and an exception in one stops the rest.
        if (eventTable.TryGetValue(eventType, out Action callBack)) callBack();
    }
    public static void Broadcast(string label)
    {
        if (labelTable.TryGetValue(label, out Action callBack)) callBack();
    }
    /// <summary>
    /// 离开关卡时移除按事件类型注册的监听；任务、提示的标签监听整局有效，保留
    /// </summary>
    public static void RemoveAllListener()
    {
        eventTable.Clear();
    }
}

public enum EventsType
{
    StartGuide1,
    StartGuide2,
    DoShakeScreen,
    ShowPrologueOver,
    PlayMovie2,
    PlayMovie4,
    UnluckHeros,
    ShowDialogue,
    ShowChapter2Title,
    ShowCha2EndDialogue,
    Show1_5JmDialogue,
    PlayDialogue04jm2,
    ShowEnemys,
    ShowGuide3_1,
    ShowGuide4,
    HideControl,
    ShowBossAni,
    TakeOnBossAi,
    ShowOtherHeros,
    HideOtherHeros,
    ResumeCamera,
}

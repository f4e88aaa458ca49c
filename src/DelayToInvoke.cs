/*
 * Coroutine helper that waits the given number of seconds, then runs the action once.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 延时调用：配合 StartCoroutine 使用
/// </summary>
public static class DelayToInvoke
{
    public static IEnumerator DelayToInvokeDo(Action action, float delaySeconds)
    {
        yield return new WaitForSeconds(delaySeconds);
        action();
    }
}

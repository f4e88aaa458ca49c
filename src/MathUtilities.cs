using UnityEngine;

/// <summary>
/// 数学工具
/// </summary>
public static class MathUtilities
{
    /// <summary>
    /// 正弦插值：开始快、结束慢
    /// </summary>
    public static float Sinerp(float start, float end, float value)
    {
        return Mathf.Lerp(start, end, Mathf.Sin(value * Mathf.PI * 0.5f));
    }
}

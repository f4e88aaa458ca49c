/// <summary>
/// 安卓签名校验用的 SHA1 工具
/// </summary>
public static class Sha1Utils
{
    /// <summary>
    /// 安卓端给出的签名指纹是隐藏过的，这里不做解码：原样返回传入的字符串
    /// </summary>
    public static string decode(string value)
    {
        return value;
    }
}

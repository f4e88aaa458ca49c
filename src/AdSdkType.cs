// MainPanel 写作 CytarenSDK.AdSdkType，其余脚本直接写 AdSdkType：全局引入该命名空间，两种写法是同一个枚举
global using CytarenSDK;

namespace CytarenSDK
{
    /// <summary>
    /// 广告 SDK 渠道，名称与安卓端返回的渠道字符串一致（Enum.Parse）
    /// </summary>
    public enum AdSdkType
    {
        ERSANSAN,
        MGC,
        MOMOYU,
        VIVO,
        PANGOLIN,
        HUAWEI,
        OPPO,
    }
}

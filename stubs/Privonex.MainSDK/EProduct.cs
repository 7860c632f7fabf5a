// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK
{
    /// <summary>
    /// 产品（值即产品编号）
    /// </summary>
    public enum EProduct
    {
        Unkown,
        Editor,
        WSEditor,
        QH360API_OLD,
        QH360Report,
        QH360Assistant,
        Bidding,
        AppMarket,
        EditorDianjing,
        EditorBrower,
        EditorPPTV,
        EditorShenMa,
        EditorBaidu,
        EditorTencent,
        EditorWeixin,
        EditorFirefox,
        EditorChrome,
        EditorIE11,
        EditorIE9,
        EditorIE8,
        EditorSogouM,
        EditorMSEdge,
        EditorQ1,
        EditorQ1M,
        EditorASMilkM,
        EditorWZTencentM,
        EditorWZHuyaM,
        EditorOpera,
        EditorSogou,
        EditorSafari,
        EditorUCM,
        EditorQQM
    }
}

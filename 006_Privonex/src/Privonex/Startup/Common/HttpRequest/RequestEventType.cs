namespace Privonex.Startup.Common.HttpRequest
{
    public class RequestEventType
    {
        /// <summary>
        /// 请求阶段
        /// </summary>
        public enum HandlerStage
        {
            /// <summary>
            /// 开始请求
            /// </summary>
            Begin,
            /// <summary>
            /// 接收数据
            /// </summary>
            Receive,
            /// <summary>
            /// 请求取消
            /// </summary>
            Abort,
            /// <summary>
            /// 接收完成
            /// </summary>
            End,
            /// <summary>
            /// 请求出错
            /// </summary>
            Error
        }
    }
}

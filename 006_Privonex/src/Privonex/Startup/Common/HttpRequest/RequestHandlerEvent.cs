using System;
namespace Privonex.Startup.Common.HttpRequest
{
    public class RequestHandlerEvent : EventArgs
    {
        private string requestUrl;

        internal string RequestUrl
        {
            get { return requestUrl; }
            set { requestUrl = value; }
        }


        private long contentLength;

        internal long ContentLength
        {
            get { return contentLength; }
            set { contentLength = value; }
        }

        private long bytesRead;
        internal long BytesRead
        {
            get { return bytesRead; }
            set { bytesRead = value; }
        }

        private RequestEventType.HandlerStage stage;


        internal RequestEventType.HandlerStage Stage
        {
            get { return stage; }
            set { stage = value; }
        }

        private Byte[] buffer;

        internal byte[] Buffer
        {
            get { return buffer; }
            set { buffer = value; }
        }

        private int offset;
        internal int Offset
        {
            set { offset = value; }
            get { return offset; }
        }

    }
}

/*
 * Captures a web response body while CEF streams it. Each chunk Filter receives is copied
 * unchanged to dataOut, so the page still gets it, and is also appended to the stream passed to
 * the constructor. InitFilter runs first, then Filter is called chunk by chunk.
 */
using Calabash.Common;
using System;
using System.IO;
using Xilium.CefGlue;

namespace RENTEVIA.Services
{


    /// <summary>
    /// 快手过滤器（用于快手: 获取响应内容）
    /// </summary>
    [Inject(LifetimeType.InstancePerDependency)]
    class KuaishouCefResponseFilter : CefResponseFilter, Abstract.IRecordCefResponseFilter
    {
        /// <summary>
        /// 响应的Content
        /// </summary>
        private Stream responseStream;

        /// <summary>
        /// The as-cast yields null when the supplied stream is not a MemoryStream.
        /// </summary>
        public MemoryStream ResponseStream => responseStream as MemoryStream;

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="stream"></param>
        public KuaishouCefResponseFilter(Stream stream)
        {
            responseStream = stream;
        }

        protected override bool InitFilter()
        {
            // A null or read-only stream makes InitFilter return false, so nothing is ever written
            // to it.
            return responseStream != null && responseStream.CanWrite;
        }

        protected override CefResponseFilterStatus Filter(UnmanagedMemoryStream dataIn, long dataInSize, out long dataInRead, UnmanagedMemoryStream dataOut, long dataOutSize, out long dataOutWritten)
        {
            if (dataIn == null)
            {
                dataInRead = 0;
                dataOutWritten = 0;
                return CefResponseFilterStatus.Done;
            }

            // The copy is capped by dataOutSize so it never overruns the output buffer; for
            // example, 100 bytes in with 64 bytes of room copies 64.
            dataInRead = Math.Min(dataInSize, dataOutSize);
            dataOutWritten = dataInRead;

            byte[] bytes = new byte[dataInRead];
            //dataIn内容读取到bytes
            dataIn.Read(bytes, 0, bytes.Length);
            //bytes内容写入到dataOut，是过滤之后的数据
            dataOut.Write(bytes, 0, bytes.Length);
            //写入响应流，即我们要的数据
            responseStream.Write(bytes, 0, bytes.Length);

            // In that example 64 is less than 100, so NeedMoreData is returned and the rest of the
            // input is offered again.
            if (dataInRead < dataIn.Length)
            {
                return CefResponseFilterStatus.NeedMoreData;
            }
            else
            {
                return CefResponseFilterStatus.Done;
            }
        }
    }
}

/*
 * Passes each chunk of a CEF response body through unchanged while also writing the same bytes to
 * a caller-supplied stream.
 */
using Xilium.CefGlue;

using System.IO;
using System;

namespace RENTEVIA.Services {
    class TaobaoVideoDownloadCefResponseFilter : CefResponseFilter {
        private Stream responseStream;

        public TaobaoVideoDownloadCefResponseFilter(Stream stream) {
            this.responseStream = stream;
        }

        protected override bool InitFilter() {
            // Returning false here keeps CEF from installing the filter, so a null or non-writable
            // stream leaves the response unfiltered.
            return this.responseStream != null && this.responseStream.CanWrite;
        }

        protected override CefResponseFilterStatus Filter(UnmanagedMemoryStream dataIn, long dataInSize, out long dataInRead, UnmanagedMemoryStream dataOut, long dataOutSize, out long dataOutWritten) {
            // CEF passes no input once the body has ended.
            if(dataIn == null) {
                dataInRead = 0;
                dataOutWritten = 0;
                return CefResponseFilterStatus.Done;
            }

            // Copies no more than the output buffer can hold: 64 KB in with 32 KB out copies 32 KB
            // and leaves the rest unread.
            dataInRead = Math.Min(dataInSize, dataOutSize);
            dataOutWritten = dataInRead;
            byte[] buf = new byte[dataInRead];
            dataIn.Read(buf, 0, buf.Length);
            dataOut.Write(buf, 0, buf.Length);
            this.responseStream.Write(buf, 0, buf.Length);
            if(dataInRead < dataIn.Length) {
                return CefResponseFilterStatus.NeedMoreData;
            }

            return CefResponseFilterStatus.Done;
        }
    }
}

/*
 * Passes a CEF response body through unchanged while writing each copied chunk into a supplied
 * stream as well.
 */
using Calabash.Common;
using Calabash.Util.Logger;
using System;
using System.IO;
using System.Linq;
using Xilium.CefGlue;

namespace RENTEVIA.Services
{
    [Inject(Calabash.Common.LifetimeType.InstancePerDependency)]
    class ChargeCefResponseFilter : CefResponseFilter
    {
        private Stream responseStream;

        public ChargeCefResponseFilter(Stream stream)
        {
            responseStream = stream;

        }

        protected override bool InitFilter()
        {
            // Returning false makes CEF use no filter, which happens when there is no stream or it
            // cannot be written.
            return responseStream != null && responseStream.CanWrite;
        }
        protected override CefResponseFilterStatus Filter(UnmanagedMemoryStream dataIn, long dataInSize, out long dataInRead, UnmanagedMemoryStream dataOut, long dataOutSize, out long dataOutWritten)
        {
            // A null input means there is no more data, so the filter reports Done with nothing
            // read or written.
            if (dataIn == null)
            {
                dataInRead = 0;
                dataOutWritten = 0;
                return CefResponseFilterStatus.Done;
            }

            // Copies no more than the output buffer holds. Example: 10000 bytes in and room for
            // 4096 copies 4096 and returns NeedMoreData, since 4096 < 10000.
            dataInRead = Math.Min(dataInSize, dataOutSize);
            dataOutWritten = dataInRead;
            var buffer = new byte[dataInRead];
            dataIn.Read(buffer, 0, buffer.Length);
            dataOut.Write(buffer, 0, buffer.Length);
            responseStream.Write(buffer, 0, buffer.Length);
            if (dataInRead < dataIn.Length)
            {
                return CefResponseFilterStatus.NeedMoreData;
            }
            return CefResponseFilterStatus.Done;
        }
    }
}

/*
 * Holds a bitrate and the chosen code alongside the read-only list of available codes.
 */
using RENTEVIA.Abstract.Messages;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace RENTEVIA.Abstract
{
    public interface IMultiPushDeviceCode
    {
        int Bitrate { get; set; }

        string Code { get; set; }

        IEnumerable<string> CodeList { get; }
    }
}

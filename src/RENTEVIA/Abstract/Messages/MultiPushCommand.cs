/*
 * String constants naming multi-push commands, covering start and stop, output settings, codec and
 * status updates, registration and media playback control.
 */
namespace RENTEVIA.Abstract.Messages
{
    public class MultiPushCommand
    {
        /// <summary>
        /// Several values differ from their names, such as Start being "Started" and Update being
        /// "UpdateOutputSetting"; const values are compiled into callers, so changing one needs
        /// those callers rebuilt.
        /// </summary>
        public const string Start = "Started";
        public const string Stop = "Stopped";

        public const string Add = "Add";
        public const string Delete = "Delete";
        public const string Update = "UpdateOutputSetting";
        public const string UpdateAll = "UpdateAllSettings";

        public const string UpdateCodec = "UpdateCodec";
        public const string StreamStatus = "UpdateStreamStatus";
        public const string ConnectStatus = "Status";
        public const string Register = "Register";
        public const string UnRegister = "UnRegister";

        public const string Play = "Play";
        public const string Pause = "Pause";
        public const string Resume = "Resume";
        public const string UpdateCurPos = "UpdateCurPos";
        public const string SeekTo = "SeekTo";
        public const string End = "End";
        public const string Clear = "Clear";
    }
}

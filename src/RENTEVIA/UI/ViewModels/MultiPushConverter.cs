/*
 * Converts between multi-push representations. A string status code becomes a status enum, and
 * room interfaces, stream messages and rooms become MultiPushRoom or MultiPushStream objects by
 * copying their stream fields.
 */
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.Messages;

namespace RENTEVIA.UI.ViewModels
{
    static class MultiPushConverter
    {
        /// <summary>
        /// Negative codes from -1 to -8 map to failure states, and 1, 2, 4 and 5 map to progress
        /// states. Any other text, including "0", "3" and null, yields Ready.
        /// </summary>
        internal static MultiPushStreamPushStatus ConvertToStreamStatusCode(string code)
        {
            MultiPushStreamPushStatus status;
            switch (code)
            {
                case "-1":
                    status = MultiPushStreamPushStatus.BadPath;
                    break;

                case "-2":
                    status = MultiPushStreamPushStatus.ConnectFailed;
                    break;

                case "-3":
                    status = MultiPushStreamPushStatus.InvalidStream;
                    break;

                case "-4":
                    status = MultiPushStreamPushStatus.OutPutError;
                    break;

                case "-5":
                    status = MultiPushStreamPushStatus.Disconnected;
                    break;

                case "-6":
                    status = MultiPushStreamPushStatus.UnSupported;
                    break;

                case "-7":
                    status = MultiPushStreamPushStatus.NoSpace;
                    break;

                case "-8":
                    status = MultiPushStreamPushStatus.EncodeError;
                    break;

                case "1":
                    status = MultiPushStreamPushStatus.Connecting;
                    break;

                case "2":
                    status = MultiPushStreamPushStatus.ReConnect;
                    break;

                case "4":
                    status = MultiPushStreamPushStatus.Start;
                    break;

                case "5":
                    status = MultiPushStreamPushStatus.Stopping;
                    break;

                default:
                    status = MultiPushStreamPushStatus.Ready;
                    break;
            }

            return status;
        }

        /// <summary>
        /// A null room yields a fresh MultiPushRoom with nothing copied. Otherwise the five stream
        /// fields are copied, plus PlatForm and Remark.
        /// </summary>
        internal static MultiPushRoom Convert(this IMultiPushRoom room)
        {
            MultiPushRoom multiPushRoom = new MultiPushRoom();
            if (room != null)
            {
                multiPushRoom.Stream.Key=room.Stream.Key;
                multiPushRoom.Stream.Name=room.Stream.Name;
                multiPushRoom.Stream.Path=room.Stream.Path;
                multiPushRoom.Stream.Delay=room.Stream.Delay;
                multiPushRoom.Stream.Id = room.Stream.Id;
                multiPushRoom.PlatForm=room.PlatForm;
                multiPushRoom.Remark=room.Remark;
            }

            return multiPushRoom;
        }

        /// <summary>
        /// Only the stream fields come from the message; PlatForm and Remark keep whatever the new
        /// room starts with.
        /// </summary>
        internal static MultiPushRoom Convert(this MultiPushStreamMessage message)
        {
            MultiPushRoom multiPushRoom = new MultiPushRoom();
            if (message != null)
            {
                multiPushRoom.Stream.Key = message.RtmpKey;
                multiPushRoom.Stream.Name = message.StreamName;
                multiPushRoom.Stream.Path = message.RtmpPath;
                multiPushRoom.Stream.Delay = message.StreamDelay;
                multiPushRoom.Stream.Id = message.StreamId;
            }

            return multiPushRoom;
        }

        /// <summary>
        /// There is no null check here, so room and its Stream must be non-null.
        /// </summary>
        internal static MultiPushStream Convert(this MultiPushRoom room)
        {
            return new MultiPushStream()
            {
                Key = room.Stream.Key,
                Id = room.Stream.Id,
                Name = room.Stream.Name,
                Path = room.Stream.Path,
                Delay = room.Stream.Delay

            };
        }
    }
}

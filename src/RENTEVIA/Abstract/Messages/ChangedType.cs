/*
 * The kind of change passed to IRecordSession.NotifyChanged: either general info or recording.
 */
namespace RENTEVIA.Abstract.Messages
{
    public enum ChangedType
    {
        Info,
        Record,
    }
}

/*
 * A room's stream settings, each one a settable string: key, path, delay, id, name.
 */
namespace RENTEVIA.Abstract
{
    public interface IMultiPushStream
    {
        string Key { get; set; }
        string Path { get; set; }
        string Delay { get; set; }
        string Id { get; set; }
        string Name { get; set; }
    }
}

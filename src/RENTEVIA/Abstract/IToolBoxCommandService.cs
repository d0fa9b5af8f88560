/*
 * Runs a toolbox command chosen by a source id string.
 */
namespace RENTEVIA.Abstract
{
    public interface IToolBoxCommandService
    {
        void ExecuteCommand(string SourceId);
    }
}

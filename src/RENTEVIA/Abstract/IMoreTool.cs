using System.Collections.Generic;

namespace RENTEVIA.Abstract
{
    /// <summary>
    /// The toolbox entries bound from the settings.
    /// </summary>
    public interface IMoreTool : IEnumerable<IMoreToolConfigure>
    {
    }
}

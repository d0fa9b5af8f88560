using System.Collections.Generic;
using Calabash.Common;
using RENTEVIA.Abstract;
using Microsoft.Extensions.Configuration;

namespace RENTEVIA.UI.ViewModels
{
    [Inject(LifetimeType.Singleton)]
    class MoreTool : List<IMoreToolConfigure>, IMoreTool
    {
        /// <summary>
        /// Loads tool entries from the "App:MoreTools" section, binding non-public members as well.
        /// </summary>
        public MoreTool(IConfiguration configuration)
        {
            var list = configuration.GetSection("App:MoreTools").Get<List<MoreToolConfigure>>(option =>
            {
                option.BindNonPublicProperties = true;
                option.BindPropertiesWithAttribute = true;
            });

             // Get returns null when the section is missing, and then the toolbox is empty.
             if (list != null)
                 AddRange(list);
        }
    }
}

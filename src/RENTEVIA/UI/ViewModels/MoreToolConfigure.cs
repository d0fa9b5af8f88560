/*
 * Holds one more-tools entry read from configuration. Each attribute ties a private field to its
 * read-only property's name, and IsNew returns false.
 */
using Calabash.Common;
using RENTEVIA.Abstract;

namespace RENTEVIA.UI.ViewModels
{
    class MoreToolConfigure : IMoreToolConfigure
    {
        public bool IsNew => false;

        [PropertyName(nameof(SourceId))]
        private string sourceId = string.Empty;
        public string SourceId => sourceId;


        [PropertyName(nameof(Order))]
        internal int order;
        public int Order => order;


        [PropertyName(nameof(Text))]
        private string text = string.Empty;
        public string Text => text;


        [PropertyName(nameof(Resource))]
        private Resource resource;
        public IResource Resource => resource;
    }
}

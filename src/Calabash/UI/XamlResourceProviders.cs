using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;
using System.Xml;
using Calabash.Common;
using Calabash.UI.Common;

namespace Calabash.UI
{
    /// <summary>
    /// The XAML files of some folders, from embedded resources (named <c>folder/path.xaml</c>)
    /// or from files under base directories. Every file whose root is a ResourceDictionary is
    /// one of <see cref="Resources"/>; each is loaded once, so providers that share a folder hand
    /// out the same dictionaries.
    /// </summary>
    public abstract class XamlResourceProvider : IResourceDictionaryProvider
    {
        private static readonly ConcurrentDictionary<string, ResourceDictionary> dictionaries = new ConcurrentDictionary<string, ResourceDictionary>();
        protected readonly string[] folders;

        protected XamlResourceProvider(string[] folders)
        {
            this.folders = folders;
        }

        /// <summary>
        /// Every XAML file in the folders: its name (<c>folder/path.xaml</c>), a unique id and how to open it.
        /// </summary>
        protected abstract IEnumerable<(string name, string id, Func<Stream> open)> Files { get; }

        /// <summary>
        /// The base URI that relative references in a file resolve against, if any.
        /// </summary>
        protected virtual Uri BaseUri(string id) => null;

        public IEnumerable<ResourceDictionary> Resources => Files.Where(f => folders.Any(d => f.name.StartsWith(d + "/", StringComparison.OrdinalIgnoreCase)))
            .Select(f => dictionaries.GetOrAdd(f.id, _ => IsDictionary(f.open) ? (ResourceDictionary)Load(f.id, f.open) : null))
            .Where(d => d != null).ToList();

        /// <summary>
        /// Loads <c>folder/name</c> from the first folder that has it.
        /// </summary>
        public FrameworkElement CreateUIElement(string resourceName)
        {
            foreach (var folder in folders)
            {
                var file = Files.FirstOrDefault(f => string.Equals(f.name, folder + "/" + resourceName, StringComparison.OrdinalIgnoreCase));
                if (file.open != null)
                    return (FrameworkElement)Load(file.id, file.open);
            }
            throw new FileNotFoundException($"No view {resourceName} in {string.Join(", ", folders)}", resourceName);
        }

        private object Load(string id, Func<Stream> open)
        {
            using (var stream = open())
            {
                var uri = BaseUri(id);
                return uri == null ? XamlReader.Load(stream) : XamlReader.Load(stream, new ParserContext { BaseUri = uri });
            }
        }

        private static bool IsDictionary(Func<Stream> open)
        {
            using (var reader = XmlReader.Create(open()))
            {
                reader.MoveToContent();
                return reader.LocalName == nameof(ResourceDictionary);
            }
        }
    }

    /// <summary>
    /// The XAML embedded in assemblies.
    /// </summary>
    public class ManifestResourceDictionariesProvider : XamlResourceProvider
    {
        private readonly Assembly[] assemblies;

        public ManifestResourceDictionariesProvider(Assembly[] assemblies, params string[] folders) : base(folders)
        {
            this.assemblies = assemblies;
        }

        protected override IEnumerable<(string name, string id, Func<Stream> open)> Files => assemblies.SelectMany(a => a.GetManifestResourceNames()
            .Where(n => n.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase))
            .Select(n => (n.Replace('\\', '/'), a.FullName + "|" + n, (Func<Stream>)(() => a.GetManifestResourceStream(n)))));
    }

    /// <summary>
    /// The XAML files under directories (the site of origin).
    /// </summary>
    public class SiteOfOriginFileResourceDictionariesProvider : XamlResourceProvider
    {
        private readonly string[] directories;

        public SiteOfOriginFileResourceDictionariesProvider(string[] directories, params string[] folders) : base(folders)
        {
            this.directories = directories;
        }

        protected override IEnumerable<(string name, string id, Func<Stream> open)> Files => directories
            .SelectMany(d => folders.Select(f => Path.Combine(d, f)).Where(Directory.Exists)
            .SelectMany(f => Directory.EnumerateFiles(f, "*.xaml", SearchOption.AllDirectories)).Select(f => (Path.GetRelativePath(d, f).Replace('\\', '/'), Path.GetFullPath(f), (Func<Stream>)(() => File.OpenRead(f)))));

        protected override Uri BaseUri(string id) => new Uri(id);
    }

    /// <summary>
    /// A module's resources and views from the XAML embedded in its assembly.
    /// </summary>
    public class ManifestResourceApplicationModule : ManifestResourceDictionariesProvider, IUIElementFactory
    {
        public ManifestResourceApplicationModule(Assembly assembly, string id, params string[] folders) : base(new[] { assembly }, folders)
        {
            Id = id;
        }

        public string Id { get; }
    }

    /// <summary>
    /// A module's resources and views from the XAML files beside the executable.
    /// </summary>
    public class SiteOfOriginFileApplicationModule : SiteOfOriginFileResourceDictionariesProvider, IUIElementFactory
    {
        public SiteOfOriginFileApplicationModule(string directory, string id, ILogger logger, params string[] folders) : base(new[] { directory }, folders)
        {
            Id = id;
            logger.Info($"Module {id} reads its views from {directory}");
        }

        public string Id { get; }
    }
}

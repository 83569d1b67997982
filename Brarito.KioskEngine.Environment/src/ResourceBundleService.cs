/*
 * Finds installed resource bundles on disk and serves the active bundle's files as scripts, XML,
 * images, fonts, sounds and XPS documents. It is a single process-wide instance reached through
 * Instance. Bundles are found afresh from the folder tree whenever they are listed or chosen.
 * Activation stores the bundle, updates the product macros, clears the view cache and raises
 * Activated. A bundle lists its files once, on first lookup, but each read loads the file from
 * disk again. Restart and Switch activate a new Bundle object so that its file list is read anew.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Xps.Packaging;
using System.Xml;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.REDS.Framework;

namespace Brarito.KioskEngine.Environment
{
    /// <summary>
    /// The installed resource bundles: a bundle is the folder BundlesPath\product name\version, and each file in
    /// it is a resource named by its file name without the extension. Activating a bundle makes its resources the
    /// ones scripts read and sets the ProductName and ProductVersion macros.
    /// </summary>
    public sealed class ResourceBundleService : IResourceBundleService
    {
        /// <summary>
        /// Each filter key starts empty except culture, which takes the current culture's name, for
        /// example "en-US".
        /// </summary>
        private static readonly string[] FilterNames = { "vendor", "market", "store_number", "culture", "environment", "runtime", "platform", "application", "view_name" };
        private Bundle m_switchTo;

        public static ResourceBundleService Instance
        {
            get { return Singleton<ResourceBundleService>.Instance; }
        }

        /// <summary>
        /// Property initializers run before this body, so Filter already exists when the loop fills
        /// it.
        /// </summary>
        private ResourceBundleService()
        {
            foreach (string name in FilterNames)
                Filter[name] = string.Empty;
            Filter["culture"] = System.Globalization.CultureInfo.CurrentCulture.Name;
        }

        /// <summary>
        /// The folder of the installed bundles.
        /// </summary>
        public string BundlesPath { get; set; }

        public IResourceBundle ActiveBundle { get; private set; }

        public List<IBundleSpecifier> Bundles
        {
            get { return Installed().Cast<IBundleSpecifier>().ToList(); }
        }

        public string CurrentBundleName
        {
            get { return ActiveBundle?.Name; }
        }

        /// <summary>
        /// Keys compare without regard to case, so "Market" and "market" are the same filter.
        /// </summary>
        public IDictionary<string, string> Filter { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public bool IsRentalRunning
        {
            get { return CurrentBundleName == "Rental Application"; }
        }

        public string SwitchStatusMessage { get; set; }

        /// <summary>
        /// Raised after a bundle is made active.
        /// </summary>
        public event Action<IResourceBundle> Activated;

        public bool HasActiveBundle()
        {
            return ActiveBundle != null;
        }

        /// <summary>
        /// Activates the bundle of that product and version ("*": its latest version).
        /// </summary>
        public void Activate(string productName, string productVersion)
        {
            // The version is compared as Version.ToString text, so "2.1" matches a folder named
            // 2.1 but not one named 2.1.0. With "*" every version qualifies and the highest is
            // taken; 1.10 beats 1.9 because Version compares numerically.
            Bundle bundle = Installed().Where(b => b.Name == productName && (productVersion == "*" || b.Version.ToString() == productVersion))
                .OrderByDescending(b => b.Version).FirstOrDefault();
            if (bundle == null)
                throw new InvalidOperationException(string.Format("There is no bundle {0} {1} in {2}.", productName, productVersion, BundlesPath));
            Activate(bundle);
        }

        /// <summary>
        /// Activates the latest version of the bundle named by the machine setting Kiosk Engine\DefaultBundle, else
        /// of the first bundle installed. A shutdown flagged while the application before could not be left is carried
        /// out now (kernel.applysafeshutdown).
        /// </summary>
        public void ActivateDefaultBundle()
        {
            // This runs before any bundle is chosen, and is skipped when no kernel service is
            // registered.
            ServiceLocator.Instance.GetService<IKernelService>()?.ExecuteFunction("kernel.applysafeshutdown");
            string name = ServiceLocator.Instance.GetService<IMachineSettingsStore>()?.GetValue("Kiosk Engine", "DefaultBundle", (string)null);
            List<Bundle> installed = Installed().OrderBy(b => b.Name).ThenByDescending(b => b.Version).ToList();
            // Bundles are ordered by name, then newest first. With no setting, this takes the
            // latest version of the alphabetically first product; with a setting, the latest
            // version of that name.
            Bundle bundle = installed.FirstOrDefault(b => name == null || b.Name == name);
            // A setting that matches nothing falls back to the first bundle in that order. With no
            // bundles installed, nothing is activated and ActiveBundle stays as it was.
            if (bundle == null && installed.Count > 0)
            {
                LogHelper.Instance.Log("The default bundle {0} is not installed; starting the first installed.", name);
                bundle = installed[0];
            }
            if (bundle != null)
                Activate(bundle);
        }

        /// <summary>
        /// Activates the active bundle again, with its resources read anew.
        /// </summary>
        public void Restart()
        {
            if (ActiveBundle != null)
                Activate(new Bundle(((Bundle)ActiveBundle).Folder, ActiveBundle.Name, ActiveBundle.Version));
        }

        public void SetSwitchToBundle(IResourceBundle bundle)
        {
            // A bundle not created by this service becomes null here, and Switch then returns
            // false.
            m_switchTo = bundle as Bundle;
        }

        /// <summary>
        /// Activates the bundle set by SetSwitchToBundle; false when none was set.
        /// </summary>
        public bool Switch(out IResourceBundle bundle)
        {
            bundle = m_switchTo;
            // The field is cleared first, so each bundle that was set is switched to at most once.
            m_switchTo = null;
            if (bundle == null)
                return false;
            Activate(new Bundle(((Bundle)bundle).Folder, bundle.Name, bundle.Version));
            return true;
        }

        public void GetManifest(ref IManifestInfo manifestInfo)
        {
            manifestInfo = (Bundle)ActiveBundle;
        }

        public IResource GetResource(string name)
        {
            Resource resource;
            // The lookup ignores case and uses the file name without its extension. The result is
            // null when no bundle is active.
            return name != null && ActiveBundle != null && ((Bundle)ActiveBundle).Resources.TryGetValue(name, out resource) ? resource : null;
        }

        public string GetScript(string name)
        {
            return Read(name, Encoding.UTF8.GetString);
        }

        public XmlNode GetXml(string name)
        {
            // The caller gets the root element, not the XmlDocument itself.
            return Read(name, bytes =>
            {
                var document = new XmlDocument();
                using (var stream = new MemoryStream(bytes))
                    document.Load(stream);
                return document.DocumentElement;
            });
        }

        public Image GetBitmap(string name)
        {
            // The memory stream is not disposed, which Image.FromStream requires for as long as
            // the image is in use.
            return Read(name, bytes => Image.FromStream(new MemoryStream(bytes)));
        }

        /// <summary>
        /// The font family of the font file resource, at the default size.
        /// </summary>
        public Font GetFont(string name, out bool found)
        {
            IResource resource = GetResource(name);
            found = resource != null;
            if (!found)
                return null;
            var fonts = new PrivateFontCollection();
            // The font is loaded from the file path rather than the bytes. The file's first family
            // is used, at the system default font size.
            fonts.AddFontFile(resource.StorageEntry.Path);
            return new Font(fonts.Families[0], SystemFonts.DefaultFont.Size);
        }

        public byte[] GetSound(string name)
        {
            return Read(name, bytes => bytes);
        }

        public XpsDocument GetXpsDocument(string name)
        {
            IResource resource = GetResource(name);
            // The file is opened read-only where it lies, and the caller owns the returned
            // document.
            return resource == null ? null : new XpsDocument(resource.StorageEntry.Path, FileAccess.Read);
        }

        public string GetJsonFile(string name)
        {
            return GetScript(name);
        }

        private T Read<T>(string name, Func<byte[], T> convert) where T : class
        {
            IResource resource = GetResource(name);
            // Every read goes back to disk through the content aspect, so a file changed after
            // activation is read as it now is.
            return resource == null ? null : convert((byte[])resource.GetAspect("content").GetContent());
        }

        private void Activate(Bundle bundle)
        {
            // The bundle is stored first, then the macros are set and the view cache is cleared,
            // and only then is Activated raised, so handlers see the new product name and version.
            ActiveBundle = bundle;
            IMacroService macros = ServiceLocator.Instance.GetService<IMacroService>();
            if (macros != null)
            {
                macros["ProductName"] = bundle.Name;
                macros["ProductVersion"] = bundle.Version.ToString();
            }
            ServiceLocator.Instance.GetService<IViewService>()?.ClearCache(true);
            LogHelper.Instance.Log("Bundle {0} {1} activated.", bundle.Name, bundle.Version);
            Activated?.Invoke(bundle);
        }

        private IEnumerable<Bundle> Installed()
        {
            // A null or missing folder yields no bundles, without error.
            if (BundlesPath == null || !Directory.Exists(BundlesPath))
                yield break;
            foreach (string product in Directory.GetDirectories(BundlesPath))
            {
                foreach (string folder in Directory.GetDirectories(product))
                {
                    Version version;
                    // Only subfolders whose names parse as a Version count, such as 1.2.3; a
                    // folder named latest is skipped.
                    if (Version.TryParse(Path.GetFileName(folder), out version))
                        yield return new Bundle(folder, Path.GetFileName(product), version);
                }
            }
        }

        private sealed class Bundle : IResourceBundle, IManifestInfo, IBundleStorage
        {
            private Dictionary<string, Resource> m_resources;

            public Bundle(string folder, string name, Version version)
            {
                Folder = folder;
                Name = name;
                Version = version;
            }

            public string Folder { get; }
            public string Name { get; }
            public string Type { get { return "application"; } }
            public Version Version { get; }
            public string ProductName { get { return Name; } }
            public IBundleStorage Storage { get { return this; } }

            /// <summary>
            /// The resources by name, read on first use.
            /// </summary>
            public Dictionary<string, Resource> Resources
            {
                get
                {
                    // Files in subfolders count too. When two files share a name without
                    // extension, such as logo.png and img\logo.jpg, only one entry is kept: the
                    // one GetFiles returns first.
                    return m_resources ?? (m_resources = Directory.GetFiles(Folder, "*", SearchOption.AllDirectories)
                        .GroupBy(f => Path.GetFileNameWithoutExtension(f), StringComparer.OrdinalIgnoreCase)
                        .ToDictionary(g => g.Key, g => new Resource(g.Key, g.First()), StringComparer.OrdinalIgnoreCase));
                }
            }

            public byte[] GetEntryContent(string entryName)
            {
                // The entry name is taken relative to the bundle folder.
                return File.ReadAllBytes(Path.Combine(Folder, entryName));
            }
        }

        private sealed class Resource : IResource, IResourceAspect
        {
            private readonly Dictionary<string, object> m_properties;

            public Resource(string name, string path)
            {
                Name = name;
                StorageEntry = new StorageEntry(path);
                // Type is the extension without its dot, for example "png" for logo.png, or an
                // empty string for a file with no extension.
                m_properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
                {
                    { "Name", name },
                    { "Path", path },
                    { "Type", Path.GetExtension(path).TrimStart('.') }
                };
            }

            public string Name { get; }
            public IList<string> Dependencies { get; } = new List<string>();
            public StorageEntry StorageEntry { get; }
            public IDictionary<string, string> Properties { get; } = new Dictionary<string, string>();

            public object this[string propertyName]
            {
                get
                {
                    object value;
                    return propertyName != null && m_properties.TryGetValue(propertyName, out value) ? value : null;
                }
            }

            /// <summary>
            /// The "content" aspect is the file's bytes; a resource has no other aspect.
            /// </summary>
            public IResourceAspect GetAspect(string aspectName)
            {
                // The aspect name is compared case-sensitively, so "Content" gives null.
                return aspectName == "content" ? this : null;
            }

            public object GetContent()
            {
                return File.ReadAllBytes(StorageEntry.Path);
            }

            /// <summary>
            /// A bundle folder holds one distribution, so nothing overrides its resources.
            /// </summary>
            public bool IsOverriden(IEnumerable<string> exclusions)
            {
                return false;
            }
        }
    }
}

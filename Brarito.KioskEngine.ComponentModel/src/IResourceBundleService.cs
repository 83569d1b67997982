using System.Collections.Generic;
using System.Drawing;
using System.Windows.Xps.Packaging;
using System.Xml;
using Brarito.REDS.Framework;

namespace Brarito.KioskEngine.ComponentModel
{
    /// <summary>
    /// The installed resource bundles and the resources of the active one. Filter holds the
    /// values (vendor, market, culture...) that pick between resource variants.
    /// </summary>
    public interface IResourceBundleService
    {
        IResourceBundle ActiveBundle { get; }
        List<IBundleSpecifier> Bundles { get; }
        string CurrentBundleName { get; }
        IDictionary<string, string> Filter { get; }
        bool IsRentalRunning { get; }
        string SwitchStatusMessage { get; set; }

        bool HasActiveBundle();
        void Activate(string productName, string productVersion);
        void ActivateDefaultBundle();
        void Restart();
        void SetSwitchToBundle(IResourceBundle bundle);
        bool Switch(out IResourceBundle bundle);
        void GetManifest(ref IManifestInfo manifestInfo);
        IResource GetResource(string name);
        string GetScript(string name);
        XmlNode GetXml(string name);
        Image GetBitmap(string name);
        Font GetFont(string name, out bool found);
        byte[] GetSound(string name);
        XpsDocument GetXpsDocument(string name);

        /// <summary>
        /// The text of the bundle's JSON resource of that name.
        /// </summary>
        string GetJsonFile(string name);
    }
}

/*
 * Response types of the engine core API. Each one is an ApiServiceBaseResponse whose Content
 * carries the payload: assembly and bundle versions, store details, or one string value. Only the
 * version response creates its Content in the constructor, so callers can add to its lists at
 * once. The other responses leave Content at its default until it is set.
 */
using System;
using System.Collections.Generic;

namespace Brarito.KioskEngine.ComponentModel.ApiService.EngineCore
{
    public class EngineCoreKioskEngineVersionResponse : ApiServiceBaseResponse<KioskEngineVersions>
    {
        public EngineCoreKioskEngineVersionResponse()
        {
            Content = new KioskEngineVersions();
        }
    }

    public class KioskEngineVersions
    {
        /// <summary>
        /// Both lists start empty, so they are never null on a new object.
        /// </summary>
        public List<AssemblyInfo> Assemblies { get; set; } = new List<AssemblyInfo>();

        public List<BundleInfo> Bundles { get; set; } = new List<BundleInfo>();
    }

    public class AssemblyInfo
    {
        public string Name { get; set; }

        public string Version { get; set; }
    }

    public class BundleInfo
    {
        public string Name { get; set; }

        public string Version { get; set; }
    }

    public class GetStoreInfoResponse : ApiServiceBaseResponse<StoreInfo>
    {
    }

    public class StoreInfo
    {
        public long StoreId { get; set; }
        public long BannerId { get; set; }
        public long VendorId { get; set; }
        public long MarketId { get; set; }
        /// <summary>
        /// Holds the market as an object beside MarketId; nothing here keeps the two in step.
        /// </summary>
        public MarketInfo Market { get; set; }
        public string Address { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string County { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string CollectionMethod { get; set; }
        public bool InvSync { get; set; }
        /// <summary>
        /// Nullable, so the date can be absent, unlike the non-nullable flags and amounts.
        /// </summary>
        public DateTime? OpenDate { get; set; }
        public DateTime? ReturnOnlyModeDate { get; set; }
        public string ReturnTime { get; set; }
        public bool Sellthru { get; set; }
        public decimal PurchasePrice { get; set; }
        public decimal PurchaseTaxRate { get; set; }
        public decimal RentalTaxRate { get; set; }
        public decimal DigitalPurchaseTaxRate { get; set; }
        public decimal ServiceFee { get; set; }
        public decimal ServiceFeeTaxRate { get; set; }
    }

    public class MarketInfo
    {
        public long MarketId { get; set; }

        public string MarketName { get; set; }
    }

    /// <summary>
    /// Content holds the preference value as text.
    /// </summary>
    public class GetPreferenceValueResponse : ApiServiceBaseResponse<string>
    {
    }

    public class MachineSettingValueResponse : ApiServiceBaseResponse<string>
    {
        /// <summary>
        /// Name the setting whose value is sent back as text in Content.
        /// </summary>
        public string SettingPath { get; set; }

        public string SettingName { get; set; }
    }

    public class ApplicationStateValueResponse : ApiServiceBaseResponse<string>
    {
        /// <summary>
        /// Names the state entry whose value is sent back as text in Content.
        /// </summary>
        public string SettingName { get; set; }
    }
}

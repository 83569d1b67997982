/*
 * Kiosk-facing campaign types. The two API responses each wrap one start-screen or in-cart
 * campaign, built from the proxy's details by the From copy methods. Asset describes a campaign
 * image identified only by its id.
 */
using System;
using System.Collections.Generic;
using KioskClientService.API.App;
using KioskClientService.API.Services.ProxyApi;

namespace KioskClientService.API.Services.Campaigns
{
    public class GetStartScreenResponse : ApiBaseResponse
    {
        public KioskStartScreenDetails StartScreen { get; set; }
    }

    public class GetInCartResponse : ApiBaseResponse
    {
        public KioskInCartDetails InCart { get; set; }
    }

    public class KioskStartScreenDetails
    {
        public long CampaignId { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public int Rank { get; set; }
        public ControlList Controls { get; set; }

        /// <summary>
        /// Copies field by field; a null input gives null rather than throwing. Controls is
        /// assigned by reference, so both objects share the same control list.
        /// </summary>
        public static KioskStartScreenDetails FromStartScreenDetails(StartScreenDetails details)
        {
            if (details is null)
            {
                return null;
            }

            return new KioskStartScreenDetails
            {
                CampaignId = details.CampaignId,
                StartDate = details.StartDate,
                EndDate = details.EndDate,
                Rank = details.Rank,
                Controls = details.Controls
            };
        }
    }

    public class KioskInCartDetails
    {
        public long CampaignId { get; set; }
        public long CampaignInCartId { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public InCartType InCartType { get; set; }
        public decimal? Amount { get; set; }
        public string PromoCode { get; set; }
        public List<long> ExcludeTitles { get; set; }

        /// <summary>
        /// A null input throws NullReferenceException, because details is read without a check.
        /// ExcludeTitles is shared by reference, not copied.
        /// </summary>
        public static KioskInCartDetails FromInCartDetails(InCartDetails details)
        {
            return new KioskInCartDetails
            {
                CampaignId = details.CampaignId,
                CampaignInCartId = details.CampaignInCartId,
                StartDate = details.StartDate,
                EndDate = details.EndDate,
                InCartType = details.InCartType,
                Amount = details.Amount,
                PromoCode = details.PromoCode,
                ExcludeTitles = details.ExcludeTitles
            };
        }
    }

    /// <summary>
    /// A campaign image: where the proxy serves it and where it is kept on this kiosk. Two assets
    /// with the same id are the same image.
    /// </summary>
    public class Asset
    {
        public long Id { get; set; }
        public string Url { get; set; }
        public string FullPath { get; set; }

        /// <summary>
        /// Equality uses only Id. Two assets with the same id but a different Url or FullPath are
        /// equal, so a HashSet keeps only the first one added.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is Asset other && other.Id == Id;
        }

        /// <summary>
        /// Hashes the same Id that Equals compares, which keeps hash-based collections consistent
        /// with equality.
        /// </summary>
        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}

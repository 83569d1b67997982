/*
 * Builds an email opt-in campaign from the "opt_in_campaign" resource table, reading only its
 * first row plus a bundle-level program name. Returns null when the table is missing, empty, or
 * its first row is null.
 */
using Brarito.Rental.Model.EmailOptInCampaign;

namespace Brarito.Rental.Services.EmailOptinCampaign
{
    public class EmailOptInCampaignService
    {
        public static IEmailOptInCampaign LoadEmailOptInCampaign()
        {
            IEmailOptInCampaign campaign = null;
            var campaigns = OrchestrationService.GetResourceTable(Constants.EmailOptInCampaignBundleResourceName);

            if (campaigns?.Count > 0 && campaigns[0] != null)
            {
                var campaignData = campaigns[0];
                // TryGetValue leaves the out value null for a missing key, so each absent key
                // yields a null string property rather than an exception.
                campaignData.TryGetValue(Constants.CampaignId, out object campaignId);
                campaignData.TryGetValue(Constants.EmailTemplateName, out object templateName);
                campaignData.TryGetValue(Constants.CampaignImage, out object campaignImage);
                // The program name comes from the resource bundle's properties, not from the row,
                // and may be null.
                var programName = OrchestrationService.GetResourceProperty(Constants.EmailOptInCampaignBundleResourceName, Constants.ProgramName);
                campaign = new EmailOptInCampaign
                {
                    ProgramName = programName?.ToString(),
                    CampaignId = campaignId?.ToString(),
                    TemplateName = templateName?.ToString(),
                    ImageName = campaignImage?.ToString()
                };
            }

            return campaign;
        }

        /// <summary>
        /// Key names shared by the resource-table lookups above.
        /// </summary>
        public class Constants
        {
            public const string EmailOptInCampaignBundleResourceName = "opt_in_campaign";
            public const string CampaignId = "campaign_id";
            public const string EmailTemplateName = "email_template_name";
            public const string CampaignImage = "campaign_image";
            public const string ProgramName = "program_name";
        }
    }
}

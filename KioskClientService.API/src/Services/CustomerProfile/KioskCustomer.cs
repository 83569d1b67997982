using KioskClientService.API.App;

namespace KioskClientService.API.Services.CustomerProfile
{
    public class KioskCustomer
    {
        public string CPN { get; set; }
        public string FirstName { get; set; }
        public string LoginEmail { get; set; }
        public string MobilePhoneNumber { get; set; }
        public bool PromptForPerks { get; set; }
        public bool PromptForEarlyId { get; set; }
        public bool TextClubEnabled { get; set; }

        /// <summary>
        /// Overwrites the number, name, email and phone fields on this object, so their clear
        /// values are gone after it runs; the three prompt and text-club flags are left untouched.
        /// </summary>
        public void ScrubData()
        {
            CPN = ObfuscationHelper.ObfuscateNumericData(CPN, 1, 1);
            FirstName = ObfuscationHelper.ObfuscateStringData(FirstName, 1, 0);
            LoginEmail = ObfuscationHelper.ObfuscateStringData(LoginEmail, 1, 0);
            MobilePhoneNumber = ObfuscationHelper.ObfuscateNumericData(MobilePhoneNumber, 1, 1);
        }
    }
}

using Brarito.Rental.Model.Session;

namespace Brarito.Rental.Services.Session
{
    /// <summary>
    /// Implementation of IUserInfo
    /// </summary>
    public class UserInfo : IUserInfo
    {
        /// <summary>
        /// Gets or sets the profile number for the customer
        /// </summary>
        public string CustomerProfileNumber { get; set; }

        /// <summary>
        /// Plain backing field with no validation, so null or empty values are stored as given.
        /// </summary>
        private string _email;

        /// <summary>
        /// Gets or sets the e-mail address for the user
        /// </summary>
        public string Email
        {
            get { return _email; }
            set { _email = value; }
        }

        /// <summary>
        /// Plain backing field with no formatting or validation applied.
        /// </summary>
        private string _postalCode;

        /// <summary>
        /// Gets or sets the postal code for the user
        /// </summary>
        public string PostalCode
        {
            get { return _postalCode; }
            set { _postalCode = value; }
        }

        /// <summary>
        /// Gets or sets an account number for the user.  This can be anything that identifies the user uniquely
        /// </summary>
        public string AccountNumber { get; set; }
    }
}

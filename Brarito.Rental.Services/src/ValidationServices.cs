/*
 * Static input checks for the kiosk: a length test for promo codes, a non-empty test for codes,
 * and an email check that runs a fixed sequence of structural tests, then checks the top-level
 * domain against a built-in list, each domain label, and the handle under rules that depend on the
 * domain. IsValidEmailAddress wraps the private checks, logs the first reason a check fails, and
 * turns any exception into false. The label and handle checks rely on the string extensions in
 * this namespace, which accept only ASCII letters and digits plus a given set of extra characters.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Brarito.Core;

namespace Brarito.Rental.Services
{
	/// <summary>
	/// Provides standard validation for the Kiosk.
	/// </summary>
	public static class ValidationServices
	{
		/// <summary>
		/// Validates a potential promo code.
		/// </summary>
		/// <param name="promoCode">The promo code to validate for correctness.</param>
		/// <returns>True if valid, false if invalid.</returns>
		public static bool IsValidPromoCode( string promoCode )
		{
			// Needs at least four characters after a non-blank test; whitespace still counts
			// toward the length, so "AB12" passes and "ABC" fails.
			return !string.IsNullOrWhiteSpace( promoCode ) && promoCode.Length > 3;
		}

		/// <summary>
		/// Test whether a given string value matches the requirements for an email address (per 
		/// https://support.google.com/contacts/answer/1396606?hl=en )
		/// </summary>
		/// <param name="emailAddress">The email address to test</param>
		/// <returns>True, if the string looks like a valid email address.  False if not.</returns>
		public static bool IsValidEmailAddress(string emailAddress)
		{
			string validationResult = null;
			bool isValid = false;

			try
			{
				// ValidateEmail reports its first failing rule through validationResult, which is
				// logged here; the result is false unless every rule passed.
				isValid = ValidateEmail( emailAddress, out validationResult );

				if (!string.IsNullOrEmpty(validationResult))
				{
					LogHelper.Instance.Log( $"Email Address validation error: {validationResult}" );
				}
			}
			catch (Exception ex)
			{
				// Any exception is logged and the method returns the initial false.
				LogHelper.Instance.Log( "Error in ValidationServices.IsValidEmailAddress.", ex );
			}

			return isValid;
		}

		/// <summary>
		/// Checks run in a fixed order and the first failure sets errorMessage and returns false,
		/// so later rules can rely on earlier ones having held: one @, no "..", a non-empty handle,
		/// no spaces.
		/// </summary>
		private static bool ValidateEmail(string emailAddress, out string errorMessage)
		{
			errorMessage = null;

			if (string.IsNullOrEmpty(emailAddress))
			{
				errorMessage = "email address is empty";

				return false;
			}

			//can't start or end with a period
			//no contiguous periods
			//domain name (after the @ sign) can only contain letters,numbers, hyphen, and underscore
			//no spaces at all allowed
			//handle can contain only characters, numbers, $-_.+!&'/=?^`|~#*
			//handle must start with character number $-_.

			int indexOfAtSymbol = emailAddress.IndexOf( "@" );

			if (indexOfAtSymbol < 0)
			{
				errorMessage = "Missing @ symbol";

				return false;
			}

			if (emailAddress.Count( x => x == '@' ) > 1)
			{
				errorMessage = "Multiple @ symbols found";

				return false;
			}

			if (emailAddress.Contains( ".." ))
			{
				errorMessage = "Contiguous periods found";

				return false;
			}

			// After the missing-@ check this can only mean the @ is the first character, leaving
			// an empty handle.
			if (indexOfAtSymbol < 1)
			{
				errorMessage = "Handle nil value";

				return false;
			}

			// The domain is everything after the @, top-level domain included.
			string handle  = emailAddress.Substring( 0, indexOfAtSymbol );
			string domain  = emailAddress.Substring( indexOfAtSymbol + 1 );

			if (emailAddress.Contains( " " ))
			{
				errorMessage = "Spaces found";

				return false;
			}

			// This looks for a period anywhere in the address; a period only in the handle passes
			// here but fails the top-level domain check below.
			if (!emailAddress.Contains( "." ))
			{
				errorMessage = "Missing . symbol";

				return false;
			}

			if (handle.StartsWith( "." ))
			{
				errorMessage = "Starting period found";

				return false;
			}

			if (handle.EndsWith( "." ))
			{
				errorMessage = "Ending period found";

				return false;
			}

			// The last period of the whole address; when it lies in the handle, the text after it
			// contains the @ and matches no listed domain.
			int lastDotLocation = emailAddress.LastIndexOf( "." );

			if (!ValidateTopLevelDomain( emailAddress.Substring( Math.Min( lastDotLocation + 1, emailAddress.Length - 1 ) ) ))
			{
				errorMessage = "Invalid Top-Level Domain";

				return false;
			}
			else
			{
				string domainPoetry = emailAddress.Substring( indexOfAtSymbol + 1 );
				string[] domains = domainPoetry.Substring( 0, domainPoetry.LastIndexOf( "." ) ).Split(new[] { '.' });

				foreach (string domainPart in domains)
				{
					if (!ValidateDomain( domainPart ))
					{
						errorMessage = $"Invalid domain part {domainPart}";

						return false;
					}
				}
			}

			// The handle is checked last, against the full domain text.
			if (!ValidateHandle( handle, domain ))
			{
				errorMessage = $"Invalid handle {handle},  domain {domain}";

				return false;
			}

			return true;
		}

		/// <summary>
		/// Matches case-insensitively by upper-casing the input; a null input gives a null key,
		/// which the list does not contain. The list is built anew on each call.
		/// </summary>
		private static bool ValidateTopLevelDomain(string topLevelDomain)
		{
			var domains = new System.Collections.Generic.List<string>();

			domains.Add( "COM" );
			domains.Add( "EDU" );
			domains.Add( "GOV" );
			domains.Add( "INFO" );
			domains.Add( "INT" );
			domains.Add( "JOBS" );
			domains.Add( "MIL" );
			domains.Add( "NET" );
			domains.Add( "ORG" );
			domains.Add( "US" );
			domains.Add( "BIZ" );
			domains.Add( "MX" );
			domains.Add( "CC" );
			domains.Add( "COOP" );
			domains.Add( "MOBI" );
			domains.Add( "CA" );
			domains.Add( "PH" );
			domains.Add( "AERO" );
			domains.Add( "INT" );
			domains.Add( "MUSEUM" );
			domains.Add( "TRAVEL" );
			domains.Add( "TEL" );
			domains.Add( "PRO" );
			domains.Add( "WS" );
			domains.Add( "FM" );
			domains.Add( "AC" );
			domains.Add( "AD" );
			domains.Add( "AE" );
			domains.Add( "AF" );
			domains.Add( "AG" );
			domains.Add( "AI" );
			domains.Add( "AL" );
			domains.Add( "AM" );
			domains.Add( "AN" );
			domains.Add( "AO" );
			domains.Add( "AQ" );
			domains.Add( "AR" );
			domains.Add( "ARPA" );
			domains.Add( "AS" );
			domains.Add( "ASIA" );
			domains.Add( "AT" );
			domains.Add( "AU" );
			domains.Add( "AW" );
			domains.Add( "AX" );
			domains.Add( "AZ" );
			domains.Add( "BA" );
			domains.Add( "BB" );
			domains.Add( "BD" );
			domains.Add( "BE" );
			domains.Add( "BF" );
			domains.Add( "BG" );
			domains.Add( "BH" );
			domains.Add( "BI" );
			domains.Add( "BJ" );
			domains.Add( "BM" );
			domains.Add( "BN" );
			domains.Add( "BO" );
			domains.Add( "BR" );
			domains.Add( "BS" );
			domains.Add( "BT" );
			domains.Add( "BV" );
			domains.Add( "BW" );
			domains.Add( "BY" );
			domains.Add( "BZ" );
			domains.Add( "CAT" );
			domains.Add( "CD" );
			domains.Add( "CF" );
			domains.Add( "CG" );
			domains.Add( "CH" );
			domains.Add( "CI" );
			domains.Add( "CK" );
			domains.Add( "CL" );
			domains.Add( "CM" );
			domains.Add( "CN" );
			domains.Add( "CO" );
			domains.Add( "CR" );
			domains.Add( "CU" );
			domains.Add( "CV" );
			domains.Add( "CW" );
			domains.Add( "CX" );
			domains.Add( "CY" );
			domains.Add( "CZ" );
			domains.Add( "DE" );
			domains.Add( "DJ" );
			domains.Add( "DK" );
			domains.Add( "DM" );
			domains.Add( "DO" );
			domains.Add( "DZ" );
			domains.Add( "EC" );
			domains.Add( "EE" );
			domains.Add( "EG" );
			domains.Add( "ER" );
			domains.Add( "ES" );
			domains.Add( "ET" );
			domains.Add( "EU" );
			domains.Add( "FI" );
			domains.Add( "FJ" );
			domains.Add( "FK" );
			domains.Add( "FO" );
			domains.Add( "FR" );
			domains.Add( "GA" );
			domains.Add( "GB" );
			domains.Add( "GD" );
			domains.Add( "GE" );
			domains.Add( "GF" );
			domains.Add( "GG" );
			domains.Add( "GH" );
			domains.Add( "GI" );
			domains.Add( "GL" );
			domains.Add( "GM" );
			domains.Add( "GN" );
			domains.Add( "GP" );
			domains.Add( "GQ" );
			domains.Add( "GR" );
			domains.Add( "GS" );
			domains.Add( "GT" );
			domains.Add( "GU" );
			domains.Add( "GW" );
			domains.Add( "GY" );
			domains.Add( "HK" );
			domains.Add( "HM" );
			domains.Add( "HN" );
			domains.Add( "HR" );
			domains.Add( "HT" );
			domains.Add( "HU" );
			domains.Add( "ID" );
			domains.Add( "IE" );
			domains.Add( "IL" );
			domains.Add( "IM" );
			domains.Add( "IN" );
			domains.Add( "IO" );
			domains.Add( "IQ" );
			domains.Add( "IR" );
			domains.Add( "IS" );
			domains.Add( "IT" );
			domains.Add( "JE" );
			domains.Add( "JM" );
			domains.Add( "JO" );
			domains.Add( "JP" );
			domains.Add( "KE" );
			domains.Add( "KG" );
			domains.Add( "KH" );
			domains.Add( "KI" );
			domains.Add( "KM" );
			domains.Add( "KN" );
			domains.Add( "KP" );
			domains.Add( "KR" );
			domains.Add( "KW" );
			domains.Add( "KY" );
			domains.Add( "KZ" );
			domains.Add( "LA" );
			domains.Add( "LB" );
			domains.Add( "LC" );
			domains.Add( "LI" );
			domains.Add( "LK" );
			domains.Add( "LR" );
			domains.Add( "LS" );
			domains.Add( "LT" );
			domains.Add( "LU" );
			domains.Add( "LV" );
			domains.Add( "LY" );
			domains.Add( "MA" );
			domains.Add( "MC" );
			domains.Add( "MD" );
			domains.Add( "ME" );
			domains.Add( "MG" );
			domains.Add( "MH" );
			domains.Add( "MK" );
			domains.Add( "ML" );
			domains.Add( "MM" );
			domains.Add( "MN" );
			domains.Add( "MO" );
			domains.Add( "MP" );
			domains.Add( "MQ" );
			domains.Add( "MR" );
			domains.Add( "MS" );
			domains.Add( "MT" );
			domains.Add( "MU" );
			domains.Add( "MV" );
			domains.Add( "MW" );
			domains.Add( "MY" );
			domains.Add( "MZ" );
			domains.Add( "NA" );
			domains.Add( "NAME" );
			domains.Add( "NC" );
			domains.Add( "NE" );
			domains.Add( "NF" );
			domains.Add( "NG" );
			domains.Add( "NI" );
			domains.Add( "NL" );
			domains.Add( "NO" );
			domains.Add( "NP" );
			domains.Add( "NR" );
			domains.Add( "NU" );
			domains.Add( "NZ" );
			domains.Add( "OM" );
			domains.Add( "PA" );
			domains.Add( "PE" );
			domains.Add( "PF" );
			domains.Add( "PG" );
			domains.Add( "PK" );
			domains.Add( "PL" );
			domains.Add( "PM" );
			domains.Add( "PN" );
			domains.Add( "POST" );
			domains.Add( "PR" );
			domains.Add( "PS" );
			domains.Add( "PT" );
			domains.Add( "PW" );
			domains.Add( "PY" );
			domains.Add( "QA" );
			domains.Add( "RE" );
			domains.Add( "RO" );
			domains.Add( "RS" );
			domains.Add( "RU" );
			domains.Add( "RW" );
			domains.Add( "SA" );
			domains.Add( "SB" );
			domains.Add( "SC" );
			domains.Add( "SD" );
			domains.Add( "SE" );
			domains.Add( "SG" );
			domains.Add( "SH" );
			domains.Add( "SI" );
			domains.Add( "SJ" );
			domains.Add( "SK" );
			domains.Add( "SL" );
			domains.Add( "SM" );
			domains.Add( "SN" );
			domains.Add( "SO" );
			domains.Add( "SR" );
			domains.Add( "ST" );
			domains.Add( "SU" );
			domains.Add( "SV" );
			domains.Add( "SX" );
			domains.Add( "SY" );
			domains.Add( "SZ" );
			domains.Add( "TC" );
			domains.Add( "TD" );
			domains.Add( "TF" );
			domains.Add( "TG" );
			domains.Add( "TH" );
			domains.Add( "TJ" );
			domains.Add( "TK" );
			domains.Add( "TL" );
			domains.Add( "TM" );
			domains.Add( "TN" );
			domains.Add( "TO" );
			domains.Add( "TP" );
			domains.Add( "TR" );
			domains.Add( "TT" );
			domains.Add( "TV" );
			domains.Add( "TW" );
			domains.Add( "TZ" );
			domains.Add( "UA" );
			domains.Add( "UG" );
			domains.Add( "UK" );
			domains.Add( "UY" );
			domains.Add( "UZ" );
			domains.Add( "VA" );
			domains.Add( "VC" );
			domains.Add( "VE" );
			domains.Add( "VG" );
			domains.Add( "VI" );
			domains.Add( "VN" );
			domains.Add( "VU" );
			domains.Add( "WF" );
			domains.Add( "XXX" );
			domains.Add( "YE" );
			domains.Add( "YT" );
			domains.Add( "ZA" );
			domains.Add( "ZM" );
			domains.Add( "ZW" );

			return domains.Contains( topLevelDomain?.ToUpper() );
		}

		/// <summary>
		/// A label must be non-blank, start and end with an ASCII letter or digit, and hold only
		/// those plus - and _ in between; "my-host" passes, "-host" and "host_" fail, and a
		/// one-letter label passes because its middle is empty.
		/// </summary>
		private static bool ValidateDomain(string domainPart)
		{
			if (string.IsNullOrWhiteSpace( domainPart ))
			{
				return false;
			}

			domainPart = domainPart.Trim();

			if (!domainPart.StartsAndEndsAlphaNumeric())
			{
				return false;
			}

			if (!domainPart.GetMiddle().IsAphaNumericOr( "-_" ))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Handle rules depend on the domain, compared case-insensitively: the first named domain
		/// allows at most 32 characters starting with an ASCII letter, drawn from letters, digits,
		/// -, _ and .; the second applies the same rules without the length limit; the next two
		/// only restrict the character set; any other domain lets the first character be
		/// alphanumeric or one of $-_. and the rest come from a wider punctuation set.
		/// </summary>
		private static bool ValidateHandle(string handleText, string domain)
		{
			if (string.IsNullOrWhiteSpace( domain ))
			{
				return false;
			}

			domain = domain.Trim();
			handleText = handleText.Trim();

			if (domain.Equals( "YAHOO.COM", StringComparison.CurrentCultureIgnoreCase ))
			{
				if (handleText.Length <= 32)
				{
					if (!handleText.StartsAlpha())
					{
						return false;
					}

					if (!handleText.IsAphaNumericOr( "-_." ))
					{
						return false;
					}

					return true;
				}

				return false;
			}
			else if (domain.Equals( "HOTMAIL.COM", StringComparison.CurrentCultureIgnoreCase ))
			{
				if (!handleText.StartsAlpha())
				{
					return false;
				}

				if (!handleText.IsAphaNumericOr( "-_." ))
				{
					return false;
				}

				return true;
			}
			else if (domain.Equals( "MSN.COM", StringComparison.CurrentCultureIgnoreCase )
					 || domain.Equals( "GMAIL.COM", StringComparison.CurrentCultureIgnoreCase ))
			{
				if (!handleText.IsAphaNumericOr( "-_." ))
				{
					return false;
				}

				return true;
			}
			else
			{
				// GetFirst returns a one-character string, so only the first character is tested;
				// "j+doe" passes this step while "+jdoe" fails.
				if (!handleText.GetFirst().IsAphaNumericOr( "$-_." ))
				{
					return false;
				}

				// For example "j.doe+tag" passes here but would fail under the named domains
				// above, which do not allow +.
				if (!handleText.IsAphaNumericOr( "$-_.+!&'/=?^|~#*" ))
				{
					return false;
				}

				return true;
			}
		}

        /// <summary>
        /// Validates the provided string value is valid Redemption Code.
        /// </summary>
        /// <param name="codeValue">The Redemption Code number to verify.</param>
        /// <returns>True if the number is not NULL or Empty, False if the number is NULL or Empty.</returns>
        public static bool IsValidCode(string codeValue)
        {
            // Any non-empty string passes, including one made only of spaces.
            if (!String.IsNullOrEmpty(codeValue))
                return true;
            else
                return false;
        }

		/// <summary>
		/// Validates if both the Email Address and Code Values are valid.
		/// </summary>
		/// <param name="emailAddress">The Email Address string to validate.</param>
		/// <param name="codeValue">The Code string to validate.</param>
		/// <returns>True - if the Code Value is not NULL or Empty and the Email Address is valid; otherwise False.</returns>
		public static bool IsValidEmailAndCode(string emailAddress, string codeValue)
        {
            // The code is checked first, so an empty code skips email validation and its logging.
            return IsValidCode(codeValue) && IsValidEmailAddress(emailAddress);
        }

		/// <summary>
        /// Validates if both the phone number and the PIN are valid.
        /// </summary>
        /// <param name="phoneNumber">The phone number string to validate.</param>
        /// <param name="pinValue">The PIN string to validate.</param>
        /// <returns>Always False.</returns>
        public static bool IsValidPhoneAndPin(string phoneNumber, string pinValue)
        {
            return false;
        }

        #region Private Members

        /// <summary>
        /// Checks for a number
        /// </summary>
        private static readonly Regex _hasNumber = new Regex(@"[0-9]+");

        /// <summary>
        /// Checks for an upper case letter
        /// </summary>
        private static readonly Regex _hasUpperChar = new Regex(@"[A-Z]+");

        /// <summary>
        /// Checks for a run of between 8 and 15 characters
        /// </summary>
        private static readonly Regex _hasMiniMaxChars = new Regex(@".{8,15}");

        /// <summary>
        /// Checks for a lower case letter
        /// </summary>
        private static readonly Regex _hasLowerChar = new Regex(@"[a-z]+");

        /// <summary>
        /// Checks for symbols
        /// </summary>
        private static readonly Regex _hasSymbols = new Regex(@"[!@#$%^&*()_+=\[{\]};:<>|./?,-]");

        #endregion Private Members
    }
}

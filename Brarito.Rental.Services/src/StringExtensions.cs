using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace Brarito.Rental.Services
{
	/// <summary>
	/// Provides extension methods for string.
	/// </summary>
	public static class StringExtensions
	{
		/// <summary>
		/// Gets the last character of the input string.
		/// </summary>
		/// <param name="value"></param>
		/// <returns>A one character string, or blank if the input was empty.</returns>
		public static string GetLast(this string value)
		{
			// A whitespace-only value also returns empty, not its last space.
			if (string.IsNullOrWhiteSpace( value ))
			{
				return string.Empty;
			}

			return value.Substring( value.Length - 1, 1 );
		}

		/// <summary>
		/// Gets the first character of the input string.
		/// </summary>
		/// <param name="value"></param>
		/// <returns>A one character string, or blank if the input was empty.</returns>
		public static string GetFirst(this string value)
		{
			if (string.IsNullOrWhiteSpace( value ))
			{
				return string.Empty;
			}

			return value.Substring( 0, 1 );
		}

		/// <summary>
		/// Gets all the characters of the input string except for the first
		/// and the last.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static string GetMiddle(this string value)
		{
			// Strings of two characters or fewer have no middle; a null value throws here rather
			// than returning empty.
			if (value.Length <= 2)
			{
				return string.Empty;
			}

			return value.Substring( 1, value.Length - 2 );
		}

		/// <summary>
		/// Returns true if the given string starts with an alpha numeric character.
		/// </summary>
		/// <remarks>
		/// Returns true if the string is empty.
		/// </remarks>
		/// <param name="value">The string to check.</param>
		/// <returns>True if the first character is alphanumeric.</returns>
		public static bool StartsAlphaNumeric(this string value)
		{
			// An empty or whitespace-only string gives an empty first character, which counts as
			// alphanumeric, so the result is true.
			return GetFirst( value ).IsAlphaNumeric();
		}

		/// <summary>
		/// Returns true if the given string starts with an alpha character.
		/// </summary>
		/// <remarks>
		/// Returns true if the string is empty.
		/// </remarks>
		/// <param name="value">The string to check.</param>
		/// <returns>True if the first character is alpha.</returns>
		public static bool StartsAlpha(this string value)
		{
			return GetFirst( value ).IsAlpha();
		}

		/// <summary>
		/// Returns true if the given string starts and ends with an alphanumeric character.
		/// </summary>
		/// <remarks>
		/// Returns true if the string is empty.
		/// </remarks>
		/// <param name="value">The string to check.</param>
		/// <returns>True if the first character and last character are both alphanumeric.</returns>
		public static bool StartsAndEndsAlphaNumeric(this string value)
		{
			// Empty or whitespace-only input makes both sides empty and the result true.
			return GetFirst( value ).IsAlphaNumeric() && GetLast( value ).IsAlphaNumeric();
		}

		/// <summary>
		/// Determine if the given string is is composed of only characters from the ASCII 
		/// alphabet a-z and A-Z.
		/// </summary>
		/// <param name="strToCheck">The string to check.</param>
		/// <returns>True if strToCheck only contains ASCII text in the range a-z A-Z.</returns>
		public static bool IsAlpha(this string strToCheck)
		{
			Regex regex = new Regex( @"[^a-zA-Z]" );
			// The pattern matches any character outside A-Z and a-z, so an empty string has no
			// match and counts as alpha.
			return !regex.IsMatch( strToCheck );
		}

		/// <summary>
		/// Determine if the given string is is composed of only characters from the ASCII 
		/// alphaneumeric set.
		/// </summary>
		/// <param name="strToCheck">The string to check.</param>
		/// <returns>True if strToCheck only contains ASCII text in the range 0-9 a-z A-Z.</returns>
		public static bool IsAlphaNumeric(this string strToCheck)
		{
			Regex regex = new Regex( @"[^a-zA-Z0-9]" );
			// As with IsAlpha, an empty string counts as alphanumeric.
			return !regex.IsMatch( strToCheck );
		}

		/// <summary>
		/// Determine if the given string contains alphanumeric characters, and characters matching
		/// the provided string.
		/// </summary>
		/// <param name="value">The string to test.</param>
		/// <param name="extra">The additional characters to test for.</param>
		/// <returns>True, if value contains only alphanumeric or chars matching the extra string.</returns>
		public static bool IsAphaNumericOr(this string value, string extra)
		{
			// Characters listed in extra are removed, then the rest must be ASCII letters or
			// digits. A string made only of extra characters is therefore accepted.
			return new string( value.Where( c => !extra.Contains( c ) ).ToArray() ).IsAlphaNumeric();
		}
	}
}

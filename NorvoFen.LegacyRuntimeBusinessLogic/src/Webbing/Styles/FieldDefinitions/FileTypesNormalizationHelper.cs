/*
 * Turns a free-form list of file extensions into an array of bare lowercase extensions, and turns
 * such an array back into a semicolon-joined pattern string. Normalize chains the two steps, and
 * IsMatch tests one extension against a raw list. For example, " *.JPG; .png|gif" splits into
 * "*.JPG", ".png" and "gif", which normalize to "jpg", "png" and "gif" and are rebuilt as
 * "*.jpg;*.png;*.gif".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
	public static class FileTypesNormalizationHelper
	{
		public static string[] GetFileExtensions(string rawFileExtensions)
		{
			if (string.IsNullOrWhiteSpace(rawFileExtensions))
			{
				return new string[0];
			}

			string[] parts = rawFileExtensions.Split( new[] { ';', ' ', '|', ',' }, StringSplitOptions.RemoveEmptyEntries );
			// An entry made only of dots or asterisks, such as "*.*", normalizes to empty and is
			// dropped here.
			return parts.Select( normalize ).Where( part => !string.IsNullOrWhiteSpace(part) ).ToArray();
		}

		public static string MakeFileExtensionsString(IEnumerable<string> fileExtensions)
		{
			if (fileExtensions == null)
			{
				return string.Empty;
			}

			StringBuilder result = new StringBuilder();
			foreach (string fileExtension in fileExtensions)
			{
				if (result.Length > 0)
				{
					result.Append( ';' );
				}

				result.Append( "*." + normalize( fileExtension ) );
			}

			return result.ToString();
		}

		private static string normalize(string extension)
		{
			// Strips leading and trailing spaces, dots, asterisks, tabs and line breaks, then
			// lowercases, so "*.Txt" and ".txt" both become "txt". A null input becomes empty.
			return (extension ?? string.Empty).Trim( new[] { ' ', '.', '*', '\r', '\n', '\t' } ).ToLowerInvariant();
		}

		public static string Normalize(string rawFileExtensions)
		{
			return MakeFileExtensionsString( GetFileExtensions( rawFileExtensions ) );
		}

		public static bool IsMatch(string fileExtension, string rawAllowedFileExtensions)
		{
			string[] allowedFileExtensions = GetFileExtensions( rawAllowedFileExtensions );
			// A null, blank or all-wildcard allowed list means there is no restriction, so every
			// extension matches, even a blank one.
			if (allowedFileExtensions.Length == 0)
			{
				return true;
			}

			// Once a list exists, a blank extension does not match. Both sides go through
			// normalize, so ".PNG" matches "png".
			return
				!string.IsNullOrWhiteSpace( fileExtension ) && 
				allowedFileExtensions.Any( allowed => normalize( allowed ) == normalize( fileExtension ) );
		}
	}
}

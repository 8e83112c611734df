/*
 * Turns extension lists separated by semicolons, spaces, pipes or commas into lowercase bare
 * extensions, and turns those back into a "*.ext;*.ext" filter string. Normalize chains the two
 * steps, so " .PDF, *.Doc" becomes "*.pdf;*.doc". IsMatch applies the same normalization to test
 * one extension against an allowed list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;

public static class FileTypesNormalizationHelper
{
	public static string[] GetFileExtensions(string rawFileExtensions)
	{
		if (string.IsNullOrWhiteSpace(rawFileExtensions))
		{
			return [];
		}
		return (from s in rawFileExtensions.Split(new char[4] { ';', ' ', '|', ',' }, StringSplitOptions.RemoveEmptyEntries)
			select normalize(s) into part
			where !string.IsNullOrWhiteSpace(part)
			select part).ToArray();
	}

	public static string MakeFileExtensionsString(IEnumerable<string> fileExtensions)
	{
		if (fileExtensions == null)
		{
			return string.Empty;
		}
		StringBuilder stringBuilder = new StringBuilder();
		foreach (string fileExtension in fileExtensions)
		{
			if (stringBuilder.Length > 0)
			{
				stringBuilder.Append(';');
			}
			stringBuilder.Append("*." + normalize(fileExtension));
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Strips spaces, dots, asterisks, CR, LF and tabs from both ends, then lowercases invariantly;
	/// null yields an empty string.
	/// </summary>
	private static string normalize(string extension)
	{
		return extension?.Trim(' ', '.', '*', '\r', '\n', '\t').ToLowerInvariant() ?? string.Empty;
	}

	public static string Normalize(string rawFileExtensions)
	{
		return MakeFileExtensionsString(GetFileExtensions(rawFileExtensions));
	}

	public static bool IsMatch(string fileExtension, string rawAllowedFileExtensions)
	{
		string[] fileExtensions = GetFileExtensions(rawAllowedFileExtensions);
		// An empty or blank allowed list means no restriction, so this returns true before the
		// candidate is checked, even for a blank extension.
		if (fileExtensions == null || fileExtensions.Length == 0)
		{
			return true;
		}
		if (string.IsNullOrWhiteSpace(fileExtension))
		{
			return false;
		}
		return fileExtensions.Any((string allowed) => normalize(allowed) == normalize(fileExtension));
	}
}

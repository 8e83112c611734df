/*
 * Reads and appends end-user notices on an UpgradeResult, joining entries with a blank line.
 */
using System;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading
{
	public static class UpgradeResultExtensions
	{
		public static bool HasEndUserInfos(this UpgradeResult ur)
		{
			return !string.IsNullOrWhiteSpace(ur.EndUserInfos);
		}

		public static void AddEndUserInfo(this UpgradeResult ur, string text)
		{
			if (text == null)
			{
				text = string.Empty;
			}

			text = text.Trim();

			if (!string.IsNullOrEmpty(text))
			{
                if (ur.EndUserInfos == null)
                {
                    ur.EndUserInfos = string.Empty;
                }

                // Trimming first drops the leading newlines the first append leaves. For example,
                // null plus "A" gives two newlines then "A", and adding "B" then yields "A", a
                // blank line, "B".
                ur.EndUserInfos = ur.EndUserInfos.Trim();
				ur.EndUserInfos += Environment.NewLine;
				ur.EndUserInfos += Environment.NewLine;
				ur.EndUserInfos += text;				
			}
		}
	}
}

namespace NorvoFen.LegacyRuntimeBase.DirectoryServices
{
	/// <summary>
	/// Where and as whom <see cref="ActiveDirectory"/> connects: server, base DN and, optionally,
	/// the account to bind with (else the current user's).
	/// </summary>
	public class ActiveDirectoryConfiguration
	{
		public string LdapServer { get; set; }

		public string LdapBaseDN { get; set; }

		public string LdapUserName { get; set; }

		public string LdapPassword { get; set; }
	}
}

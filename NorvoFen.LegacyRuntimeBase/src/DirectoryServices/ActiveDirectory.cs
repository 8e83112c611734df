using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Text;

namespace NorvoFen.LegacyRuntimeBase.DirectoryServices
{
	/// <summary>
	/// Reads users and groups from an LDAP directory (Active Directory) through System.DirectoryServices.
	/// </summary>
	public class ActiveDirectory
	{
		private const string GroupFilter = "(objectClass=group)";
		private const string UserFilter = "(&(objectCategory=person)(objectClass=user))";

		private readonly ActiveDirectoryConfiguration _configuration;

		public ActiveDirectory(ActiveDirectoryConfiguration configuration)
		{
			_configuration = configuration;
		}

		public ADGroupInfo[] GetGroupInfos()
		{
			return search(GroupFilter, _configuration.LdapUserName, _configuration.LdapPassword).Select(makeGroup).ToArray();
		}

		public ADUserInfo[] GetUserInfos()
		{
			return search(UserFilter, _configuration.LdapUserName, _configuration.LdapPassword).Select(makeUser).ToArray();
		}

		/// <summary>
		/// Null when the directory holds no such group.
		/// </summary>
		public ADGroupInfo GetGroupInfoByGuid(Guid guid)
		{
			return search("(&" + GroupFilter + "(objectGUID=" + escapeBytes(guid.ToByteArray()) + "))", _configuration.LdapUserName, _configuration.LdapPassword)
				.Select(makeGroup).FirstOrDefault();
		}

		/// <summary>
		/// Null when the directory holds no such user.
		/// </summary>
		public ADUserInfo GetUserInfoByGuid(Guid guid)
		{
			return search("(&" + UserFilter + "(objectGUID=" + escapeBytes(guid.ToByteArray()) + "))", _configuration.LdapUserName, _configuration.LdapPassword)
				.Select(makeUser).FirstOrDefault();
		}

		/// <summary>
		/// Binds as the given user, so a wrong password throws; throws too when the user is not found.
		/// </summary>
		public ADUserInfo GetUserInfoByUserNameAndPassword(string userName, string password)
		{
			var user = search("(&" + UserFilter + "(sAMAccountName=" + escapeValue(userName) + "))", userName, password)
				.Select(makeUser).FirstOrDefault();
			if (user == null)
			{
				throw new Exception(string.Format("User '{0}' not found in the directory.", userName));
			}
			return user;
		}

		internal ADGroupInfo[] GetParentGroups(string[] memberOf)
		{
			// Follows the groups' own memberships, so nested groups count too.
			var result = new Dictionary<string, ADGroupInfo>(StringComparer.OrdinalIgnoreCase);
			var pending = new Queue<string>(memberOf ?? new string[0]);
			while (pending.Count > 0)
			{
				var dn = pending.Dequeue();
				if (result.ContainsKey(dn))
				{
					continue;
				}
				var found = search("(&" + GroupFilter + "(distinguishedName=" + escapeValue(dn) + "))", _configuration.LdapUserName, _configuration.LdapPassword).FirstOrDefault();
				if (found == null)
				{
					continue;
				}
				result[dn] = makeGroup(found);
				foreach (var parent in values(found, "memberof"))
				{
					pending.Enqueue(parent);
				}
			}
			return result.Values.ToArray();
		}

		private List<SearchResult> search(string filter, string userName, string password)
		{
			var path = "LDAP://" + _configuration.LdapServer;
			if (!string.IsNullOrEmpty(_configuration.LdapBaseDN))
			{
				path += "/" + _configuration.LdapBaseDN;
			}

			using (var root = string.IsNullOrEmpty(userName) ? new DirectoryEntry(path) : new DirectoryEntry(path, userName, password))
			using (var searcher = new DirectorySearcher(root, filter, new[] { "objectGUID", "sAMAccountName", "displayName", "name", "mail", "memberOf", "distinguishedName" }))
			{
				searcher.PageSize = 1000;
				using (var results = searcher.FindAll())
				{
					return results.Cast<SearchResult>().ToList();
				}
			}
		}

		private static ADGroupInfo makeGroup(SearchResult result)
		{
			return new ADGroupInfo
			{
				Guid = new Guid((byte[]) result.Properties["objectguid"][0]),
				SamName = value(result, "samaccountname"),
				DistinguishedName = value(result, "distinguishedname")
			};
		}

		private ADUserInfo makeUser(SearchResult result)
		{
			return new ADUserInfo
			{
				Directory = this,
				Guid = new Guid((byte[]) result.Properties["objectguid"][0]),
				SamName = value(result, "samaccountname"),
				Name = value(result, "displayname") ?? value(result, "name"),
				EMail = value(result, "mail"),
				MemberOf = values(result, "memberof")
			};
		}

		private static string value(SearchResult result, string name)
		{
			var property = result.Properties[name];
			return property.Count > 0 ? Convert.ToString(property[0]) : null;
		}

		private static string[] values(SearchResult result, string name)
		{
			return result.Properties[name].Cast<object>().Select(Convert.ToString).ToArray();
		}

		/// <summary>
		/// LDAP filter escaping (RFC 4515) of a text value.
		/// </summary>
		private static string escapeValue(string value)
		{
			var sb = new StringBuilder();
			foreach (var c in value)
			{
				if (c == '\\' || c == '*' || c == '(' || c == ')' || c == '\0')
				{
					sb.AppendFormat("\\{0:x2}", (int) c);
				}
				else
				{
					sb.Append(c);
				}
			}
			return sb.ToString();
		}

		private static string escapeBytes(byte[] bytes)
		{
			return string.Concat(bytes.Select(b => "\\" + b.ToString("x2")));
		}
	}
}

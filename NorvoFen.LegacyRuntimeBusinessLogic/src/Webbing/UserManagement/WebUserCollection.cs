/*
 * A list of WebUser with a case-insensitive count of distinct categories and a comma-joined
 * display string of the users' names.
 */
using System.Collections.Generic;
using System.Text;
using NorvoFen.CommonInterfaces;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.UserManagement
{
	public class WebUserCollection : List<WebUser>
	{
		public WebUserCollection()
		{
		}

		public WebUserCollection(IEnumerable<WebUser> collection)
			: base(collection)
		{
		}

		public WebUserCollection(int capacity) : base(capacity)
		{
		}

		public int CategoryCount
		{
			get
			{
				var cats = new HashSet<string>();
				foreach (WebUser user in this)
				{
					// Lower-casing merges "Staff" and "staff" into one category; users without a
					// category all count under the default one.
					cats.Add(
						user.CategoryName.ToLowerInvariant());
				}
				return cats.Count;
			}
		}

		public WebUser GetItem(int index)
		{
			return this[index];
		}

		public string ToStringIntelliWithUsers()
		{
			var sb = new StringBuilder();

			if (Count > 0)
			{
				int i = 0;
				foreach (WebUser user in this)
				{
					if (i > 0)
					{
						sb.Append(", ");
					}
					// Uses NameIntelli, so a user without a name shows the login name.
					sb.AppendFormat("{0}", user.NameIntelli);
					i++;
				}
			}

			return sb.ToString().Trim();
		}
	}
}

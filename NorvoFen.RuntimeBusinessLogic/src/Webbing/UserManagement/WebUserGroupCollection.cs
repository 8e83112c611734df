/*
 * Holds a list of user groups and adds a case-insensitive count of distinct categories and an
 * ID-based membership test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using NorvoFen.RuntimeBase.App;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using Newtonsoft.Json;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Settings;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.UserManagement
{
	public class WebUserGroupCollection : List<WebUserGroup>
	{
		public int CategoryCount
		{
			get
			{
				var names = new HashSet<string>();
				foreach(WebUserGroup group in this)
				{
					// „Staff“, „staff“ and an empty category give two names: staff and the
					// lowercased default.
					names.Add(group.CategoryName.ToLowerInvariant());
				}
				return names.Count;
			}
		}

		public bool Contains(WebUserGroup userGroup)
		{
			// Matches by ID, so two unsaved groups with ID 0 match each other; null gives false.
			return userGroup != null && this.Any(ug => userGroup.ID == ug.ID);
		}
	}
}

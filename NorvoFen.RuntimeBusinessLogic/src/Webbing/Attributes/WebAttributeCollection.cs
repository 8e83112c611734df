/*
 * Is a List of WebAttribute with a lookup of an entry's position by its name.
 */
using System;
using System.Collections.Generic;
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Attributes
{
	public class WebAttributeCollection : List<WebAttribute>
	{
		public WebAttributeCollection()
		{ }

		public WebAttributeCollection(IEnumerable<WebAttribute> collection) : base(collection)
		{ }

		/// <summary>
		/// Returns the index of the first attribute whose name matches ignoring case, or -1 if none
		/// does.
		/// </summary>
		public int IndexFromName(string name)
		{
			int index = 0;
			foreach (WebAttribute attribute in this)
			{
				if(string.Compare(name, attribute.Name, StringComparison.OrdinalIgnoreCase) == 0)
					return index;
				index++;
			}

			return -1;
		}
	}
}

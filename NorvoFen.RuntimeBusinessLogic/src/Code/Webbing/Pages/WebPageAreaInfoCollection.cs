/*
 * Holds the area infos of a page keyed by area name, together with an areas string and a list of
 * teaser names.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Zeta.EnterpriseLibrary.Common;
using Zeta.EnterpriseLibrary.Exceptions;
using Zeta.EnterpriseLibrary.Data;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Templating;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Sys;
using Zeta.EnterpriseLibrary.Data.AbstractLayer;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Persistence;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
using System.Data.Common;
using NorvoFen.RuntimeBusinessLogic.Code.Template.SourceManagement;
using System.Runtime.CompilerServices;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages
{
	public class WebPageAreaInfoCollection
	{
		/// <summary>
		/// Keys use the default string comparer, which is case-sensitive, so a lookup by an
		/// article's AreaName must match the case exactly.
		/// </summary>
		private readonly Dictionary<string, WebPageAreaInfo> _areaInfos = new Dictionary<string, WebPageAreaInfo>();
		/// <summary>
		/// Returns the live dictionary, so callers fill and change the collection through this
		/// property.
		/// </summary>
		public Dictionary<string, WebPageAreaInfo> AreaInfos
		{
			get
			{
				return _areaInfos;
			}
		}

		public string AreasString { get; set; }

		private readonly List<string> _teaserNames = new List<string>();
		/// <summary>
		/// Returns the live list, so items added through the interface are stored in this
		/// collection.
		/// </summary>
		public ICollection<string> TeaserNames
		{
			get
			{
				return _teaserNames;
			}
		}

		public void Sort()
		{
		}

		/// <summary>
		/// Read only.
		/// </summary>
		public WebPageAreaInfo[] SortedValues
		{
			// Each read copies the values and sorts the copy with the default comparer, so
			// WebPageAreaInfo must be comparable or Sort throws InvalidOperationException;
			// changing the array does not change the dictionary.
			get
			{
				List<WebPageAreaInfo> sorted = new List<WebPageAreaInfo>(_areaInfos.Values);
				sorted.Sort();
				return sorted.ToArray();
			}
		}
	}
}

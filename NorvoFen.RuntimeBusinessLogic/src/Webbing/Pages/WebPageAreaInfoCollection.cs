/*
 * Keeps area descriptions keyed by string and hands them out in WebPageAreaInfo sort order, with a
 * lookup by beautified name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Pages
{
	public class WebPageAreaInfoCollection
	{
		#region Fields

		private readonly Dictionary<string, WebPageAreaInfo> _areaInfos = new Dictionary<string, WebPageAreaInfo>();

		#endregion Fields

		#region Public Properties (3) 

		/// <summary>
		/// Builds and sorts a fresh array on every read.
		/// </summary>
		public WebPageAreaInfo[] SortedValues
		{
			get
			{
				List<WebPageAreaInfo> areaInfos = new List<WebPageAreaInfo>(_areaInfos.Values);
				areaInfos.Sort();

				return areaInfos.ToArray();
			}
		}

		public Dictionary<string, WebPageAreaInfo> AreaInfos
		{
			get { return _areaInfos; }
		}

		public string AreasString { get; set; }

		#endregion Properties

		#region Public Methods (1) 

		/// <summary>
		/// The match ignores case; the first match in sort order wins, and null is returned when
		/// nothing matches.
		/// </summary>
		public WebPageAreaInfo GetByNameIntelligent(string name)
		{
			return SortedValues.FirstOrDefault(ai => String.Equals(ai.NameIntelligent, name, StringComparison.InvariantCultureIgnoreCase));
		}

		#endregion
	}
}

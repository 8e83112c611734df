using System.Configuration;
using System.Xml;

namespace NorvoFen.LegacyRuntimeBase
{
// ReSharper disable ClassNeverInstantiated.Global
	// do not remove the class as this is used by the IOC factory!
	internal sealed class RuntimeBaseConfigurationSectionHandler : IConfigurationSectionHandler
	{
		#region IConfigurationSectionHandler Members

		/// <summary>
		/// Returns the raw section XmlNode unparsed. Callers read the XML themselves, and parent
		/// and configContext are ignored.
		/// </summary>
		public object Create (object parent, object configContext, XmlNode section)
		{
			return section;
		}

		#endregion
	}
// ReSharper restore ClassNeverInstantiated.Global
}

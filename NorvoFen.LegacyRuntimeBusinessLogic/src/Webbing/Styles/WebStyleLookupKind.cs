/*
 * Two lookup modes for styles, DirectOnly and Bubble; DirectOnly is zero and so the default value.
 */
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;


using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

using NorvoFen.LegacyRuntimeBase;
using NorvoFen.LegacyRuntimeBase.Localization;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles
{
	public enum WebStyleLookupKind
	{
		DirectOnly,
		Bubble
	}
}

/*
 * Four command kinds for external publishing processes: send a file or a folder, or remove a file
 * or a folder; unlike its sibling enums it carries no localized descriptions.
 */
using System.Windows.Forms;

using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Common;

using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBase;
using NorvoFen.LegacyRuntimeBase.Localization;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PublishingSettings
{
	public enum ExternalProcessCommandType
	{
		SendFileCommand,
		SendFolderCommand,
		RemoveFileCommand,
		RemoveFolderCommand
	}
}

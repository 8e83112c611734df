/*
 * Reads and writes layout item values by unique ID for one project and layout passed to the
 * constructor. A read tries the primary template project's text templates first, then the layout's
 * user item value, then the configuration item's default value. A write goes only to the layout's
 * user item definitions and stores them at once.
 */
#region Using directives

using System.Diagnostics;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Configuration;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.UserItems;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts.Tools
{
	public class LayoutItemReadWriterHelperController
	{

		#region private members

		private readonly IRuntimeBusinessLogicHost _host;
		private readonly WebProject _project;
		private readonly Layout _layout;

		#endregion

		[DebuggerStepThrough]
		public LayoutItemReadWriterHelperController(IRuntimeBusinessLogicHost host, WebProject project, Layout layout)
		{
			_host = host;
			_project = project;
			_layout = layout;
		}

		public object GetItemFromTemplateOrLayout(string uniqueID)
		{
			bool primaryProjectInstalled = _project.TemplateProjectsManager.HasPrimaryTemplateProject(_project);
			if (primaryProjectInstalled)
			{
				// A text template with this ID overrides any layout value, even when the text
				// template's value is null.
				Template.Core.Entities.TextTemplate t = _project.TemplateProjectsManager.GetPrimaryTemplateProject(_project).TextTemplateManager.
																							GetTextTemplate(uniqueID);
				if (t != null)
				{
					return t.Value;
				}
			}

			// A null layout or an unknown ID skips the layout lookup, and the method returns null.
			LayoutConfigurationItem item = _layout == null ? null : _layout.Configuration.GetItemByUniqueID(uniqueID, false);
			if (item != null)
			{
				// The item's formula is calculated before its user value is read.
				_layout.CalculateFormula(item);
				LayoutUserItemDefinition uid = _layout.UserItemDefinitions[item];
				if (uid == null)
				{
					// The default value is used only when no user item definition exists. A null
					// default falls through and returns null.
					object v = _layout.Configuration.GetItemByUniqueID(uniqueID, false).DefaultValue;
					if (v != null)
					{
						return v;
					}
				}
				else
				{
					return uid.Value;
				}
			}

			return null;
		}

		public void SetItemToLayout(string uniqueID, object value)
		{
			LayoutConfigurationItem item = _layout == null ? null : _layout.Configuration.GetItemByUniqueID(uniqueID, false);
			if (item != null)
			{
				// The value is flagged as manually modified and the whole collection is stored
				// right away. A null layout or an unknown ID is ignored.
				_layout.UserItemDefinitions[item].Value = value;
				_layout.UserItemDefinitions[item].ManuallyModified = true;
				_layout.UserItemDefinitions.Store();
			}
		}
	}
}

/*
 * Read-only view of a page or project folder node, with its project, IDs, tree position,
 * visibility flags and active time span; only OrderPosition can be set, and Load fills the state
 * from a DataRow.
 */
using System;

using System.Data;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBase.Model;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages
{
	public interface IWebPage : IEmpty
	{
		WebProject WebProject { get; }

		int ID { get; }
		int ParentID { get; }
		int ProjectFolderID { get; }

		int OrderPosition { get; set; }

		PageType Type { get; }

		bool IsActive { get; }
		bool IsVisible { get; }
		bool HideInTree { get; }

		bool HasUrl { get; }

		string Name { get; }
		DateTime ActiveBegin { get; }
		DateTime ActiveEnd { get; }

		void Load(DataRow row);
	}
}

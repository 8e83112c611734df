/*
 * A page or project-folder record of a web project, filled from a DataRow by Load. JsonIgnore
 * keeps the owning WebProject out of JSON output, while the other properties expose ID, tree
 * position, activity window and visibility.
 */
using System;
using System.Data;

using Newtonsoft.Json;

using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

public interface IWebPage : IEmpty
{
	[JsonIgnore]
	WebProject WebProject { get; }

	int ID { get; }
	int ParentID { get; }
	int ProjectFolderID { get; }
	int OrderPosition { get; set; }
	PageType Type { get; }
	bool IsActive { get; }
	bool IsVisible { get; }
	int ProjectFolderTemplatePageID { get; }
	bool HideInTree { get; }
	bool HasUrl { get; }
	string Name { get; }
	DateTime ActiveBegin { get; }
	DateTime ActiveEnd { get; }

	void Load( DataRow row );
}

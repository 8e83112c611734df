/*
 * Gives web entities a link to their web project, plus shared helpers that depend on it. The
 * static loaders create one entity per data row and set the project before loading the row. They
 * keep only rows that load as non-empty. Entity values and dynamic settings are written to XML
 * strings and read back: values sit under a root element, and settings are add items under a
 * settings element. Change-log writes and store notifications both go through the entity's
 * project, so the project must be set before they are called.
 */
#region Using

using System;
using System.Data;
using System.Xml;
using System.Xml.XPath;
using System.Runtime.InteropServices;
using System.Collections.Generic;

using Ralvenor.EnterpriseLibrary.Common;
using Ralvenor.EnterpriseLibrary.Data;
using Ralvenor.EnterpriseLibrary.Data.Base;
using Ralvenor.EnterpriseLibrary.Data.Specialized;
using Ralvenor.EnterpriseLibrary.Data.Sql;
using Ralvenor.EnterpriseLibrary.Data.Sql.Sequencing;
using Ralvenor.EnterpriseLibrary.Data.Sql.Tables;
using Ralvenor.EnterpriseLibrary.Data.Sql.Views;
using Ralvenor.EnterpriseLibrary.Data.Sql.Queries;

using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBase.Code.Collections;
using NorvoFen.RuntimeBase.Code.Templating;

using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Dom;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Edit;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Publish;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.ListAdapter;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Views;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Extensions;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.ChangeLog;
using NorvoFen.RuntimeBusinessLogic.Code.Template;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Workflow;
using NorvoFen.RuntimeBusinessLogic.Code.Providers.OutputCache;


#endregion

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities
{
	/// <summary>
	/// 	Abstract superclass for all web entity classes. 
	/// </summary>
	[ComVisible(true)]
	public class WebEntityBase : DBObjectBase
	{
		#region Static methods

		/// <summary>
		/// Returns null, not an empty array, when the table is null, has no rows, or every row
		/// loads as empty, so callers must check for null.
		/// </summary>
		public static T[] LoadArrayFromTable <T>(
			NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects.WebProject webProject,
			DataTable table)
			where T : WebEntityBase, new()
		{
			if (table == null || table.Rows.Count <= 0)
			{
				return null;
			}

			List < T > list = new List < T >();
			foreach (DataRow row in table.Rows)
			{
				// The project is assigned before Load so the row is read with the entity already
				// tied to its project; the parameterless constructor leaves it null until this
				// point.
				T obj = new T();
				obj._webProject = webProject;
				obj.Load(row);
				if (!obj.IsEmpty)
				{
					list.Add(obj);
				}
			}

			if (list.Count <= 0)
			{
				return null;
			}

			return list.ToArray();
		}


		/// <summary>
		/// Single-row version of LoadArrayFromTable: it returns null for a null row or for a row
		/// that loads as empty.
		/// </summary>
		public static T LoadObjectFromRow <T>(
			NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects.WebProject webProject,
			DataRow row)
			where T : WebEntityBase, new()
		{
			if (row == null)
			{
				return null;
			}

			T obj = new T();
			obj._webProject = webProject;
			obj.Load(row);
			if (obj.IsEmpty)
			{
				return null;
			}

			return obj;
		}

		#endregion

		#region Construction

		public WebEntityBase(WebProject webProject)
		{
			_webProject = webProject;
		}


		public WebEntityBase()
		{
		}

		#endregion

		#region Copying

		/// <summary>
		/// Copies the project reference too, but only when the source is itself a web entity;
		/// otherwise the current project is kept.
		/// </summary>
		public override void CopyFrom(DBObjectBase source)
		{
			base.CopyFrom(source);
			WebEntityBase entity = source as WebEntityBase;
			if (entity != null)
			{
				_webProject = entity._webProject;
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// The ParentWebProject to which the Web entity belongs.
		/// </summary>
		public WebProject WebProject
		{
			get
			{
				return _webProject;
			}

			set
			{
				_webProject = value;
			}
		}

		#endregion

		#region Private variables

		private WebProject _webProject;

		#endregion

		#region Current data container serialization

		/// <summary>
		/// Empty input and XML without a top-level root element are both ignored, leaving current
		/// values untouched; the text goes through invalid-character cleaning before it is parsed.
		/// </summary>
		protected void LoadValues(string values)
		{
			if (string.IsNullOrEmpty(values))
			{
				return;
			}

			XmlDocument document = new XmlDocument();
			document.LoadXml(NorvoFenXmlHelper.CleanInvalidXmlCharacters(values));
			XmlNode rootNode = document.SelectSingleNode("/root");
			if (rootNode == null)
			{
				return;
			}

			LoadValues(rootNode);
		}


		protected virtual string StoreValues()
		{
			XmlDocument document = XmlHelper.CreateDocument();
			XmlElement rootElement = document.CreateElement("root");
			document.AppendChild(rootElement);
			StoreValues(rootElement);
			return document.OuterXml;
		}


		/// <summary>
		/// Reads settings of the form &lt;settings&gt;&lt;add
		/// name="k"&gt;v&lt;/add&gt;&lt;/settings&gt;. Each add is written through the indexer in
		/// document order, so a repeated name is set again by the later entry.
		/// </summary>
		protected static StringStringDictionary LoadDynamicSettings(string values)
		{
			StringStringDictionary settings = new StringStringDictionary();
			if (string.IsNullOrEmpty(values))
			{
				return settings;
			}

			XmlDocument doc = new XmlDocument();
			doc.LoadXml(NorvoFenXmlHelper.CleanInvalidXmlCharacters(values));
			XmlNodeList nodeList = doc.SelectNodes("/settings/add");
			if (nodeList == null)
			{
				return settings;
			}

			string key;
			string value;
			foreach (XmlNode node in nodeList)
			{
				XmlHelper.ReadAttribute(out key, node.Attributes[ "name" ]);
				value = node.InnerText;
				settings[ key ] = value;
			}

			return settings;
		}


		/// <summary>
		/// Entries with null or empty values are left out, so {a:"1", b:""} becomes a single add
		/// for a, and b is absent when read back. A null dictionary gives an empty settings
		/// element.
		/// </summary>
		protected static string StoreDynamicSettings(StringStringDictionary dynamicSettings)
		{
			XmlDocument document = XmlHelper.CreateDocument();
			XmlElement settingsElement = document.CreateElement("settings");
			document.AppendChild(settingsElement);
			if (dynamicSettings != null)
			{
				foreach (string key in dynamicSettings.Keys)
				{
					string value = dynamicSettings[ key ];
					if (!string.IsNullOrEmpty(value))
					{
						XmlElement settingElement = document.CreateElement("add");
						settingElement.SetAttribute("name", key);
						settingElement.InnerText = value;
						settingsElement.AppendChild(settingElement);
					}
				}
			}

			return document.OuterXml;
		}

		#endregion

		#region Change Log support

		#region WriteChangeLogEntry

		/// <summary>
		/// Does nothing unless this entity implements IWebChangeLogProvider; when it does,
		/// WebProject must be non-null.
		/// </summary>
		protected void WriteChangeLogEntry(WebChangeLogOperationType type)
		{
			if (this is IWebChangeLogProvider)
			{
				this.WebProject.ChangeLogManager.StoreChange(this as IWebChangeLogProvider, type);
			}
		}

		#endregion

		#endregion

		#region Enterprise Services Notification Support

		/// <summary>
		/// Passes null as the workflow state; use the overload below when a workflow change went
		/// along with the store.
		/// </summary>
		protected void NotifyWebEntityStored()
		{
			WebProject.NotifyWebEntityStored(this, null);
		}


		protected void NotifyWebEntityStored(WorkflowState whatHappenedWithWorkflow)
		{
			WebProject.NotifyWebEntityStored(this, whatHappenedWithWorkflow);
		}

		#endregion
	}
}

/*
 * Reads, writes, looks up and imports macro scripts kept in two places: a database table, and XML
 * files in a "Macros" folder under the host's stationary folder. Every lookup goes through
 * GetAllMacroScripts(), which reads both sources again on each call, database first and then
 * files, so the first match comes from the database when both hold one. The XML shape is a
 * "macroScripts" root with "macroScript" children: SaveToXml writes it, and DoLoadFromXml and
 * ImportFromXml read it. Import replaces a macro that has the same object ID by deleting the old
 * one before storing the new one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml;
using Zeta.EnterpriseLibrary.Data.Caching;
using Zeta.EnterpriseLibrary.Common.IO;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Managers;
using NorvoFen.RuntimeBusinessLogic.Code.Macros;
using NorvoFen.RuntimeBusinessLogic.Code.AppHost;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Managers.Data;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using System.Text.RegularExpressions;

namespace NorvoFen.RuntimeBusinessLogic.Code.Macros
{
	public class MacroManager : WebManagerBase
	{
		/// <summary>
		/// Created on first read of Interpreter and reused for the life of this manager.
		/// </summary>
		private MacroInterpreter _interpreter;

		public MacroManager(WebProject webProject) : base(webProject)
		{
		}

		#region GetAllMacroScripts/2

		/// <summary>
		/// Any storage value other than WebDB or Global yields an empty array rather than null.
		/// </summary>
		public MacroScript[] GetAllMacroScripts(MacroScript.MacroStorageLocation storage)
		{
			if (storage == MacroScript.MacroStorageLocation.WebDB)
			{
				List<MacroScript> macros = new List<MacroScript>();

				// The query runs through Host.Current.WebProject's querier, while each script is
				// built with this manager's WebProject. The cache entry is tied to the
				// "MacroScript" table, and the ordering by type, event and name fixes which match
				// the first-match lookups return.
				DataTable table = Host.Current.WebProject.DataQuerier.ExecuteTable(
					@"SELECT *
					FROM [MacroScript] 
					ORDER BY [MacroType], [ForEvent], [Name]",
					new DataCacheInformation(new string[] { "MacroScript" })
				);

				if (table != null)
				{
					foreach(DataRow r in table.Rows)
					{
						MacroScript m = new MacroScript(this.WebProject, this);
						m.Load(r);

						macros.Add(m);
					}
				}

				return macros.ToArray();
			}
			else if (storage == MacroScript.MacroStorageLocation.Global)
			{
				// A missing folder yields an empty array, and only files ending in .xml are read.
				DirectoryInfo macroFolder = new DirectoryInfo(PathHelper.Combine(Host.Current.StationaryFolder.FullName, "Macros"));
				List<MacroScript> macros = new List<MacroScript>();

				if (macroFolder.Exists)
				{
					FileInfo[] files = macroFolder.GetFiles("*.xml");

					foreach (FileInfo file in files)
					{
						// Loaded through the one-argument overload, so each script is marked
						// Global and remembers this file path.
						MacroScript[] m = this.LoadFromFile(file.FullName);
						if (m != null)
							macros.AddRange(m);
					}
				}

				return macros.ToArray();
			}
			else
			{
				return (new List<MacroScript>()).ToArray();
			}
		}

		#endregion

		#region GetAllMacroScripts/0

		public MacroScript[] GetAllMacroScripts()
		{
			// Database scripts go first, so a lookup finds a database script before a file script
			// with the same key.
			MacroScript[] storageMacros = this.GetAllMacroScripts(MacroScript.MacroStorageLocation.WebDB);
			MacroScript[] globalMacros = this.GetAllMacroScripts(MacroScript.MacroStorageLocation.Global);

			List<MacroScript> macros = new List<MacroScript>();
			if (storageMacros != null)
				macros.AddRange(storageMacros);
			if (globalMacros != null)
				macros.AddRange(globalMacros);
			
			return macros.ToArray();
		}

		#endregion

		#region LoadFromFile/1

		public MacroScript[] LoadFromFile(string filePath)
		{
			return LoadFromFile(filePath, true);
		}

		#endregion


		#region LoadFromFile/2

		/// <summary>
		/// With markAsGlobal false, scripts are loaded as WebDB and the file path is not passed on.
		/// </summary>
		public MacroScript[] LoadFromFile(string filePath, bool markAsGlobal)
		{
			XmlDocument doc = Zeta.EnterpriseLibrary.Common.XmlHelper.LoadXmlDocumentFromFile(filePath);

			return DoLoadFromXml(doc, markAsGlobal, filePath);
		}

		#endregion

		#region LoadFromXml/1

		/// <summary>
		/// Scripts from a document with no file behind them are always treated as WebDB.
		/// </summary>
		public MacroScript[] LoadFromXml(XmlDocument doc)
		{
			return DoLoadFromXml(doc, false, null);
		}

		#endregion

		#region SaveToFile

		public void SaveToFile(MacroScript[] macros, string filePath)
		{
			XmlDocument doc = SaveToXml(macros);
			doc.Save(filePath);
		}

		#endregion

		#region SaveToXml

		/// <summary>
		/// A null array still produces a document holding just the empty root element.
		/// </summary>
		public XmlDocument SaveToXml(MacroScript[] macros)
		{
			XmlDocument doc = Zeta.EnterpriseLibrary.Common.XmlHelper.CreateDocument();
			XmlElement elRoot = doc.CreateElement("macroScripts");
			doc.AppendChild(elRoot);

			if (macros != null)
			{
				foreach (MacroScript macro in macros)
				{
					XmlElement elMacro = doc.CreateElement("macroScript");

					macro.StoreValues(elMacro);

					elRoot.AppendChild(elMacro);
				}
			}

			return doc;
		}

		#endregion

		#region GetMacroScriptByID

		/// <summary>
		/// Linear scan over a fresh load of both sources; returns null when nothing matches.
		/// </summary>
		public MacroScript GetMacroScriptByID(int id)
		{
			MacroScript[] macros = this.GetAllMacroScripts();
			if (macros != null)
			{
				foreach (MacroScript macro in macros)
				{
					if (macro.ID == id)
					{
						return macro;
					}
				}
			}

			return null;
		}

		#endregion

		#region GetMacroScriptByObjectID

		public MacroScript GetMacroScriptByObjectID(string objectID)
		{
			MacroScript[] macros = this.GetAllMacroScripts();
			if (macros != null)
			{
				foreach (MacroScript macro in macros)
				{
					if (macro.ObjectID == objectID)
					{
						return macro;
					}
				}
			}

			return null;
		}

		#endregion

		#region GetMacroScriptByEventType

		/// <summary>
		/// Only EventHandler scripts for the given event count. With OnlyActive, inactive matches
		/// are skipped so a later active one can be returned; any other mode returns the first
		/// match whether active or not.
		/// </summary>
		public MacroScript GetMacroScriptByEventType(MacroScript.MacroEvent evt, PageRetrieveActiveMode activeMode)
		{
			MacroScript[] macros = this.GetAllMacroScripts();
			if (macros != null)
			{
				foreach (MacroScript macro in macros)
				{
					if (macro.Type == MacroScript.MacroType.EventHandler && macro.ForEvent == evt)
					{
						if (activeMode == PageRetrieveActiveMode.OnlyActive)
						{
							if (macro.IsActive)
								return macro;
							else
								continue;
						}
						else
						{
							return macro;
						}
					}
				}
			}

			return null;
		}

		#endregion

		#region GenerateMacroScriptObjectID

		public string GenerateMacroScriptObjectID(MacroScript macro)
		{
			return this.MakeValidMacroScriptObjectID(macro.Name, macro.ID);
		}

		#endregion

		#region MakeValidMacroScriptObjectID

		/// <summary>
		/// Keeps letters, digits and underscores, then drops a leading non-letter. For example,
		/// "My-Macro 1" becomes "MyMacro1", and "9abc" becomes "abc". An empty or whitespace name
		/// gets a random ID.
		/// </summary>
		public string MakeValidMacroScriptObjectID(string name, int ignoreID)
		{
			name = name.Trim();
			if (string.IsNullOrEmpty(name))
				return GetRandoObjectID();

			Regex regexRemove = new Regex(@"[^_a-z0-9]", RegexOptions.IgnoreCase);
			Regex regexRemove2 = new Regex(@"[^_a-z]", RegexOptions.IgnoreCase);

			name = regexRemove.Replace(name, string.Empty);
			if (name.Length >= 1)
			{
				string firstLetter = regexRemove2.Replace(name.Substring(0, 1), string.Empty);
				if (name.Length > 1)
					name = firstLetter + name.Substring(1);
				else
					name = firstLetter;
			}

			// ignoreID lets a macro keep its own object ID when it is renamed to the same value.
			if (!this.IsMacroScriptObjectIDInUse(name, ignoreID))
				return name;

			name = name.Trim();
			if (string.IsNullOrEmpty(name))
				return GetRandoObjectID();

			string tmp = name;
			int index = 0;
			string newName;
			bool chk;
			do 
			{
				// Index 0 rechecks the bare name, and indexes 1 through 10 try suffixed names.
				// Once index passes 10 the loop gives up and returns a random ID.
				if (index > 10)
				{
					return GetRandoObjectID();
				}
				if (index == 0)
					newName = tmp;
				else
					newName = string.Format("{0}_{1:00}", tmp, index);

				index++;
				chk = IsMacroScriptObjectIDInUse(newName, ignoreID);
			}
			while(chk);

			return newName;
		}

		#endregion

		#region IsMacroScriptObjectIDInUse

		/// <summary>
		/// Compares with ordinal string equality, so the check is case-sensitive. The macro whose
		/// ID equals ignoreID is never counted.
		/// </summary>
		public bool IsMacroScriptObjectIDInUse(string objectID, int ignoreID)
		{
			MacroScript[] macros = this.GetAllMacroScripts();
			if (macros != null)
			{
				foreach (MacroScript macro in macros)
				{
					if (macro.ObjectID == objectID && macro.ID != ignoreID)
					{
						return true;
					}
				}
			}

			return false;
		}

		#endregion

		#region ExportToXml/0

		public XmlDocument ExportToXml()
		{
			return this.ExportToXml(MacroScript.MacroStorageLocation.WebDB);
		}

		#endregion

		#region ExportToXml/1

		public void ExportToXml(string filePath)
		{
			XmlDocument doc = this.ExportToXml();
			doc.Save(filePath);
		}

		#endregion

		#region ExportToXml/2

		/// <summary>
		/// Any storage value other than WebDB or Global returns null instead of a document.
		/// </summary>
		public XmlDocument ExportToXml(MacroScript.MacroStorageLocation storage)
		{
			if (storage == MacroScript.MacroStorageLocation.WebDB)
			{
				return this.SaveToXml(this.GetAllMacroScripts(MacroScript.MacroStorageLocation.WebDB));
			}
			else if (storage == MacroScript.MacroStorageLocation.Global)
			{
				return this.SaveToXml(this.GetAllMacroScripts(MacroScript.MacroStorageLocation.Global));
			}
			else
			{
				return null;
			}
		}

		#endregion

		#region ExportToXml/3

		public void ExportToXml(string filePath, MacroScript.MacroStorageLocation storage)
		{
			XmlDocument doc = this.ExportToXml(storage);
			doc.Save(filePath);
		}

		#endregion

		#region ImportFromXml/1

		/// <summary>
		/// Each entry is loaded as WebDB, and entries without an object ID are skipped. Deleting
		/// first means the Store that follows does not leave two macros with the same object ID.
		/// </summary>
		public void ImportFromXml(XmlDocument doc)
		{
			XmlNodeList scripts = doc.SelectNodes("/macroScripts/macroScript");
			if (scripts != null)
			{
				foreach (XmlNode script in scripts)
				{
					MacroScript m = new MacroScript(this.WebProject, this);
					m.LoadValues(script, MacroScript.MacroStorageLocation.WebDB, null);

					if (!string.IsNullOrEmpty(m.ObjectID))
					{
						// first delete the old macro ...
						MacroScript oldMacro = this.GetMacroScriptByObjectID(m.ObjectID);
						if (oldMacro != null)
							oldMacro.Delete();

						// then insert the new one ...
						m.Store();
					}
				}
			}
		}

		#endregion

		#region ImportFromXml/2

		public void ImportFromXml(string filePath)
		{
			XmlDocument doc = Zeta.EnterpriseLibrary.Common.XmlHelper.LoadXmlDocumentFromFile(filePath);
			this.ImportFromXml(doc);
		}

		#endregion

		#region Interpreter

		/// <summary>
		/// Exposes the interpreter through the IMacroPlugIn interface and creates it lazily, so a
		/// manager that never runs macros never builds one.
		/// </summary>
		public IMacroPlugIn Interpreter
		{
			get
			{
				if(_interpreter == null)
				{
					_interpreter = new MacroInterpreter(this.WebProject, this);
				}

				return _interpreter;
			}
		}

		#endregion


		#region DoLoadFromXml

		/// <summary>
		/// Entries whose loaded ObjectID is null or empty are dropped from the result.
		/// </summary>
		private MacroScript[] DoLoadFromXml(XmlNode doc, bool markAsGlobal, string refFilePath)
		{
			List<MacroScript> macros = new List<MacroScript>();

			XmlNodeList scripts = doc.SelectNodes("/macroScripts/macroScript");
			if (scripts != null)
			{
				foreach (XmlNode script in scripts)
				{
					MacroScript m = new MacroScript(this.WebProject, this);
					if (markAsGlobal)
						m.LoadValues(script, MacroScript.MacroStorageLocation.Global, refFilePath);
					else
						m.LoadValues(script, MacroScript.MacroStorageLocation.WebDB, null);

					if (!string.IsNullOrEmpty(m.ObjectID))
						macros.Add(m);
				}
			}

			return macros.ToArray();
		}

		#endregion

		#region GetRandoObjectID

		/// <summary>
		/// The "F" prefix makes the ID start with a letter, like sanitized names do. It is followed
		/// by the GUID's 32 hex digits with no hyphens.
		/// </summary>
		private static string GetRandoObjectID()
		{
			return "F" + Guid.NewGuid().ToString("N");
		}

		#endregion
	}
}

/*
 * Holds the data that travels with a sent project package: the content archive name and size, the
 * receiver's mail address and body, the sender's license, the sent date, web project details and a
 * list of template projects. A new instance starts with fresh random identifiers, the current
 * version and the local time of construction. LoadFromFile and LoadFromString parse XML and hand
 * it to LoadFromXml, which overwrites the fields from a root element's attributes and child
 * elements. StoreToXml builds the matching document, and StoreToFile, StoreToString and
 * StoreToBytes each put that document out in a different form.
 */
using System;

namespace NorvoFen.BackendRuntime.Code
{
	[Serializable]
	public sealed class SendReceiveProjectInfoXmlFile
	{
		/// <summary>
		/// A GUID in "N" format is 32 hex digits with no hyphens or braces; each new instance gets
		/// its own, and LoadFromXml replaces it with the stored one.
		/// </summary>
		private string _uniqueID = Guid.NewGuid().ToString("N");
		private int _version = CurrentVersion;
		private int _totalContentFileSizeBytes;
		/// <summary>
		/// Built from a second, separate GUID, so it differs from the unique ID: 32 hex digits
		/// followed by ".zip".
		/// </summary>
		private string _contentFileName = Guid.NewGuid().ToString("N") + ".zip";
		private string _receiverEMailAddress;
		private string _receiverEMailBody;
		private string _senderLicenseName;
		private string _senderLicenseNumber;
		/// <summary>
		/// Local time at construction; SentDate has no setter, so only LoadFromXml can change it
		/// afterwards.
		/// </summary>
		private DateTime _sentDate = DateTime.Now;

		private string _webProjectName;
		private string _webProjectBaseFolderPath;
		private bool _isWebProjectContained;
		private bool _areWebProjectAssetsContained;

		/// <summary>
		/// Readonly reference, so the same list object lives for the whole instance; loading clears
		/// and refills it rather than replacing it.
		/// </summary>
		private readonly System.Collections.Generic.List<TemplateProjectInfo> _containedTemplateProjects = new System.Collections.Generic.List<TemplateProjectInfo>();

		public void LoadFromXml(System.Xml.XmlDocument doc)
		{
			System.Xml.XmlNode nRoot = doc.SelectSingleNode("root");
			// Without a root element nothing is read, and every field, the template list included,
			// keeps its earlier value.
			if (nRoot != null)
			{
				// Each field is passed as out, so the helper must assign it before returning
				// normally; the constructor defaults are therefore replaced even where an
				// attribute is absent, by whatever the helper yields in that case.
				Ralvenor.EnterpriseLibrary.Common.XmlHelper.ReadAttribute(out _version, nRoot.Attributes["version"]);
				Ralvenor.EnterpriseLibrary.Common.XmlHelper.ReadAttribute(out _totalContentFileSizeBytes, nRoot.Attributes["totalContentFileSizeBytes"]);
				Ralvenor.EnterpriseLibrary.Common.XmlHelper.ReadAttribute(out _uniqueID, nRoot.Attributes["uniqueID"]);
				Ralvenor.EnterpriseLibrary.Common.XmlHelper.ReadAttribute(out _contentFileName, nRoot.Attributes["contentFileName"]);
				Ralvenor.EnterpriseLibrary.Common.XmlHelper.ReadAttribute(out _receiverEMailAddress, nRoot.Attributes["receiverEMailAddress"]);
				Ralvenor.EnterpriseLibrary.Common.XmlHelper.ReadAttribute(out _senderLicenseName, nRoot.Attributes["senderLicenseName"]);
				Ralvenor.EnterpriseLibrary.Common.XmlHelper.ReadAttribute(out _senderLicenseNumber, nRoot.Attributes["senderLicenseNumber"]);
				// sentDate is written in the round-trip format, which parses the same under every
				// culture; files written before that hold DateTime.ToString() text of the sender's
				// culture and are read as before.
				Ralvenor.EnterpriseLibrary.Common.XmlHelper.ReadAttribute(out _sentDate, nRoot.Attributes["sentDate"]);
				Ralvenor.EnterpriseLibrary.Common.XmlHelper.ReadAttribute(out _webProjectName, nRoot.Attributes["webProjectName"]);
				Ralvenor.EnterpriseLibrary.Common.XmlHelper.ReadAttribute(out _webProjectBaseFolderPath, nRoot.Attributes["webProjectBaseFolderPath"]);
				Ralvenor.EnterpriseLibrary.Common.XmlHelper.ReadAttribute(out _isWebProjectContained, nRoot.Attributes["isWebProjectContained"]);
				Ralvenor.EnterpriseLibrary.Common.XmlHelper.ReadAttribute(out _areWebProjectAssetsContained, nRoot.Attributes["areWebProjectAssetsContained"]);

				// The mail body is a child element rather than an attribute; when the element is
				// missing, the previous body is kept, unlike the attribute-backed fields.
				System.Xml.XmlNode nReceiverEMailBody = nRoot.SelectSingleNode("receiverEMailBody");
				if (nReceiverEMailBody != null)
				{
					_receiverEMailBody = nReceiverEMailBody.InnerText;
				}

				System.Xml.XmlNodeList nlTemplateProjects = nRoot.SelectNodes("templateProject");
				// Cleared before the loop so that loading twice does not duplicate entries;
				// callers holding the list from ContainedTemplateProjects see the new contents.
				_containedTemplateProjects.Clear();
				if (nlTemplateProjects != null)
				{
					foreach (System.Xml.XmlNode nTemplateProject in nlTemplateProjects)
					{
						string baseFolderPath;
						Ralvenor.EnterpriseLibrary.Common.XmlHelper.ReadAttribute(out baseFolderPath, nTemplateProject.Attributes["baseFolderPath"]);

						string folderName;
						Ralvenor.EnterpriseLibrary.Common.XmlHelper.ReadAttribute(out folderName, nTemplateProject.Attributes["folderName"]);

						string symbolicName;
						Ralvenor.EnterpriseLibrary.Common.XmlHelper.ReadAttribute(out symbolicName, nTemplateProject.Attributes["symbolicName"]);

						// Each templateProject element yields one entry, added in document order.
						var fti = new TemplateProjectInfo
							{
								BaseFolderPath = baseFolderPath,
								FolderName = folderName,
								SymbolicName = symbolicName
							};
						_containedTemplateProjects.Add(fti);
					}
				}
			}
		}

		public void LoadFromFile(System.IO.FileInfo filePath)
		{
			var xml = new System.Xml.XmlDocument();
			// A null resolver keeps the loader from fetching external DTDs or entities that the
			// file refers to.
			xml.XmlResolver = null;
			xml.Load(filePath.FullName);
			LoadFromXml(xml);
		}

		public void LoadFromString(string s)
		{
			var xml = new System.Xml.XmlDocument();
			xml.XmlResolver = null;
			xml.LoadXml(s);
			LoadFromXml(xml);
		}

		/// <summary>
		/// Attributes go on root in a fixed order that differs from the load order; LoadFromXml
		/// looks them up by name, so the order does not matter when reading back.
		/// </summary>
		public System.Xml.XmlDocument StoreToXml()
		{
			System.Xml.XmlDocument doc = Ralvenor.EnterpriseLibrary.Common.XmlHelper.CreateDocument(System.Text.Encoding.UTF8);

			System.Xml.XmlElement nRoot = doc.CreateElement("root");
			doc.AppendChild(nRoot);

			System.Xml.XmlAttribute a = doc.CreateAttribute("totalContentFileSizeBytes");
			a.InnerText = _totalContentFileSizeBytes.ToString();
			nRoot.Attributes.Append(a);

			a = doc.CreateAttribute("version");
			a.InnerText = _version.ToString();
			nRoot.Attributes.Append(a);

			a = doc.CreateAttribute("uniqueID");
			a.InnerText = _uniqueID;
			nRoot.Attributes.Append(a);

			a = doc.CreateAttribute("contentFileName");
			a.InnerText = _contentFileName;
			nRoot.Attributes.Append(a);

			a = doc.CreateAttribute("receiverEMailAddress");
			a.InnerText = _receiverEMailAddress;
			nRoot.Attributes.Append(a);

			a = doc.CreateAttribute("senderLicenseName");
			a.InnerText = _senderLicenseName;
			nRoot.Attributes.Append(a);

			a = doc.CreateAttribute("senderLicenseNumber");
			a.InnerText = _senderLicenseNumber;
			nRoot.Attributes.Append(a);

			a = doc.CreateAttribute("sentDate");
			// Written with the round-trip specifier, so a receiver with another culture reads the
			// same date; LoadFromXml must be able to parse this same text.
			a.InnerText = _sentDate.ToString("o");
			nRoot.Attributes.Append(a);

			a = doc.CreateAttribute("webProjectName");
			a.InnerText = _webProjectName;
			nRoot.Attributes.Append(a);

			a = doc.CreateAttribute("webProjectBaseFolderPath");
			a.InnerText = _webProjectBaseFolderPath;
			nRoot.Attributes.Append(a);

			a = doc.CreateAttribute("isWebProjectContained");
			// Boolean.ToString writes "True" or "False".
			a.InnerText = _isWebProjectContained.ToString();
			nRoot.Attributes.Append(a);

			a = doc.CreateAttribute("areWebProjectAssetsContained");
			a.InnerText = _areWebProjectAssetsContained.ToString();
			nRoot.Attributes.Append(a);

			// Written even when the body is unset, so every stored document has this element.
			System.Xml.XmlElement nReceiverEMailBody = doc.CreateElement("receiverEMailBody");
			nRoot.AppendChild(nReceiverEMailBody);
			nReceiverEMailBody.InnerText = _receiverEMailBody;

			// One templateProject child per list entry, in list order, which LoadFromXml restores.
			foreach (TemplateProjectInfo fti in _containedTemplateProjects)
			{
				System.Xml.XmlElement nTemplateProject = doc.CreateElement("templateProject");
				nRoot.AppendChild(nTemplateProject);

				a = doc.CreateAttribute("folderName");
				a.InnerText = fti.FolderName;
				nTemplateProject.Attributes.Append(a);

				a = doc.CreateAttribute("symbolicName");
				a.InnerText = fti.SymbolicName;
				nTemplateProject.Attributes.Append(a);

				a = doc.CreateAttribute("baseFolderPath");
				a.InnerText = fti.BaseFolderPath;
				nTemplateProject.Attributes.Append(a);
			}

			return doc;
		}

		public void StoreToFile(System.IO.FileInfo filePath)
		{
			// Any existing file is removed first, and the document is then saved to the same path.
			if (filePath.Exists) filePath.Delete();

			System.Xml.XmlDocument x = StoreToXml();
			x.Save(filePath.FullName);
		}

		public string StoreToString()
		{
			System.Xml.XmlDocument x = StoreToXml();
			// OuterXml gives the whole document as one string, with no indentation added.
			return x.OuterXml;
		}

		public byte[] StoreToBytes()
		{
			System.Xml.XmlDocument x = StoreToXml();
			var ms = new System.IO.MemoryStream();
			x.Save(ms);
			ms.Seek(0, System.IO.SeekOrigin.Begin);
			// ToArray copies the whole content of the stream into a new array.
			return ms.ToArray();
		}

		public static string WebServiceMagic
		{
			// Fixed string, the same on every call; nothing in this class reads it.
			get { return "{F8237A49-17A0-473f-AE41-86ACE092CA72}"; }
		}

		/// <summary>
		/// 80 = 8.0
		/// </summary>
		public static int CurrentVersion
		{
			// New instances store this value in _version, so a freshly built file is written with
			// version 80 unless a load replaces it.
			get { return 80; }
		}

		public string UniqueID
		{
			get { return _uniqueID; }
		}

		public int Version
		{
			get { return _version; }
		}

		public decimal VersionDecimal
		{
			// Divides by 10 in decimal arithmetic and keeps one decimal place: 80 gives 8.0, and
			// 75 gives 7.5.
			get { return Math.Round(Version/10.0m, 1); }
		}

		public int TotalContentFileSizeBytes
		{
			get { return _totalContentFileSizeBytes; }
			set { _totalContentFileSizeBytes = value; }
		}

		public string ContentFileName
		{
			get
			{
				return _contentFileName;
			}
			set { _contentFileName = value; }
		}

		public string ReceiverEMailAddress
		{
			get
			{
				return _receiverEMailAddress;
			}
			set { _receiverEMailAddress = value; }
		}

		public string ReceiverEMailBody
		{
			get
			{
				return _receiverEMailBody;
			}
			set
			{
				_receiverEMailBody = value;
			}
		}

		public string SenderLicenseName
		{
			get
			{
				return _senderLicenseName;
			}
			set { _senderLicenseName = value; }
		}

		public string SenderLicenseNumber
		{
			get
			{
				return _senderLicenseNumber;
			}
			set { _senderLicenseNumber = value; }
		}

		public DateTime SentDate
		{
			get { return _sentDate; }
		}

		public string WebProjectBaseFolderPath
		{
			get { return _webProjectBaseFolderPath; }
			set { _webProjectBaseFolderPath = value; }
		}

		public string WebProjectName
		{
			get { return _webProjectName; }
			set { _webProjectName = value; }
		}

		public bool IsWebProjectContained
		{
			get { return _isWebProjectContained; }
			set { _isWebProjectContained = value; }
		}

		public bool AreWebProjectAssetsContained
		{
			get { return _areWebProjectAssetsContained; }
			set { _areWebProjectAssetsContained = value; }
		}

		/// <summary>
		/// Returns the live list, not a copy: entries added or removed through it are what
		/// StoreToXml writes.
		/// </summary>
		public System.Collections.Generic.List<NorvoFen.BackendRuntime.Code.SendReceiveProjectInfoXmlFile.TemplateProjectInfo> ContainedTemplateProjects
		{
			get { return _containedTemplateProjects; }
		}

		/// <summary>
		/// One template project entry, made of three strings that are read from and written to the
		/// attributes of a templateProject element.
		/// </summary>
		[Serializable]
		public sealed class TemplateProjectInfo
		{
			private string _folderName;

			public string FolderName
			{
				get { return _folderName; }
				set { _folderName = value; }
			}

			public string SymbolicName { get; set; }

			public string BaseFolderPath { get; set; }

			public override string ToString()
			{
				// Returns only the folder name; SymbolicName and BaseFolderPath play no part in
				// it.
				return _folderName;
			}
		}
	}
}

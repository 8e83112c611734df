/*
 * Extends the image asset with an import format, a deletion-protection flag and a transformations
 * XML string. All three are persisted in the "imageImportFormat" and "extendedImageProperties"
 * elements. Each property accessor calls CheckReadRawValuesXml first. Per-language descriptions
 * and alt texts live in DynamicSettings under "Description-xx" and "AltText-xx" keys. An empty
 * language becomes "de", and values set for "de" are also mirrored into Description and AltText.
 * Delete refuses protected images and only acts when the project is writable.
 */
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools.Imaging;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Dependencies;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Properties;
using ZetaShortPaths;
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images {
	public sealed class WebImageAsset: WebImageAssetBase {
		WebImageImportFormat _importFormat = new WebImageImportFormat();
		bool _isNotDeletable;
		string? _transformationsXml;

		public WebImageAsset(WebProject project)
			: base(project) {}
		internal WebImageImportFormat ImportFormat {
			get {
				// Settings from the raw XML are read on first access; the setter reads them too, so a
				// value set first is not replaced by a later read.
				CheckReadRawValuesXml();
				return _importFormat;
			}
			set {
				CheckReadRawValuesXml();
				_importFormat = value;
			}
		}
		public string? TransformationsXml {
			get {
				CheckReadRawValuesXml();
				return _transformationsXml;
			}
			set {
				CheckReadRawValuesXml();
				_transformationsXml = value;
			}
		}
		public bool IsNotDeletable {
			get {
				CheckReadRawValuesXml();
				return _isNotDeletable;
			}
			set {
				CheckReadRawValuesXml();
				_isNotDeletable = value;
			}
		}
		/// <summary>
		/// Order matters: the protection check throws before anything else. In any mode other than
		/// Writable the call does nothing at all. Dependencies are checked unless storeInformation
		/// says not to, then the base record is deleted and finally the files.
		/// </summary>
		public override void Delete(StoreInformation? storeInformation) {
			if (IsNotDeletable)
				throw new CannotDeleteProtectedImageException(Resources.ImageProtected);
			if (WebProject.ReadOnlyMode == ReadOnlyMode.Writable) {
				if (storeInformation == null || storeInformation.MustCheckDependencies)
					WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.BeforeDelete, storeInformation);
				LogAndTraceHelper.LogInfo("Lösche Bild mit Content-Copy „" + GetVisualOutputFileName(ImageFileVersion.ContentCopy) + "“.");
				base.Delete(storeInformation);
				DeleteAllFiles();
			}
		}
		/// <summary>
		/// NoPhysicalFile copies only the settings and calls ResetUnique on the copy. Every other
		/// option goes through WebImageAssetImportController.Copy, which also receives the source
		/// asset.
		/// </summary>
		public WebImageAsset Clone(CloneOptions cloneOptions, StoreInformation? storeInformation) {
			if (cloneOptions == CloneOptions.NoPhysicalFile) {
				var i = new WebImageAsset(WebProject);
				i.CopyFrom(this, storeInformation);
				i.ResetUnique();
				return i;
			} else {
				if (WebProject == null)
					throw new System.InvalidOperationException("WebProject is null");

				var i = new WebImageAsset(WebProject);
				WebImageAssetImportController.Copy(storeInformation, i, this, -1);
				return i;
			}
		}
		public override void LoadValues(XmlNode root) {
			base.LoadValues(root);
			// A missing element leaves the current field values untouched. Missing attributes are
			// read with false and null as their fallback values.
			var n = root.SelectSingleNode("imageImportFormat");
			if (n != null)
				_importFormat.LoadValues(n);
			n = root.SelectSingleNode("extendedImageProperties");
			if (n?.Attributes != null) {
				XmlHelper.ReadAttribute(out _isNotDeletable, n.Attributes["isNotDeletable"], false);
				XmlHelper.ReadAttribute(out _transformationsXml, n.Attributes["transformationsXml"], null);
			}
		}
		public override void StoreValues(XmlElement root) {
			base.StoreValues(root);
			var xdoc = root.OwnerDocument;
			if (xdoc == null)
				throw new NullReferenceException();
			var e = xdoc.CreateElement("imageImportFormat");
			root.AppendChild(e);
			_importFormat.StoreValues(e);
			e = xdoc.CreateElement("extendedImageProperties");
			root.AppendChild(e);
			// The flag is written as "True" or "False".
			e.SetAttribute("isNotDeletable", System.Convert.ToString(_isNotDeletable));
			e.SetAttribute("transformationsXml", _transformationsXml);	
		}
		public override void CopyFrom(WebObjectBase source, StoreInformation? storeInformation) {
			base.CopyFrom(source, storeInformation);
			if (!ReferenceEquals(source, this)) {
				if (source is WebImageAsset i2) {
					// The import format is copied into a new instance, not shared with the source.
					_importFormat = CopyImportFormat(i2._importFormat);
					_isNotDeletable = i2._isNotDeletable;
					_transformationsXml = i2._transformationsXml;
				}
			}
		}
		/// <summary>
		/// The copy is made through an XML round trip, so it carries exactly what StoreValues
		/// writes and LoadValues reads.
		/// </summary>
		private static WebImageImportFormat CopyImportFormat(WebImageImportFormat source) {
			var doc = new XmlDocument();
			var e = doc.CreateElement("imageImportFormat");
			doc.AppendChild(e);
			source.StoreValues(e);
			var copy = new WebImageImportFormat();
			copy.LoadValues(e);
			return copy;
		}
		public void SetDynamicDescription(WebProjectFolder pf, string? text) {
			SetDynamicDescription(pf.Language2, text);
		}
		/// <summary>
		/// For example, ("DE", "x") writes the key "Description-DE" and also sets Description,
		/// because the "de" comparison ignores case.
		/// </summary>
		public void SetDynamicDescription(string? language2, string? text) {
			if (string.IsNullOrEmpty(language2))
				language2 = "de";
			DynamicSettings["Description-" + language2] = text;
			if (language2.EqualsNoCase("de"))
				Description = text;
		}
		public string? GetDynamicDescription(string? language2) {
			if (string.IsNullOrEmpty(language2))
				language2 = "de";
			var s = DynamicSettings["Description-" + language2];
			if (string.IsNullOrEmpty(s) && string.IsNullOrEmpty(language2))
				s = GetDynamicDescription("de");
			// An empty or missing language-specific value falls back to Description. For example,
			// "en" with no "Description-en" entry returns Description.
			if (!string.IsNullOrEmpty(s))
				return s;
			return Description;
		}
		internal MultiLanguageText[] GetAllDynamicDescriptions() {
			// Entries with empty values are skipped. The language comes from the key suffix, so
			// "Description-en" yields Language2 "en".
			return DynamicSettings
				.Where(ds => ds.Key.StartsWith("Description-") && !string.IsNullOrEmpty(ds.Value))
				.Select(ds => new MultiLanguageText { Language2 = ds.Key.Substring("Description-".Length), Text = ds.Value ?? string.Empty })
				.ToArray();
		}
		internal MultiLanguageText[] GetAllDynamicAltTexts() {
			return DynamicSettings
				.Where(ds => ds.Key.StartsWith("AltText-") && !string.IsNullOrEmpty(ds.Value))
				.Select(ds => new MultiLanguageText { Language2 = ds.Key.Substring("AltText-".Length), Text = ds.Value ?? string.Empty })
				.ToArray();
		}
		public override string? GetDynamicDescription(WebProjectFolder? pf) {
			return GetDynamicDescription(pf?.Language2);
		}
		public void SetDynamicAltText(WebProjectFolder? pf, string? text) {
			SetDynamicAltText(pf?.Language2, text);
		}
		public void SetDynamicAltText(string? language2, string? text) {
			if (string.IsNullOrEmpty(language2))
				language2 = "de";
			DynamicSettings["AltText-" + language2] = text;
			if (language2.EqualsNoCase("de"))
				AltText = text;
		}
		/// <summary>
		/// This follows the same rules as GetDynamicDescription, with AltText as the final
		/// fallback.
		/// </summary>
		public string? GetDynamicAltText(string? language2) {
			if (string.IsNullOrEmpty(language2))
				language2 = "de";
			var s = DynamicSettings["AltText-" + language2];
			if (string.IsNullOrEmpty(s) && string.IsNullOrEmpty(language2))
				s = GetDynamicAltText("de");
			if (!string.IsNullOrEmpty(s))
				return s;
			return AltText;
		}
		public string? GetDynamicAltText(WebProjectFolder pf) {
			return GetDynamicAltText(pf?.Language2);
		}

		/// <summary>
		/// Stored under the plain "AltText" key, separate from the per-language "AltText-xx" keys.
		/// It is set only through the "de" path of SetDynamicAltText.
		/// </summary>
		string? AltText {
			get {
				return DynamicSettings["AltText"];
			}
			set {
				DynamicSettings["AltText"] = value;
			}
		}
	}
}

/*
 * Defines a resizable multi-line WYSIWYG HTML editor field that can carry extra toolbar buttons
 * read from the style's JSON. LoadFromJson fills ToolBarButtons after the base load has run.
 * PreparedToolBarButtons then wraps each button and its menu items in objects whose icon paths are
 * resolved against the folder the style was loaded from.
 */
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls.HtmlEditorToolbarButtons;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;
using ZetaShortPaths;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls
{
	public class WebStyleFieldDefinitionHtmlWysiwygEditor : WebStyleFieldDefinitionBaseMultiLine
	{
		public WebStyleFieldDefinitionHtmlWysiwygEditor(IArticleStyleLike style)
			: base(StyleFieldType.HtmlWysiwygEditor, style)
		{
		}

		public override bool IsCapableOfBeingResizedInY => true;
		public override bool IsHtmlFieldType => true;

		[JsonIgnore]
		public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider =>
			new StyleFieldDefinitionPropertyGridProviderHtmlWysiwygEditor(this);

		public bool MinimalEditor
		{
			get => ConvertHelper.ToBoolean(DynamicSettings["minimalEditor"]);
			set => DynamicSettings["minimalEditor"] = value.ToString();
		}

		/// <summary>
		/// Stays null until LoadFromJson runs. After that it is not null, because every branch of
		/// the load assigns at least an empty array.
		/// </summary>
		public EditorToolBarButton[] ToolBarButtons { get; private set; }

		/// <summary>
		/// A null ToolBarButtons yields an empty array, and the preparation runs again on every
		/// read.
		/// </summary>
		public PreparedEditorToolBarButton[] PreparedToolBarButtons => ToolBarButtons?
			.Select(prepareOneButton)
			.ToArray() ?? [];

		private PreparedEditorToolBarButton prepareOneButton(EditorToolBarButton button)
		{
			// Icon file names are joined to Style.LoadedFromJsonFolderPath, and when Style is
			// null, null is passed as the folder to ZspPathHelper.CombineFile. A null or
			// zero-length MenuItems gives an empty array.
			var r = new PreparedEditorToolBarButton
			{
				Button = button,
				IconFilePath = ZspPathHelper.CombineFile(Style?.LoadedFromJsonFolderPath, button.IconFileName),
				MenuItems = button.MenuItems != null && button.MenuItems.Length > 0 ? button.MenuItems.Select(mi => new PreparedEditorToolBarButtonMenuItem
				{
					MenuItem = mi,
					IconFilePath = ZspPathHelper.CombineFile(Style?.LoadedFromJsonFolderPath, mi.IconFileName)
				}).ToArray() : []
			};

			return r;
		}

		public override void LoadFromJson(JObject j, string folderPath)
		{
			base.LoadFromJson(j, folderPath);

			// A missing key, or one whose value is not a JSON array, gives an empty array, as does
			// a null deserialization result.
			ToolBarButtons = j["additionalToolBarButtons"] is not JArray jArr ? [] : jArr.ToObject<EditorToolBarButton[]>() ?? [];
		}
	}
}

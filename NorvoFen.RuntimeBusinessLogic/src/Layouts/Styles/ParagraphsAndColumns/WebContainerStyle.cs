/*
 * Keeps a container's style in a string-to-string settings bag, DynamicSettings, which is the only
 * store behind the typed dialog properties. Each getter parses the stored text again on every
 * read, and each setter writes the value back as text. Field definitions sit in an internal list
 * that other code in the assembly fills, and callers see them as an array; JSON serialization
 * skips both. Unlike the page, paragraph and column styles, it has no Clone, and its settings bag
 * cannot be replaced, only changed in place.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;

using Conv = Ralvenor.VoyagerLibrary.Common.ConvertHelper;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.ParagraphsAndColumns
{
	public sealed class WebContainerStyle : IArticleStyleLike
	{
		public string LoadedFromJsonFolderPath { get; set; }
		public string WidgetName => string.Empty;

		[ JsonIgnore ]
		public Styles.Definitions.FieldDefinitions.Base.WebStyleFieldDefinitionBase[] FieldDefinitions
		{
			get { return RealFieldDefinitions.ToArray(); }
		}

		public StringStringDictionary DynamicSettings { get; } = new StringStringDictionary();

		/// <summary>
		/// Enum setters store the member name, and the number and flag setters format with the
		/// invariant culture, so the stored text does not depend on the thread culture.
		/// </summary>
		public DialogSizeType DialogWidthType { get { return Conv.ToEnum<DialogSizeType>( DynamicSettings[ "DialogWidthType" ], DialogSizeType.Pixel ); } set { DynamicSettings[ "DialogWidthType" ] = value.ToString(); } }
		public int DialogWidthValue { get { return Conv.ToInt32( DynamicSettings[ "DialogWidthValue" ] ); } set { DynamicSettings[ "DialogWidthValue" ] = value.ToString(System.Globalization.CultureInfo.InvariantCulture); } }
		public bool UseDialogWidth { get { return Conv.ToBoolean( DynamicSettings[ "UseDialogWidth" ] ); } set { DynamicSettings[ "UseDialogWidth" ] = value.ToString(System.Globalization.CultureInfo.InvariantCulture); } }

		public DialogSizeType DialogHeightType { get { return Conv.ToEnum<DialogSizeType>( DynamicSettings[ "DialogHeightType" ], DialogSizeType.Pixel ); } set { DynamicSettings[ "DialogHeightType" ] = value.ToString(); } }
		public int DialogHeightValue { get { return Conv.ToInt32( DynamicSettings[ "DialogHeightValue" ] ); } set { DynamicSettings[ "DialogHeightValue" ] = value.ToString(System.Globalization.CultureInfo.InvariantCulture); } }
		public bool UseDialogHeight { get { return Conv.ToBoolean( DynamicSettings[ "UseDialogHeight" ] ); } set { DynamicSettings[ "UseDialogHeight" ] = value.ToString(System.Globalization.CultureInfo.InvariantCulture); } }
		public bool UserCanResizeDialog { get { return Conv.ToBoolean( DynamicSettings[ "UserCanResizeDialog" ], true ); } set { DynamicSettings[ "UserCanResizeDialog" ] = value.ToString(System.Globalization.CultureInfo.InvariantCulture); } }

		/// <summary>
		/// This key starts with a lowercase letter, unlike the others, so any code that reads
		/// DynamicSettings directly must use exactly this spelling.
		/// </summary>
		public bool FastDeletes { get { return Conv.ToBoolean( DynamicSettings[ "fastDeletes" ], true ); } set { DynamicSettings[ "fastDeletes" ] = value.ToString(System.Globalization.CultureInfo.InvariantCulture); } }

		[ JsonIgnore ]
		internal List <Definitions.FieldDefinitions.Base.WebStyleFieldDefinitionBase> RealFieldDefinitions { get; } = new();
	}
}

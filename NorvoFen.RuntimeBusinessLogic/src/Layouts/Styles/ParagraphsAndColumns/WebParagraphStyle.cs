/*
 * Keeps a paragraph's style in the same shape as the page and paragraph column styles. A settings
 * bag is the single store behind the typed dialog properties, and the field definitions list is
 * internal and skipped by JSON. Clone returns a new instance filled by CopyFrom, which replaces
 * the bag and the list with new ones built from the source. Adding or removing definitions on the
 * clone therefore leaves the original's list untouched.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using Conv = Ralvenor.VoyagerLibrary.Common.ConvertHelper;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.ParagraphsAndColumns
{
	public sealed class WebParagraphStyle : IArticleStyleLike
	{
		public string LoadedFromJsonFolderPath { get; set; }
		public string WidgetName => string.Empty;

		[ JsonIgnore ]
		public Styles.Definitions.FieldDefinitions.Base.WebStyleFieldDefinitionBase[] FieldDefinitions
		{
			get { return RealFieldDefinitions.ToArray(); }
		}

		public StringStringDictionary DynamicSettings { get; private set; } = new StringStringDictionary();

		/// <summary>
		/// Nothing is cached. A setter's value is what the next getter parses, and code that writes
		/// DynamicSettings directly changes what these properties return.
		/// </summary>
		public DialogSizeType DialogWidthType { get { return Conv.ToEnum<DialogSizeType>( DynamicSettings[ "DialogWidthType" ], DialogSizeType.Pixel ); } set { DynamicSettings[ "DialogWidthType" ] = value.ToString(); } }
		public int DialogWidthValue { get { return Conv.ToInt32( DynamicSettings[ "DialogWidthValue" ] ); } set { DynamicSettings[ "DialogWidthValue" ] = value.ToString(System.Globalization.CultureInfo.InvariantCulture); } }
		public bool UseDialogWidth { get { return Conv.ToBoolean( DynamicSettings[ "UseDialogWidth" ] ); } set { DynamicSettings[ "UseDialogWidth" ] = value.ToString(System.Globalization.CultureInfo.InvariantCulture); } }

		public DialogSizeType DialogHeightType { get { return Conv.ToEnum<DialogSizeType>( DynamicSettings[ "DialogHeightType" ], DialogSizeType.Pixel ); } set { DynamicSettings[ "DialogHeightType" ] = value.ToString(); } }
		public int DialogHeightValue { get { return Conv.ToInt32( DynamicSettings[ "DialogHeightValue" ] ); } set { DynamicSettings[ "DialogHeightValue" ] = value.ToString(System.Globalization.CultureInfo.InvariantCulture); } }
		public bool UseDialogHeight { get { return Conv.ToBoolean( DynamicSettings[ "UseDialogHeight" ] ); } set { DynamicSettings[ "UseDialogHeight" ] = value.ToString(System.Globalization.CultureInfo.InvariantCulture); } }
		/// <summary>
		/// This is the only dialog property whose read passes true to the boolean converter; the
		/// width and height flags pass no second argument.
		/// </summary>
		public bool UserCanResizeDialog { get { return Conv.ToBoolean( DynamicSettings[ "UserCanResizeDialog" ], true ); } set { DynamicSettings[ "UserCanResizeDialog" ] = value.ToString(System.Globalization.CultureInfo.InvariantCulture); } }

		[ JsonIgnore ]
		internal List <Definitions.FieldDefinitions.Base.WebStyleFieldDefinitionBase> RealFieldDefinitions { get; private set; } = new();

		public WebParagraphStyle Clone()
		{
			return new WebParagraphStyle().CopyFrom( this );
		}

		WebParagraphStyle CopyFrom( WebParagraphStyle source )
		{
			if ( source != this )
			{
				var s = source;
				if ( s != null )
				{
					DynamicSettings = new StringStringDictionary( s.DynamicSettings );
					RealFieldDefinitions = s.RealFieldDefinitions.ToList();
					LoadedFromJsonFolderPath = s.LoadedFromJsonFolderPath;
				}
			}

			return this;
		}
	}
}

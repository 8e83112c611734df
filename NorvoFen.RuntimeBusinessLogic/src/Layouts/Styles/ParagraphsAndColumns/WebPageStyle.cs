/*
 * Keeps a page's style as a string-to-string settings bag, typed dialog-size properties that read
 * from and write to that bag, and an internal list of field definitions that JSON serialization
 * skips. Clone creates a new instance and fills it through CopyFrom, so the copy gets its own
 * settings bag and its own definitions list. Adding or removing definitions on the copy leaves the
 * source's list as it was. Both the bag and the list have setters here, so other code can also
 * swap them whole.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using Conv = Ralvenor.VoyagerLibrary.Common.ConvertHelper;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.ParagraphsAndColumns
{
	public sealed class WebPageStyle : IArticleStyleLike
	{
		public string LoadedFromJsonFolderPath { get; set; }
		public string WidgetName => string.Empty;

		[ JsonIgnore ]
		public Styles.Definitions.FieldDefinitions.Base.WebStyleFieldDefinitionBase[] FieldDefinitions
		{
			// ToArray makes a new array on each read, so changing the returned array does not
			// affect RealFieldDefinitions.
			get { return RealFieldDefinitions.ToArray(); }
		}

		public StringStringDictionary DynamicSettings { get; set; } = new StringStringDictionary();

		public DialogSizeType DialogWidthType { get { return Conv.ToEnum<DialogSizeType>( DynamicSettings[ "DialogWidthType" ], DialogSizeType.Pixel ); } set { DynamicSettings[ "DialogWidthType" ] = value.ToString(); } }
		public int DialogWidthValue { get { return Conv.ToInt32( DynamicSettings[ "DialogWidthValue" ] ); } set { DynamicSettings[ "DialogWidthValue" ] = value.ToString(System.Globalization.CultureInfo.InvariantCulture); } }
		public bool UseDialogWidth { get { return Conv.ToBoolean( DynamicSettings[ "UseDialogWidth" ] ); } set { DynamicSettings[ "UseDialogWidth" ] = value.ToString(System.Globalization.CultureInfo.InvariantCulture); } }

		public DialogSizeType DialogHeightType { get { return Conv.ToEnum<DialogSizeType>( DynamicSettings[ "DialogHeightType" ], DialogSizeType.Pixel ); } set { DynamicSettings[ "DialogHeightType" ] = value.ToString(); } }
		public int DialogHeightValue { get { return Conv.ToInt32( DynamicSettings[ "DialogHeightValue" ] ); } set { DynamicSettings[ "DialogHeightValue" ] = value.ToString(System.Globalization.CultureInfo.InvariantCulture); } }
		public bool UseDialogHeight { get { return Conv.ToBoolean( DynamicSettings[ "UseDialogHeight" ] ); } set { DynamicSettings[ "UseDialogHeight" ] = value.ToString(System.Globalization.CultureInfo.InvariantCulture); } }
		public bool UserCanResizeDialog { get { return Conv.ToBoolean( DynamicSettings[ "UserCanResizeDialog" ], true ); } set { DynamicSettings[ "UserCanResizeDialog" ] = value.ToString(System.Globalization.CultureInfo.InvariantCulture); } }

		[ JsonIgnore ]
		internal List <Definitions.FieldDefinitions.Base.WebStyleFieldDefinitionBase> RealFieldDefinitions { get; set; } = new();

		public WebPageStyle Clone()
		{
			return new WebPageStyle().CopyFrom( this );
		}

		/// <summary>
		/// Returns this in every case, so Clone can return the call directly. When source is null
		/// or the same instance, nothing changes. Both tests compare references, because the class
		/// defines no equality operator.
		/// </summary>
		WebPageStyle CopyFrom( WebPageStyle source )
		{
			if ( source != this && source != null )
			{
				DynamicSettings = new StringStringDictionary( source.DynamicSettings );
				// ToList builds a new list that holds the source's entries, so the two styles
				// never share one list object.
				RealFieldDefinitions = source.RealFieldDefinitions.ToList();
				LoadedFromJsonFolderPath = source.LoadedFromJsonFolderPath;
			}

			return this;
		}
	}
}

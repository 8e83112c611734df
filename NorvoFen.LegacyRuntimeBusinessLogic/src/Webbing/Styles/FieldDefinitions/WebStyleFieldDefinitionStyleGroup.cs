/*
 * Defines the style field that groups other fields under a collapsible heading, with an optional
 * popup display. It keeps the expansion state, a height held in one shared field, popup sizes and
 * an optional collapsed caption. These values are read from and written to XML attributes on top
 * of the base class's own values. Several overrides fix behaviour: the label is always hidden, the
 * field is always single-line and it cannot be resized in Y.
 */
using System.Xml;
using System.Globalization;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
	public class WebStyleFieldDefinitionStyleGroup : WebStyleFieldDefinitionBase
	{
		#region Fields (7) 

		/// <summary>
		/// Backs Height, ExpandedHeight and the InitialHeight setter alike, so a write through any
		/// of them changes Height, ExpandedHeight and the expanded InitialHeight.
		/// </summary>
		private double _height = 4.0;
		/// <summary>
		/// Starts at 0, while the popup starts at 400 by 400 pixels; these match the fallbacks
		/// passed in LoadValues.
		/// </summary>
		private int _popupButtonWidthInPixel;
		private int _popupHeightInPixel = 400;
		private int _popupWidthInPixel = 400;

        private bool _initiallyExpanded;
        private string _rawCollapsedDisplayName;
        private bool _showAsPopup;

		#endregion Fields 

		#region Constructors (1) 

		/// <summary>
		/// The field type given to the base is always StyleGroup.
		/// </summary>
		public WebStyleFieldDefinitionStyleGroup(WebStyleBase style) 
            : base (StyleFieldType.StyleGroup, style)
		{

        }

		#endregion Constructors 

		#region Properties (15) 

		public override bool IsCapableOfBeingResizedInY
		{
			get
			{
				return false;
			}
		}

		public override bool IsHtmlFieldType
		{
			get
			{
				return false;
			}
		}

		public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider
		{
			get
			{
				// A new provider is built on every read.
				return new StyleFieldDefinitionStyleGroupPropertyGridProvider(this);
			}
		}

		public override bool HideLabel
		{
			get
			{
				return true;
			}
			set
			{
				// The assigned value is ignored and true is always stored, which keeps the base
				// value in line with the getter.
				base.HideLabel = true;
			}
		}

		public override bool TreatAsSingleLine
		{
			get
			{
				return true;
			}
			set
			{
				// As with HideLabel, any assigned value is stored as true.
				base.TreatAsSingleLine = true;
			}
		}

        /// <summary>
        /// Gets or sets a value indicating whether the content of the group is initially expanded.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [initially expanded]; otherwise, <c>false</c>.
        /// </value>
        public bool InitiallyExpanded
        {
            get
            {
                return _initiallyExpanded;
            }
            set
            {
                _initiallyExpanded = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance should be shown as popup.
        /// </summary>
        /// <value><c>true</c> if [show as popup]; otherwise, <c>false</c>.</value>
        public bool ShowAsPopup
        {
            get
            {
                return _showAsPopup;
            }
            set
            {
                _showAsPopup = value;
            }
        }

        /// <summary>
        /// Gets or sets the raw name of the collapsed display.
        /// </summary>
        /// <value>The name of the collapsed display.</value>
        public string RawCollapsedDisplayName
        {
            get
            {
                return _rawCollapsedDisplayName;
            }
            set
            {
                _rawCollapsedDisplayName = value;
            }
        }

        /// <summary>
        /// Gets the intelligent name for the collapsed display.
        /// </summary>
        /// <value>The intelligent name of the collapsed display.</value>
        public string CollapsedNameIntelligent
        {
            get
            {
                // A null or empty raw name falls back to NameIntelligent.
                if (!string.IsNullOrEmpty(_rawCollapsedDisplayName))
                {
                    return _rawCollapsedDisplayName;
                }
                return NameIntelligent;
            }
        }

	    public override double InitialHeight
        {
            get
            {
                // A collapsed group starts one unit high and an expanded one uses the stored
                // height; with a height of 6.5 this gives 1 when collapsed and 6.5 when expanded.
                if (_initiallyExpanded == false)
                {
                    return 1;
                }
                
                return ExpandedHeight;
            }
            set
            {
                // Writes the shared height, so setting 3 while collapsed still reads back as 1
                // here but makes ExpandedHeight 3.
                _height = value;
            }
        }

        public override double Height
        {
            get
            {
                return _height;
            }
        }

        public double ExpandedHeight
        {
            get
            {
                return _height;
            }
            set
            {
                _height = value;
            }
        }

        public int PopupButtonWidthInPixel
        {
            get
            {
                return _popupButtonWidthInPixel;
            }
            set
            {
                _popupButtonWidthInPixel = value;
            }
        }

		public int PopupWidthInPixel
		{
			get
			{
				return _popupWidthInPixel;
			}
			set
			{
				_popupWidthInPixel = value;
			}
		}

		public int PopupHeightInPixel
		{
			get
			{
				return _popupHeightInPixel;
			}
			set
			{
				_popupHeightInPixel = value;
			}
		}

		#endregion Properties 

		#region Methods (3) 

		// Public Methods (3) 

		public override string FormatString(object fieldValue, StoreInformation storeInformation)
		{
			// The field value and store information are ignored, and the group formats as its
			// label.
			return Label;
		}

		public override void LoadValues(XmlNode root)
		{
			base.LoadValues(root);

			// Without an attribute collection these fields keep their current values, although the
			// base values have already been loaded.
			if (root.Attributes != null)
			{
				XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _initiallyExpanded, root.Attributes["initiallyExpanded"]);
				XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _showAsPopup, root.Attributes["showAsPopup"]);
				// 4.0, 0 and 400 are passed as fallbacks matching the field initializers; the two
				// flags and the raw name get no explicit fallback.
				XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _height, root.Attributes["height"], 4.0);
				XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _popupButtonWidthInPixel, root.Attributes["popupButtonWidthInPixel"], 0);
				// The XML names popupWidth and popupHeight differ from the property names and must
				// stay in step with StoreValues.
				XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _popupWidthInPixel, root.Attributes["popupWidth"], 400);
				XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _popupHeightInPixel, root.Attributes["popupHeight"], 400);
				XmlHelper.ReadAttribute(out _rawCollapsedDisplayName, root.Attributes["rawCollapsedDisplayName"]);
			}
		}

		public override void StoreValues(XmlElement root)
		{
			base.StoreValues(root);

			// The invariant culture keeps the output independent of locale, so a height of 4.5 is
			// written as '4.5' and not '4,5', and reads back the same.
			root.SetAttribute("initiallyExpanded", _initiallyExpanded.ToString(CultureInfo.InvariantCulture));
			root.SetAttribute("showAsPopup", _showAsPopup.ToString(CultureInfo.InvariantCulture));
			root.SetAttribute("height", _height.ToString(CultureInfo.InvariantCulture));
			root.SetAttribute("popupButtonWidthInPixel", _popupButtonWidthInPixel.ToString(CultureInfo.InvariantCulture));
			root.SetAttribute("popupWidth", _popupWidthInPixel.ToString(CultureInfo.InvariantCulture));
			root.SetAttribute("popupHeight", _popupHeightInPixel.ToString(CultureInfo.InvariantCulture));
			// All seven attributes that LoadValues reads are written, so a store followed by a
			// load restores every value.
			root.SetAttribute("rawCollapsedDisplayName", _rawCollapsedDisplayName);
		}

		#endregion Methods 
	}
}

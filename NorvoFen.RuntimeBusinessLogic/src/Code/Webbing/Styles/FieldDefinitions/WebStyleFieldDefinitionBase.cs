using System;
using System.Collections.Generic;
using System.Xml;
using NorvoFen.RuntimeBase.Code.App;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Configurations;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using Zeta.EnterpriseLibrary.Common;
using Zeta.EnterpriseLibrary.Common.IO;
using Zeta.EnterpriseLibrary.Windows.Sql;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Workflow;
using NorvoFen.RuntimeBusinessLogic.Code.Sys;
using Zeta.EnterpriseLibrary.Windows.Sorting;
using System.Windows.Forms;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.GuiExtension.Inheritance.PropertyGrid;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles.ExternFactories;
using System.Windows.Forms.Design;
using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBase.Code.Sys;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles.FelementDefinitions;
using System.ComponentModel;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.GuiExtension.Forms;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles.FieldDefinitions
{
    #region WebStyleFieldDefinitionBase

    /// <summary>
    /// Definition of a base style field definition
    /// </summary>
    public abstract class WebStyleFieldDefinitionBase
        : WebEntityBase, IComparable, IComparable<WebStyleFieldDefinitionBase>, IEquatable<WebStyleFieldDefinitionBase>, IOrderPosition
    {
        /// <summary>
        /// This static cache is shared by every instance and never cleared. Unknown strings are
        /// cached too, so a repeated lookup skips the enum scan.
        /// </summary>
        private static readonly Dictionary<string, StyleFieldType> _recentStringToFieldType = new Dictionary<string, StyleFieldType>();
        private readonly WebStyleBase _style;
        private int _id;
        private string _name;
        private string _displayName;
        private StyleFieldType _fieldType;
        private string _subTypeString;
        private int _orderPosition;
        private bool _isRequired;
        private bool _hideLabel;
        private bool _treatAsSingleLine;
        private bool _treatHeightAsPixel;
        private bool _isInvisible;
        private bool _includeInSpellCheck;
        private string _label;
        private string _defaultValue;
        private string _validation;
        private string _validationFlags;
        private string _helpText;
        private double _width;

        public abstract bool IsHtmlFieldType { get; }

        #region internals

        /// <summary>
        /// Converts a <see cref="StyleFieldType"/> to its coresponding xml
        /// representation
        /// </summary>
        /// <param name="type">The field type to convert</param>
        public static string FieldTypeToXmlAttributeString(StyleFieldType type)
        {
            return StyleFieldTypeInformationAttribute.GetStyleFieldType(type).XmlAttributeString;
        }

        /// <summary>
        /// Converts an xml string to its corresponding <see cref="StyleFieldType"/>
        /// </summary>
        /// <param name="type">The to convert string</param>
        public static StyleFieldType XmlAttributeStringToFieldType(string type)
        {
            StyleFieldType retval;
            // This lookup uses type as a dictionary key, so a null string throws here.
            if (_recentStringToFieldType.TryGetValue(type, out retval))
                return retval;

            // On a cache miss, every enum value's attribute is scanned for a matching XML string,
            // and the first match wins.
            foreach (StyleFieldType styleFieldType in Enum.GetValues(typeof(StyleFieldType)))
                if (StyleFieldTypeInformationAttribute.GetStyleFieldType(styleFieldType).XmlAttributeString == type)
                {
                    retval = styleFieldType;
                    _recentStringToFieldType[type] = retval;
                    return retval;
                }

            // An unmatched string maps to Unknown and is cached, so later calls return Unknown
            // without scanning.
            retval = StyleFieldType.Unknown;
            _recentStringToFieldType[type] = retval;
            return StyleFieldType.Unknown;
        }

        /// <summary>
        /// internal used constructor
        /// </summary>
        protected WebStyleFieldDefinitionBase(StyleFieldType fieldType, WebStyleBase style)
            : base(style.WebProject)
        {
            // The field type comes from the subclass constructor. StoreValues writes it as "type",
            // but LoadValues never reads it back.
            _fieldType = fieldType;
            _style = style;
        }

        /// <summary>
        /// loads all specific information from the
        /// XML node
        /// </summary>
        ///
        /// <param name="root">the related XML node to load
        /// everything from</param>
        public override void LoadValues(XmlNode root)
        {
            base.LoadValues(root);
            // A missing or non-positive id gets a fresh random one, so a loaded definition is
            // never IsEmpty.
            XmlHelper.ReadAttribute(out _id, root.Attributes["id"]);
            if (_id <= 0) _id = DBObjectBase.GetNextRandomNumber();

            XmlHelper.ReadAttribute(out _name, root.Attributes["name"]);
            XmlHelper.ReadAttribute(out _displayName, root.Attributes["displayName"]);
            XmlHelper.ReadAttribute(out _orderPosition, root.Attributes["position"]);
            XmlHelper.ReadAttribute(out _isRequired, root.Attributes["required"]);
            XmlHelper.ReadAttribute(out _hideLabel, root.Attributes["hideLabel"], false);
            XmlHelper.ReadAttribute(out _treatAsSingleLine, root.Attributes["treatAsSingleLine"], false);
            XmlHelper.ReadAttribute(out _treatHeightAsPixel, root.Attributes["treatHeightAsPixel"], false);
            XmlHelper.ReadAttribute(out _isInvisible, root.Attributes["isInvisible"], false);
            XmlHelper.ReadAttribute(out _includeInSpellCheck, root.Attributes["includeInSpellCheck"]);
            XmlHelper.ReadNode(out _label, root.SelectSingleNode("label"));
            XmlHelper.ReadNode(out _defaultValue, root.SelectSingleNode("defaultvalue"));
            XmlHelper.ReadNode(out _validation, root.SelectSingleNode("validation"));
            XmlHelper.ReadNode(out _validationFlags, root.SelectSingleNode("validationflags"));
            XmlHelper.ReadNode(out _helpText, root.SelectSingleNode("helptext"));
            XmlHelper.ReadAttribute(out _width, root.Attributes["width"]);
            XmlHelper.ReadAttribute(out _subTypeString, root.Attributes["subtype"]);

            // An empty label falls back to the field name.
            if (string.IsNullOrEmpty(_label))
            {
                _label = _name;
            }

            // A required field without help text gets the standard prompt built from Label.
            // StoreValues strips that same text again.
            if (_isRequired && string.IsNullOrEmpty(_helpText))
            {
                _helpText = string.Format(Resources.Str_WebStyleFieldDefinitionBase_PleaseEnterAValueInTheField, Label);
            }
        }

        /// <summary>
        /// stores all specific information to the
        /// XML node
        /// </summary>
        ///
        /// <param name="root">the related XML node to save
        /// everything to</param>
        public override void StoreValues(XmlElement root)
        {
            base.StoreValues(root);
            // This ensures an id exists before writing, matching the fallback in LoadValues.
            if (_id <= 0) _id = DBObjectBase.GetNextRandomNumber();
            root.SetAttribute("id", _id.ToString());
            root.SetAttribute("name", _name);
            root.SetAttribute("displayName", _displayName);
            root.SetAttribute("type", FieldTypeToXmlAttributeString(_fieldType));
            root.SetAttribute("subtype", _subTypeString);
            root.SetAttribute("position", _orderPosition.ToString());
            root.SetAttribute("required", _isRequired.ToString());
            root.SetAttribute("hideLabel", _hideLabel.ToString());
            root.SetAttribute("treatAsSingleLine", _treatAsSingleLine.ToString());
            root.SetAttribute("treatHeightAsPixel", _treatHeightAsPixel.ToString());
            root.SetAttribute("isInvisible", _isInvisible.ToString());
            root.SetAttribute("includeInSpellCheck", _includeInSpellCheck.ToString());
            // double.ToString uses the current culture, and the height attribute in the multi-line
            // subclass is written the same way.
            root.SetAttribute("width", _width.ToString());

            XmlElement elem;
            elem = root.OwnerDocument.CreateElement("label");
            elem.InnerText = _label;
            root.AppendChild(elem);

            elem = root.OwnerDocument.CreateElement("defaultvalue");
            elem.InnerText = _defaultValue;
            root.AppendChild(elem);

            elem = root.OwnerDocument.CreateElement("validation");
            elem.InnerText = _validation;
            root.AppendChild(elem);

            elem = root.OwnerDocument.CreateElement("validationflags");
            elem.InnerText = _validationFlags;
            root.AppendChild(elem);

            elem = root.OwnerDocument.CreateElement("helptext");
            // The standard text is rebuilt from the current Label, so a stored help text counts as
            // standard only if it matches the label as it is now.
            string standardRequiredHelptext =
                string.Format(Resources.Str_WebStyleFieldDefinitionBase_PleaseEnterAValueInTheField, Label);
            if (_helpText == standardRequiredHelptext)
            {
                // dont store the standard text, because changing the field label would not
                // affect the userdefined help texts
                elem.InnerText = string.Empty;
            }
            else
            {
                elem.InnerText = _helpText;
            }

            root.AppendChild(elem);
        }

        #endregion

        #region IDBObject Members

        /// <summary>
        /// Saves the current object to the database.
        /// </summary>
        public override void Store()
        {
            base.Store();
            // IsEmpty means the id is still non-positive, and only then is the definition
            // registered with its style.
            if (IsEmpty)
            {
                // no id set yet, create new object now
                Style.AddFieldDefinition(this);
            }
        }

        /// <summary>
        /// Deletes the current object in the database.
        /// </summary>
        public override void Delete()
        {
            base.Delete();
            // The base delete runs before the style removes this definition.
            Style.DeleteFieldDefinitions(this);
        }

        /// <summary>
        /// stores the order positions in the database and commit the changes
        /// </summary>
        public void StoreOrderPosition(object threadPoolManager, object postExecuteCallback, AsynchronousMode asynchronousMode, object userValue)
        {
            // A definition without an id is added to its style before the style re-sorts its list
            // by order position.
            if (IsEmpty)
            {
                // no id set yet, create new object now
                Style.AddFieldDefinition(this);
            }
            Style.SortFieldDefinitions();
        }

        /// <summary>
        /// Converts a object to a (nice formatted) string
        /// </summary>
        /// <param name="fieldValue">The value to format</param>
        public virtual string FormatString(object fieldValue)
        {
            return ConvertHelper.ToString(fieldValue);
        }

        /// <summary>
        /// Converts a object to a (nice formatted) string to display in a gridview control
        /// (newline etc. are reomved)
        /// </summary>
        /// <param name="fieldValue">The value to format</param>
        public virtual string FormatStringForGrid(object fieldValue)
        {
            // Null becomes an empty string before any formatting runs.
            if (fieldValue == null)
                return string.Empty;
            string retval = FormatString(fieldValue);
            if (string.IsNullOrEmpty(retval))
                return string.Empty;

            // "\r\n" is replaced before lone "\r" and "\n", so a Windows line break turns into one
            // space instead of two.
            retval = retval.Replace("\r\n", " ");
            retval = retval.Replace("\r", " ");
            retval = retval.Replace("\n", " ");
            // Two passes shrink runs of up to four spaces to one. For example, "a    b" becomes "a
            // b", while longer runs keep some doubled spaces.
            retval = retval.Replace("  ", " ");
            retval = retval.Replace("  ", " ");
            // HTML tags are stripped before entities are decoded, so a decoded entity such as
            // "&lt;b&gt;" is not removed as a tag.
            retval = ProducerStringHelper.StripHtmlTags(retval);
            retval = ProducerStringHelper.StripHtmlEntities(retval);
            return retval;

        }


        /// <summary>
        /// checks if the object contains valid data
        /// </summary>
        public override void Validate()
        {
            base.Validate();
            // Only the name is required here, because Label and the lookups by name depend on it.
            if (string.IsNullOrEmpty(_name))
            {
                throw new ValidationException(
                    Resources.Str_WebStyleFieldDefinitionBase_ANameMustBeProvidedForTheField);
            }
        }

        /// <summary>
        /// generate an id for the current ctAssetField
        /// the validation check was already ran before
        /// this method is called
        /// </summary>
        public void GenerateID()
        {
            _id = DBObjectBase.GetNextRandomNumber();
        }

        /// <summary>
        /// Indicates whether the current object didn't
        /// get a persistent data row so far
        /// </summary>
        public override bool IsEmpty
        {
            // An id of zero or less means the definition has not been stored yet.
            get { return _id <= 0; }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Indicates the current element supports list values or not
        /// </summary>
        public virtual bool HasListValues
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets if the field definitions stores its value for output inside an external file
        /// and stores a filename
        /// </summary>
        public virtual bool IsExternEditField
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// the height of the current field, for list this tells the rows
        /// </summary>
        public virtual double Height
        {
            get
            {
                return 1;
            }
            set
            {
                // nothing to do
            }
        }

        /// <summary>
        /// basic implementation returns null indicating the definition
        /// doesnt support list values
        /// </summary>
        public virtual string ListValues
        {
            get
            {
                return null;
            }
            set
            {
                // nothing to do
            }
        }

        /// <summary>
        /// returns the type of the current style field as string
        /// </summary>
        public string TypeAsString
        {
            get
            {
                return StyleFieldTypeInformationAttribute.GetStyleFieldType(_fieldType).TypeTitle;
            }
        }

        /// <summary>
        /// Indicates wether the field can be deleted by the user or
        /// not
        /// </summary>
        public virtual bool IsDeletableByUser
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Indicates whether the field has any label or not
        /// Always true for files fields with a field type that
        /// can be edited
        /// </summary>
        public virtual bool HasLabel
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Indicates wether the field definitions is a special field definition
        /// that is only un the gui and is ignored anywhere else.
        /// </summary>
        public virtual bool IsForGuiOnly
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// gets the style the current field belongs to (read-only)
        /// </summary>
        public WebStyleBase Style
        {
            get
            {
                return _style;
            }
        }

        /// <summary>
        /// id of the current WebStyleFieldDefinition
        /// </summary>
        public int ID
        {
            get
            {
                return _id;
            }
        }


        /// <summary>
        /// gets/sets the name of the field
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        /// <summary>
        /// gets/sets the field type
        /// </summary>
        public StyleFieldType FieldType
        {
            get
            {
                return _fieldType;
            }
            set
            {
                _fieldType = value;
            }
        }

        /// <summary>
        /// Gets the .NET type for the current field type as <see cref="Type"/> object
        /// </summary>
        public Type FieldNetType
        {
            get
            {
                return StyleFieldTypeInformationAttribute.GetStyleFieldType(_fieldType).NetType;
            }
        }

        /// <summary>
        /// gets/sets the oder position of the field
        /// </summary>
        public int OrderPosition
        {
            get
            {
                return _orderPosition;
            }
            set
            {
                _orderPosition = value;
            }
        }

        /// <summary>
        /// gets/sets if the field is required
        /// </summary>
        public bool IsRequired
        {
            get
            {
                return _isRequired;
            }
            set
            {
                _isRequired = value;
            }
        }

        /// <summary>
        /// gets/sets wether the label of the field is hidden
        /// </summary>
        public bool HideLabel
        {
            get
            {
                return _hideLabel;
            }
            set
            {
                _hideLabel = value;
            }
        }

        /// <summary>
        /// gets/sets wether the field will be treated as a single line field
        /// </summary>
        public bool TreatAsSingleLine
        {
            get
            {
                return _treatAsSingleLine;
            }
            set
            {
                _treatAsSingleLine = value;
            }
        }

        /// <summary>
        /// gets/sets wether the height of the field will be treated as pixels
        /// </summary>
        public bool TreatHeightAsPixel
        {
            get
            {
                return _treatHeightAsPixel;
            }
            set
            {
                _treatHeightAsPixel = value;
            }
        }

        /// <summary>
        /// gets/sets wether the field will be treated as an invisible field
        /// </summary>
        public bool IsInvisible
        {
            get
            {
                return _isInvisible;
            }
            set
            {
                _isInvisible = value;
            }
        }

        /// <summary>
        /// gets/sets wether the field will be included in the spell check
        /// </summary>
        public bool IncludeInSpellCheck
        {
            get
            {
                return _includeInSpellCheck;
            }
            set
            {
                _includeInSpellCheck = value;
            }
        }

        /// <summary>
        /// Gets the label to display (label or if not set the name of the field
        /// </summary>
        public string Label
        {
            get
            {
                string displayValue = _displayName;
                // A display name that is blank or only whitespace falls back to the name, and
                // anything else is returned trimmed.
                if (string.IsNullOrEmpty(displayValue) || displayValue.Trim().Length <= 0)
                    return _name;

                return displayValue.Trim();

            }
        }

        /// <summary>
        /// Gets/Sets the display name for the field. Makes only sense for some special
        /// purpose fields
        /// </summary>
        public string DisplayName
        {
            get
            {
                return _displayName;
            }
            set
            {
                _displayName = value;
            }
        }

        /// <summary>
        /// gets/sets the default value of the field
        /// </summary>
        public string DefaultValue
        {
            get
            {
                return _defaultValue;
            }
            set
            {
                _defaultValue = value;
            }
        }

        /// <summary>
        /// gets/sets the validation expression of the field
        /// </summary>
        public string ValidationExpression
        {
            get
            {
                return _validation;
            }
            set
            {
                _validation = value;
            }
        }

        /// <summary>
        /// gets/sets the validation flags of the field
        /// </summary>
        public string ValidationFlags
        {
            get
            {
                return _validationFlags;
            }
            set
            {
                _validationFlags = value;
            }
        }

        /// <summary>
        /// gets/sets the validation helptext of the field
        /// </summary>
        public string ValidationHelpText
        {
            get
            {
                return _helpText;
            }
            set
            {
                _helpText = value;
            }
        }

        /// <summary>
        /// gets/sets the width of the field
        /// </summary>
        public double Width
        {
            get
            {
                return _width;
            }
            set
            {
                _width = value;
            }
        }

        /// <summary>
        /// Returns a sub style type descriptor string
        /// </summary>
        public string SubTypeString
        {
            get
            {
                return _subTypeString;
            }
            set
            {
                _subTypeString = value;
            }
        }

        /// <summary>
        /// a cache for property values and property helpers
        /// </summary>
        public virtual Helper.StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider
        {
            get { return null; }
        }

        /// <summary>
        /// TRUE if the definition is 'visible' for the user not at all
        /// </summary>
        public virtual bool IsNonVisual
        {
            get
            {
                return false;
            }
        }

        #endregion

        #region IComparable, IComparable<WebStyleFieldDefinitionBase>, IEquatable<WebStyleFieldDefinitionBase> Members

        /// <summary>
        /// Compares this instance with a specified object and indicates whether this
        /// instance precedes, follows, or appears in the same position in the sort
        /// order as the specified object.
        /// </summary>
        /// <param name="obj">An object to compare.</param>

        public int CompareTo(object obj)
        {
            // A non-field object becomes null, so it always sorts after this instance.
            return CompareTo(obj as WebStyleFieldDefinitionBase);
        }

        /// <summary>
        /// Compares this instance with a another instance.
        /// </summary>
        /// <param name="other">An object to compare.</param>
        public int CompareTo(WebStyleFieldDefinitionBase other)
        {
            // Null sorts last. A null compared with an instance is not symmetric, because only
            // this side is checked.
            if (other == null)
                return -1;

            // Equal ids mean the same definition, whatever the order position.
            if (_id == other._id)
                return 0;

            // Equal positions are ordered by id, so sorting is stable across definitions that
            // share a position.
            if (_orderPosition == other._orderPosition)
                return _id.CompareTo(other._id);

            return _orderPosition.CompareTo(other._orderPosition);
        }

        /// <summary>
        /// Indicates whether two instances are logical equal
        /// </summary>
        /// <param name="other">An object to compare.</param>
        /// <returns>true, if the current instance and the other instance are logical equal</returns>
        public bool Equals(WebStyleFieldDefinitionBase other)
        {
            // Equality means the ids match. GetHashCode is not overridden to match.
            return CompareTo(other) == 0;
        }

        #endregion
    }

    #endregion
    #region WebStyleFieldDefinitionWebArticleOverview

    /// <summary>
    /// Field definition for the field that is used to show a table of all sub entries for webarticles
    /// </summary>
    public class WebStyleFieldDefinitionWebArticleOverview
        : WebStyleFieldDefinitionBase
    {
        #region C'tors

        /// <summary>
        /// creates a new <see cref="WebStyleFieldDefinitionWebArticleOverview"/> instance
        /// </summary>
        public WebStyleFieldDefinitionWebArticleOverview(WebStyleBase style)
            : base(StyleFieldType.WebArticleOverview, style)
        {
        }
        #endregion
        #region WebStyleFieldDefinitionBase Members

        /// <summary>
        /// Indicates wether the field can be deleted by the user or
        /// not
        /// </summary>
        public override bool IsDeletableByUser
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Indicates wether the field definitions is a special field definition
        /// that is only un the gui and is ignored anywhere else.
        /// </summary>
        public override bool IsForGuiOnly
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Returns true if the definition is one of the any HTML supporting field types
        /// </summary>
        public override bool IsHtmlFieldType
        {
            get
            {
                return false;
            }
        }

        #endregion
    }

    #endregion
    #region WebStyleFieldDefinitionMultiLineBase

    /// <summary>
    /// Base class of the MultiLine editfield type definition and those, who are inherited from it
    /// </summary>
    public abstract class WebStyleFieldDefinitionMultiLineBase
        : WebStyleFieldDefinitionBase
    {
        /// <summary>
        /// A multi-line field is four rows high unless the XML gives a height.
        /// </summary>
        private double _height = 4;


        #region C'tors

        /// <summary>
        /// creates a new <see cref="WebStyleFieldDefinitionMultiLineBase"/> instance
        /// </summary>
        protected WebStyleFieldDefinitionMultiLineBase(StyleFieldType fieldType, WebStyleBase style)
            : base(fieldType, style)
        {
            // Multi-line text is spell-checked by default, and a loaded includeInSpellCheck
            // attribute can override this.
            IncludeInSpellCheck = true;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// loads all specific information from the
        /// XML node
        /// </summary>
        ///
        /// <param name="root">the related XML node to load
        /// everything from</param>
        public override void LoadValues(XmlNode root)
        {
            base.LoadValues(root);

            // This reads the height after the base values.
            XmlHelper.ReadAttribute(out _height, root.Attributes["height"]);
        }

        /// <summary>
        /// stores all specific information to the
        /// XML node
        /// </summary>
        ///
        /// <param name="root">the related XML node to save
        /// everything to</param>
        public override void StoreValues(XmlElement root)
        {
            base.StoreValues(root);
            root.SetAttribute("height", _height.ToString());
        }


        /// <summary>
        /// the height of the current field, for list this tells the rows
        /// </summary>
        public override double Height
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

        #endregion
    }

    #endregion
    #region WebStyleFieldDefinitionMultiLine

    /// <summary>
    /// Definition of a multi line edit style field
    /// </summary>
    public class WebStyleFieldDefinitionMultiLine
        : WebStyleFieldDefinitionMultiLineBase
    {
        #region C'tors

        /// <summary>
        /// creates a new <see cref="WebStyleFieldDefinitionMultiLine"/> instance
        /// </summary>
        public WebStyleFieldDefinitionMultiLine(WebStyleBase style)
            : base(StyleFieldType.TextBoxMultiLine, style)
        {
        }

        #endregion

        /// <summary>
        /// Gets if the field definitions stores its value for output inside an external file
        /// and stores a filename
        /// </summary>
        public override bool IsExternEditField
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Returns true if the definition is one of the any HTML supporting field types
        /// </summary>
        public override bool IsHtmlFieldType
        {
            get
            {
                return true;
            }
        }
    }
    #endregion
    #region WebStyleFieldDefinitionSingleLine

    /// <summary>
    /// Definition of a single line edit style field
    /// </summary>
    public class WebStyleFieldDefinitionSingleLine
        : WebStyleFieldDefinitionBase
    {
        private bool isPassword = false;

        #region C'tors

        /// <summary>
        /// creates a new <see cref="WebStyleFieldDefinitionSingleLine"/> instance
        /// </summary>
        public WebStyleFieldDefinitionSingleLine(WebStyleBase style)
            : base(StyleFieldType.TextBoxSingleLine, style)
        {
            IncludeInSpellCheck = true;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// loads all specific information from the
        /// XML node
        /// </summary>
        ///
        /// <param name="root">the related XML node to load
        /// everything from</param>
        public override void LoadValues(XmlNode root)
        {
            base.LoadValues(root);

            XmlHelper.ReadAttribute(out isPassword, root.Attributes["isPassword"], false);
            // A password field is never spell-checked. This overrides the includeInSpellCheck
            // value the base just loaded.
            IncludeInSpellCheck = !isPassword;
        }

        /// <summary>
        /// stores all specific information to the
        /// XML node
        /// </summary>
        ///
        /// <param name="root">the related XML node to save
        /// everything to</param>
        public override void StoreValues(XmlElement root)
        {
            base.StoreValues(root);
            root.SetAttribute("isPassword", isPassword.ToString());
        }
        /// <summary>
        /// Returns true if this is a password textbox
        /// </summary>
        public bool IsPassword
        {
            get
            {
                return this.isPassword;
            }
            set
            {
                this.isPassword = value;
                // The spell-check flag follows the password flag every time it is set.
                IncludeInSpellCheck = !value;
            }
        }

        /// <summary>
        /// Returns true if the definition is one of the any HTML supporting field types
        /// </summary>
        public override bool IsHtmlFieldType
        {
            get
            {
                return false;
            }
        }

        #endregion
    }

    #endregion
}

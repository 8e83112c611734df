/*
 * Forms the root of the property-grid providers for style field definitions. It wraps one field
 * definition, passed to the constructor and kept in Owner, and publishes its flags and texts as
 * grid entries with localized names, categories and yes/no converters. Each editable property
 * forwards reads and writes straight to the owner, so grid edits change the definition at once.
 * Subclasses reuse Owner and hide it with a typed version. InternalInformation is the one
 * read-only entry, and it takes its text from the field type's attribute rather than from the
 * owner's own data.
 */
using System.ComponentModel;
using Ralvenor.VoyagerLibrary.Tools;
using System.Drawing.Design;
using System.ComponentModel.Design;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using NorvoFen.LegacyRuntimeBase.Localization;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider
{
	/// <summary>
	/// Because the constructor is protected internal, only this assembly or a subclass can create a
	/// provider.
	/// </summary>
	public class StyleFieldDefinitionPropertyGridProviderBase
	{
		#region Constructors and destructors

		protected internal StyleFieldDefinitionPropertyGridProviderBase(WebStyleFieldDefinitionBase owner)
		{
			// Every grid property dereferences Owner, so the owner passed here must be non-null
			// before the grid reads any value.
			Owner = owner;
		}

		#endregion

		#region Properties

		[Browsable(false)] // for PropertyGrid browsing
		protected WebStyleFieldDefinitionBase Owner
		{
			// The private setter fixes the wrapped definition for the provider's lifetime.
			// DebuggerStepThrough makes the debugger skip this getter.
			[System.Diagnostics.DebuggerStepThrough]
			get; private set;
		}

		#endregion

		#region Browseable Properties on PropertyGrid

		// Categories are: "Str_StyleFieldGridProvider_Category_Standard", "Str_StyleFieldGridProvider_Category_Layout", 
		// "Str_StyleFieldGridProvider_Category_Validation", "Str_StyleFieldGridProvider_Category_Specific"

		[LocalizableDisplayName(
			"Str_StyleFieldGridProvider_DisplayName_DisplayName",
			typeof(StyleFieldResources))]
		[LocalizableCategory(
			"Str_StyleFieldGridProvider_Category_Standard",
			typeof(StyleFieldResources))]
		[DefaultValue("")]
		public string DisplayName
		{
			get { return Owner.DisplayName; }
			set { Owner.DisplayName = value; }
		}

		[LocalizableDisplayName(
			"Str_StyleFieldGridProvider_DisplayName_IsRequired",
			typeof(StyleFieldResources))]
		[LocalizableCategory(
			"Str_StyleFieldGridProvider_Category_Validation",
			typeof(StyleFieldResources))]
		[DefaultValue(false)]
		[TypeConverter(typeof(BooleanLocalizedConverter))]
		public virtual bool IsRequired
		{
			// These flags are virtual so that subclasses can override how they are read or
			// written. DefaultValue(false) lets the grid mark true as changed and reset it to
			// false.
			get { return Owner.IsRequired; }
			set { Owner.IsRequired = value; }
		}

		[LocalizableDisplayName(
			"Str_StyleFieldGridProvider_DisplayName_IsRequiredOnlyWhenHeadlineIsEmpty",
			typeof(StyleFieldResources))]
		[LocalizableCategory(
			"Str_StyleFieldGridProvider_Category_Validation",
			typeof(StyleFieldResources))]
		[TypeConverter(typeof(BooleanLocalizedConverter))]
		[DefaultValue(false)]
		public virtual bool IsRequiredOnlyWhenHeadlineIsEmpty
		{
			get { return Owner.IsRequiredOnlyWhenHeadlineIsEmpty; }
			set { Owner.IsRequiredOnlyWhenHeadlineIsEmpty = value; }
		}

		[LocalizableDisplayName(
			"Str_StyleFieldGridProvider_DisplayName_HideLabel",
			typeof(StyleFieldResources))]
		[LocalizableCategory(
			"Str_StyleFieldGridProvider_Category_Standard",
			typeof(StyleFieldResources))]
		[DefaultValue(false)]
		[TypeConverter(typeof(BooleanLocalizedConverter))]
		public virtual bool HideLabel
		{
			get { return Owner.HideLabel; }
			set { Owner.HideLabel = value; }
		}

		[LocalizableDisplayName(
			"Str_StyleFieldGridProvider_DisplayName_IncludeInSearchIndex",
			typeof(StyleFieldResources))]
		[LocalizableCategory(
			"Str_StyleFieldGridProvider_Category_Standard",
			typeof(StyleFieldResources))]
		[DefaultValue(true)]
		[TypeConverter(typeof(BooleanLocalizedConverter))]
		public virtual bool IncludeInSearchIndex
		{
			// Unlike the other flags here, this one defaults to true, so the grid marks false as
			// the changed value.
			get { return Owner.IncludeInSearchIndex; }
			set { Owner.IncludeInSearchIndex = value; }
		}

		[LocalizableDisplayName(
			"Str_StyleFieldGridProvider_DisplayName_OccupyLabelSpace",
			typeof(StyleFieldResources))]
		[LocalizableCategory(
			"Str_StyleFieldGridProvider_Category_Standard",
			typeof(StyleFieldResources))]
		[DefaultValue(false)]
		[TypeConverter(typeof(BooleanLocalizedConverter))]
		public virtual bool OccupyLabelSpace
		{
			get { return Owner.OccupyLabelSpace; }
			set { Owner.OccupyLabelSpace = value; }
		}


		[LocalizableDisplayName(
			"Str_StyleFieldGridProvider_DisplayName_InternalInformation",
			typeof(StyleFieldResources))]
		[LocalizableCategory(
			"Str_StyleFieldGridProvider_Category_Standard",
			typeof(StyleFieldResources))]
		[Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
		[DefaultValue("")]
		public string InternalInformation
		{
			// With only a getter, this entry is read-only in the grid. The multiline editor
			// affects only how the text is shown.
			get
			{
				// Looks up the description attached to the owner's field type through
				// StyleFieldTypeInformationAttribute. The text therefore depends on FieldType and
				// not on any value edited in the grid.
				StyleFieldTypeInformationAttribute fieldTypeInformation = StyleFieldTypeInformationAttribute.Get(Owner.FieldType);
				// A null, empty or whitespace-only description falls back to the NoInformation
				// resource string, so the grid shows that text instead of a blank entry.
				if (!string.IsNullOrWhiteSpace( fieldTypeInformation.InternalInformation ))
				{
					return fieldTypeInformation.InternalInformation;
				}
				return Resources.NoInformation;
			}
		}

		#endregion Browseable Properties on PropertyGrid
	}
}

/*
 * Renders a form asset as grid rows by turning each form element into HTML-like text built from
 * named text macros. FillFromParameters must run first: it loads every macro through a nested
 * RenderDispatcher, substitutes the asset ID and rejects missing templates. PrepareRendering then
 * fills Items with one row per form element, followed by an empty row and a submit row.
 * FormatGridItem picks the macro for each row's element type and fills its %-placeholders from
 * that element's properties.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Forms;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Grids
{
	/// <summary>
	/// Renders one grid of a form.
	/// </summary>
	public class RenderFormGrid : RenderGrid
	{
		#region // ctor //

		/// <summary>
		/// Initializes a new suite object.
		/// </summary>
		public RenderFormGrid(IRuntimeBusinessLogicHost host, RenderDispatcher dispatcher, RenderingContext context, IRenderingInputOutputContexts inputOutputContexts, WebFormAsset formAsset)
			: base(host, dispatcher, context, inputOutputContexts)
		{
			_formAsset = formAsset;
		    _host = host;
		}

		#endregion

		#region // RenderGrid member //

		/// <summary>
		/// Gets the type of the grid objects to render. 
		/// This type is used to retrive the correct grid template.
		/// </summary>
		protected override GridTemplate.GridTemplateType GridType
		{
			get { return GridTemplate.GridTemplateType.Form; }
		}

		/// <summary>
		/// Fills the form grid from the parameters.
		/// </summary>
		public override void FillFromParameters(StringStringDictionary parameters)
		{
			base.FillFromParameters(parameters);

			// Each entry is first seeded with a #text(...) macro of its own key, so the streaming
			// step below has input to render; the two blocks must stay in this order because the
			// second reads back what the first wrote.
			_formMacros["Form_Hidden_Input"] = "#text(Form_Hidden_Input)";
			_formMacros["Form_AdditionalText"] = "#text(Form_AdditionalText)";
			_formMacros["Form_Text_Multiline"] = "#text(Form_Text_Multiline)";
			_formMacros["Form_Text_Singleline"] = "#text(Form_Text_Singleline)";
			_formMacros["Form_Check"] = "#text(Form_Check)";
			_formMacros["Form_Radio"] = "#text(Form_Radio)";
			_formMacros["Form_Combo"] = "#text(Form_Combo)";
			_formMacros["Form_Submit"] = "#text(Form_Submit)";
			_formMacros["Form_EmptyRow"] = "#text(Form_EmptyRow)";
			_formMacros["Form_Combo_Item"] = "#text(Form_Combo_Item)";
			_formMacros["Form_Check_Item"] = "#text(Form_Check_Item)";
			_formMacros["Form_Radio_Item"] = "#text(Form_Radio_Item)";
			_formMacros["Form_Separator"] = "#text(Form_Separator)";
			_formMacros["Form_FileUpload"] = "#text(Form_FileUpload)";
			_formMacros["Form_Description"] = "#text(Form_Description)";
			_formMacros["Form_RequiredSign"] = "#text(Form_RequiredSign)";

			// Each seeded macro is replaced by its rendered text, with %ID already substituted, so
			// later placeholder replacement works on final template text.
			_formMacros["Form_Hidden_Input"] = streamThroughDispatcher(_formMacros["Form_Hidden_Input"]);
			_formMacros["Form_AdditionalText"] = streamThroughDispatcher(_formMacros["Form_AdditionalText"]);
			_formMacros["Form_Text_Multiline"] = streamThroughDispatcher(_formMacros["Form_Text_Multiline"]);
			_formMacros["Form_Text_Singleline"] = streamThroughDispatcher(_formMacros["Form_Text_Singleline"]);
			_formMacros["Form_Check"] = streamThroughDispatcher(_formMacros["Form_Check"]);
			_formMacros["Form_Radio"] = streamThroughDispatcher(_formMacros["Form_Radio"]);
			_formMacros["Form_Combo"] = streamThroughDispatcher(_formMacros["Form_Combo"]);
			_formMacros["Form_Submit"] = streamThroughDispatcher(_formMacros["Form_Submit"]);
			_formMacros["Form_EmptyRow"] = streamThroughDispatcher(_formMacros["Form_EmptyRow"]);
			_formMacros["Form_Check_Item"] = streamThroughDispatcher(_formMacros["Form_Check_Item"]);
			_formMacros["Form_Radio_Item"] = streamThroughDispatcher(_formMacros["Form_Radio_Item"]);
			_formMacros["Form_Combo_Item"] = streamThroughDispatcher(_formMacros["Form_Combo_Item"]);
			_formMacros["Form_Separator"] = streamThroughDispatcher(_formMacros["Form_Separator"]);
			_formMacros["Form_FileUpload"] = streamThroughDispatcher(_formMacros["Form_FileUpload"]);
			_formMacros["Form_Description"] = streamThroughDispatcher(_formMacros["Form_Description"]);
			_formMacros["Form_RequiredSign"] = streamThroughDispatcher(_formMacros["Form_RequiredSign"]);

			// Validation runs only after rendering, so a macro that renders to empty fails here.
			// Form_EmptyRow is the only entry not checked and may stay empty.
			if (String.IsNullOrEmpty(_formMacros["Form_Combo_Item"]))
				throw new RenderException(Properties.Resources.Str_RenderFormGrid_TextTemplateFormComboItemIsMissing);
			if (String.IsNullOrEmpty(_formMacros["Form_Check_Item"]))
				throw new RenderException(Properties.Resources.Str_RenderFormGrid_TextTemplateFormCheckItemIsMissing);
			if (String.IsNullOrEmpty(_formMacros["Form_Radio_Item"]))
				throw new RenderException(Properties.Resources.Str_RenderFormGrid_TextTemplateFormRadioItemIsMissing);
			if (String.IsNullOrEmpty(_formMacros["Form_Hidden_Input"]))
				throw new RenderException(Properties.Resources.Str_RenderFormGrid_TextTemplateFormHiddenInputIsMissing);
			if (String.IsNullOrEmpty(_formMacros["Form_AdditionalText"]))
				throw new RenderException(Properties.Resources.Str_RenderFormGrid_TextTemplateFormAdditionalTextIsMissing);
			if (String.IsNullOrEmpty(_formMacros["Form_Text_Singleline"]))
				throw new RenderException(Properties.Resources.Str_RenderFormGrid_TextTemplateFormTextSinglelineIsMissing);
			if (String.IsNullOrEmpty(_formMacros["Form_Text_Multiline"]))
				throw new RenderException(Properties.Resources.Str_RenderFormGrid_TextTemplateFormTextMultilineIsMissing);
			if (String.IsNullOrEmpty(_formMacros["Form_Check"]))
				throw new RenderException(Properties.Resources.Str_RenderFormGrid_TextTemplateFormCheckIsMissing);
			if (String.IsNullOrEmpty(_formMacros["Form_Radio"]))
				throw new RenderException(Properties.Resources.Str_RenderFormGrid_TextTemplateFormRadioIsMissing);
			if (String.IsNullOrEmpty(_formMacros["Form_Combo"]))
				throw new RenderException(Properties.Resources.Str_RenderFormGrid_TextTemplateFormComboIsMissing);
			if (String.IsNullOrEmpty(_formMacros["Form_Submit"]))
				throw new RenderException(Properties.Resources.Str_RenderFormGrid_TextTemplateFormSubmitIsMissing);
			if (String.IsNullOrEmpty(_formMacros["Form_Separator"]))
				throw new RenderException(Properties.Resources.Str_RenderFormGrid_TextTemplateFormSeparatorIsMissing);
			if (String.IsNullOrEmpty(_formMacros["Form_FileUpload"]))
				throw new RenderException(Properties.Resources.Str_RenderFormGrid_TextTemplateFormFileUploadIsMissing);
			if (String.IsNullOrEmpty(_formMacros["Form_Description"]))
				throw new RenderException(Properties.Resources.Str_RenderFormGrid_TextTemplateFormDescriptionIsMissing);
			if (String.IsNullOrEmpty(_formMacros["Form_RequiredSign"]))
				throw new RenderException(Properties.Resources.Str_RenderFormGrid_TextTemplateFormRequiredSignIsMissing);
		}

		/// <summary>
		/// Renders a text through a nested RenderDispatcher that shares this grid's host,
		/// dispatcher, context and IO contexts, then replaces %ID with the form asset ID. Null or
		/// empty input is returned unchanged without creating a dispatcher.
		/// </summary>
		private string streamThroughDispatcher(string text)
		{
			if (String.IsNullOrEmpty(text))
				return text;
			
			// The rendered text comes back through the ref argument and overwrites text.
			new RenderDispatcher(_host, Dispatcher, Context, InputOutputContexts, ref text);
			if (!String.IsNullOrEmpty(text))
				text = text.Replace("%ID", _formAsset.ID.ToString(CultureInfo.InvariantCulture));
			
			return text;
		}

		/// <summary>
		/// Prepares the rendering process for the form elements.
		/// </summary>
		protected override void PrepareRendering()
		{
			base.PrepareRendering();
			
			// Rows are rebuilt on every call: one per element in Elements order, then the
			// empty-row and submit rows. A form with three elements therefore yields five rows.
			Items.Clear();
			foreach (WebFormAssetElement item in _formAsset.Elements)
			{
				var values = new RenderGridItemValues {FormElement = item};
				Items.Add(values);
			}
			{
				var values = new RenderGridItemValues();
				// The empty row carries its rendered macro as its name. FormatGridItem returns a
				// non-empty name as the row text, so this row skips the element switch.
				values.Values["name"] = _formMacros["Form_EmptyRow"];
				Items.Add(values);
				{
					var values2 = new RenderGridItemValues();
					// Tags the final row; FormatGridItem replaces any row named "Submit" with the
					// Form_Submit macro.
					values2.Values["name"] = "Submit";
					Items.Add(values2);
				}
			}
		}

		/// <summary>
		/// Renders the current grid item.
		/// </summary>
		protected override string FormatGridItem()
		{
			string result = null;
			if (CurrentGridItem != null)
			{
				// Form element rows set no "name" value in PrepareRendering. An empty name sends
				// the row to the element switch; a non-empty name is returned as the row text.
				result = Convert.ToString(CurrentGridItem.Values["name"]);
				if (String.IsNullOrEmpty(result))
				{
					// Collects the rendered item text of combo, radio and check fields for their
					// %OPTIONS placeholder. Only one case runs per row, so it starts empty for
					// each.
					var options = string.Empty;

					var element = CurrentGridItem.FormElement;
					// %FIELD is the one-based position: an element with OrderPosition 0 yields
					// "1".
					var field = Convert.ToString(element.OrderPosition + 1);
					var width = Convert.ToString(element.Width);
					var height = Convert.ToString(element.Height);

					switch (element.ElementType)
					{
						case FormAssetElementType.TextField:
							// IsMultiLine chooses between the multiline and single-line text
							// macros.
							result = element.IsMultiLine ? _formMacros["Form_Text_Multiline"] : _formMacros["Form_Text_Singleline"];
							result = result.Replace("%LABEL", element.Name);
							result = result.Replace("%FIELD", field);
							result = result.Replace("%HEIGHT", height);
							result = result.Replace("%WIDTH", width);
							result = result.Replace("%DEFAULT", element.DefaultValue);
							// A required field gets the rendered Form_RequiredSign text in
							// %REQUIRED; otherwise the placeholder is removed.
							result = result.Replace("%REQUIRED", element.IsRequired ? _formMacros["Form_RequiredSign"] : string.Empty);
							break;
						case FormAssetElementType.ComboField:
							result = _formMacros["Form_Combo"];
							result = result.Replace("%LABEL", element.Name);
							result = result.Replace("%NAME", element.Name);
							result = result.Replace("%FIELD", field);
							result = result.Replace("%HEIGHT", height);
							result = result.Replace("%WIDTH", width);
							// For combos, IsMultiLine sets the multiple attribute text instead of
							// choosing a macro.
							result = result.Replace("%MULTIPLE", element.IsMultiLine ? "multiple" : string.Empty);
							// textIndex counts across all split values of all entries. Two entries
							// splitting into 2 and 1 values give %INDEX 0, 1 and 2.
							int textIndex = 0;
							foreach (string value in element.Values)
							{
								// Each stored value is rendered and may split into several
								// options.
								var values = checkDispatchAndSplit(value);
								foreach (var v in values)
								{
									string option = _formMacros["Form_Combo_Item"];
									option = option.Replace("%LABEL", element.Name);
									option = option.Replace("%NAME", element.Name);
									option = option.Replace("%VALUE", v);
									option = option.Replace("%FIELD", field);
									option = option.Replace("%HEIGHT", height);
									option = option.Replace("%WIDTH", width);
									option = option.Replace("%INDEX", Convert.ToString(textIndex));
									options += option;
									++textIndex;
								}
							}
							result = result.Replace("%OPTIONS", options);
							break;
						case FormAssetElementType.RadioField:
							result = _formMacros["Form_Radio"];
							result = result.Replace("%LABEL", element.Name);
							result = result.Replace("%NAME", element.Name);
							result = result.Replace("%FIELD", field);
							result = result.Replace("%HEIGHT", height);
							result = result.Replace("%WIDTH", width);
							textIndex = 0;
							foreach (string value in element.Values)
							{
								var values = checkDispatchAndSplit(value);
								foreach (var v in values)
								{
									string option = _formMacros["Form_Radio_Item"];
									option = option.Replace("%LABEL", element.Name);
									option = option.Replace("%NAME", element.Name);
									option = option.Replace("%VALUE", v);
									option = option.Replace("%FIELD", field);
									option = option.Replace("%HEIGHT", height);
									option = option.Replace("%WIDTH", width);
									option = option.Replace("%INDEX", Convert.ToString(textIndex));
									// Only the first radio option across all values gets
									// "checked", so one option is preselected.
									option = (textIndex == 0) ? option.Replace("%CHECKED", "checked") : option.Replace("%CHECKED", string.Empty);
									options += option;
									++textIndex;
								}
							}
							result = result.Replace("%OPTIONS", options);
							break;
						case FormAssetElementType.CheckField:
							// Stays empty, so %CHECKED is cleared on the check field and on every
							// check item.
							var defaultChecked = string.Empty;
							result = _formMacros["Form_Check"];
							result = result.Replace("%LABEL", element.Name);
							result = result.Replace("%NAME", element.Name);
							result = result.Replace("%CHECKED", defaultChecked);
							result = result.Replace("%FIELD", field);
							result = result.Replace("%HEIGHT", height);
							result = result.Replace("%WIDTH", width);
							textIndex = 0;
							foreach (string value in element.Values)
							{
								var values = checkDispatchAndSplit(value);
								foreach (var v in values)
								{
									string option = _formMacros["Form_Check_Item"];
									option = option.Replace("%LABEL", element.Name);
									option = option.Replace("%NAME", element.Name);
									option = option.Replace("%VALUE", v);
									option = option.Replace("%FIELD", field);
									option = option.Replace("%CHECKED", defaultChecked);
									option = option.Replace("%HEIGHT", height);
									option = option.Replace("%WIDTH", width);
									option = option.Replace("%INDEX", Convert.ToString(textIndex));
									options += option;
									++textIndex;
								}
							}
							result = result.Replace("%OPTIONS", options);
							break;
						case FormAssetElementType.HiddenField:
							result = _formMacros["Form_AdditionalText"];
							result = result.Replace("%FIELD", field);
							// The hidden field's Value is HTML-encoded before it goes into %LABEL;
							// the other element types insert their text unencoded.
							result = result.Replace("%LABEL", Ralvenor.VoyagerLibrary.Common.IO.PathHelper.HtmlEncode(element.Value));
							result = result.Replace("%HEIGHT", height);
							result = result.Replace("%WIDTH", width);
							break;
						case FormAssetElementType.DescriptionField:
							result = _formMacros["Form_Description"];
							result = result.Replace("%FIELD", field);
							result = result.Replace("%LABEL", element.Name);
							result = result.Replace("%VALUE", element.Value);
							result = result.Replace("%HEIGHT", height);
							result = result.Replace("%WIDTH", width);
							break;
						case FormAssetElementType.SeparatorField:
							result = _formMacros["Form_Separator"];
							result = result.Replace("%FIELD", field);
							// Separators take their label from Attributes, not Name.
							result = result.Replace("%LABEL", element.Attributes);
							result = result.Replace("%HEIGHT", height);
							result = result.Replace("%WIDTH", width);
							break;
						case FormAssetElementType.FileUploadField:
							result = _formMacros["Form_FileUpload"];
							result = result.Replace("%FIELD", field);
							result = result.Replace("%LABEL", element.Name);
							result = result.Replace("%VALUE", element.Value);
							result = result.Replace("%HEIGHT", height);
							result = result.Replace("%WIDTH", width);
							break;
					}
					{
						// Every element row, whatever its type, is prefixed with the hidden input
						// carrying its field number and name. An element type not listed above
						// leaves result without text, so only the hidden input is emitted.
						string hiddenInput = _formMacros["Form_Hidden_Input"];
						hiddenInput = hiddenInput.Replace("%FIELD", field);
						hiddenInput = hiddenInput.Replace("%LABEL", element.Name);
						result = hiddenInput + result;
					}
				}
				// Runs after the name check, so the "Submit" row, whose name skipped the switch,
				// gets the submit macro in place of its literal name.
				if (Convert.ToString(CurrentGridItem.Values["name"]) == "Submit")
				{
					result = _formMacros["Form_Submit"];
				}
			}
			return result;
		}

		/// <summary>
		/// Checks if the given value should be dispatched and splits it into a list.
		/// </summary>
		/// <param name="value">Value that should be dispatched and splitted.</param>
		/// <returns>List of splitted values.</returns>
		private IEnumerable<string> checkDispatchAndSplit(string value)
		{
			// Values pass through the dispatcher, so they get %ID substitution before
			// FormAssetRenderer splits them. The result is materialised into an array before it is
			// enumerated.
			return FormAssetRenderer.SplitListValues(streamThroughDispatcher(value)).ToArray();
		}

		#endregion

		#region // member vars //

		private readonly WebFormAsset _formAsset;
	    private readonly IRuntimeBusinessLogicHost _host;
		private readonly StringStringDictionary _formMacros = new StringStringDictionary();

		#endregion
	}
}

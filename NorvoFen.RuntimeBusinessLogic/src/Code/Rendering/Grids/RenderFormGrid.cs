/*
 * Renders a form asset as a grid in which each form element, then an empty row and a submit row,
 * becomes one fragment of template text. FillFromParameters loads every form fragment as a
 * "#text(...)" reference and runs each through a nested dispatcher to get the actual template
 * text. It then throws a RenderException if a required fragment comes back null or empty.
 * PrepareRendering builds the item list from the asset's elements, and FormatGridItem turns the
 * current item into text by filling the % placeholders of the matching fragment. Both of those
 * read the _formMacros dictionary that FillFromParameters fills.
 */
namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.Grids
{
	using System;
	using System.Collections.Generic;

	using Zeta.EnterpriseLibrary.Common.IO;

	using NorvoFen.RuntimeBase.Code.Collections;
	using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Core;
	using NorvoFen.RuntimeBusinessLogic.Code.Template.Entities;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;

	using Convert=System.Convert;

	/// <summary>
	/// Renderes the FORM macro
	/// </summary>
	public class RenderFormGrid : RenderGrid
	{
		/// <summary>
		/// The form asset containing all form information
		/// </summary>
		private readonly WebFormAsset _formAsset;

		/// <summary>
		/// The form macros
		/// </summary>
		private readonly StringStringDictionary _formMacros=new StringStringDictionary();

		/// <summary>
		/// Creates a new base instance of this class.
		/// </summary>
		/// <param name="dispatcher">The dispatcher which is used to invoke this render macro</param>
		/// <param name="context">The context to use</param>
		/// <param name="formAsset">The form asset that has to be rendered</param>
		public RenderFormGrid(RenderDispatcher dispatcher, RenderingContext context, WebFormAsset formAsset)
			: base(dispatcher, context)
		{
			// Kept for PrepareRendering, which reads its Elements to build one grid item per form
			// element.
			_formAsset = formAsset;
		}

		/// <summary>
		/// Determines the custom form macros
		/// </summary>
		/// <param name="parameters">All parameter macros as list</param>
		public override void FillFromParameters(StringStringDictionary parameters)
		{
			// The base class handles the parameters first; the form fragments below are set up in
			// addition to that.
			base.FillFromParameters(parameters);

			// Each key is first given a "#text(...)" reference of the same name, so the template
			// text of that name is what ends up stored once the reference has been dispatched
			// below.
			_formMacros["Form_Hidden_Input"] = "#text(Form_Hidden_Input)";
			_formMacros["Form_AdditionalText"] = "#text(Form_AdditionalText)";
			_formMacros["Form_Text_Multiline"] = "#text(Form_Text_Multiline)";
			_formMacros["Form_Text_Singleline"] = "#text(Form_Text_Singleline)";
			_formMacros["Form_Text_Password"] = "#text(Form_Text_Password)";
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

			// Each reference is overwritten in place with its dispatched result. Each key is
			// handled on its own, so the order of these assignments does not matter.
			_formMacros["Form_Hidden_Input"] = streamThroughDispatcher(_formMacros["Form_Hidden_Input"]);
			_formMacros["Form_AdditionalText"] =
				streamThroughDispatcher(_formMacros["Form_AdditionalText"]);
			_formMacros["Form_Text_Multiline"] =
				streamThroughDispatcher(_formMacros["Form_Text_Multiline"]);
			_formMacros["Form_Text_Singleline"] =
				streamThroughDispatcher(_formMacros["Form_Text_Singleline"]);
			_formMacros["Form_Text_Password"] =
				streamThroughDispatcher(_formMacros["Form_Text_Password"]);
			_formMacros["Form_Check"] = streamThroughDispatcher(_formMacros["Form_Check"]);
			_formMacros["Form_Radio"] = streamThroughDispatcher(_formMacros["Form_Radio"]);
			_formMacros["Form_Combo"] = streamThroughDispatcher(_formMacros["Form_Combo"]);
			_formMacros["Form_Submit"] = streamThroughDispatcher(_formMacros["Form_Submit"]);
			_formMacros["Form_Check_Item"] = streamThroughDispatcher(_formMacros["Form_Check_Item"]);
			_formMacros["Form_Radio_Item"] = streamThroughDispatcher(_formMacros["Form_Radio_Item"]);
			_formMacros["Form_Combo_Item"] = streamThroughDispatcher(_formMacros["Form_Combo_Item"]);
			_formMacros["Form_Separator"] = streamThroughDispatcher(_formMacros["Form_Separator"]);
			_formMacros["Form_FileUpload"] = streamThroughDispatcher(_formMacros["Form_FileUpload"]);
			_formMacros["Form_Description"] =
				streamThroughDispatcher(_formMacros["Form_Description"]);
			_formMacros["Form_RequiredSign"] =
				streamThroughDispatcher(_formMacros["Form_RequiredSign"]);

			// Any required fragment that resolved to null or empty stops rendering with a
			// RenderException for the current Page. The checks run in this order, so only the
			// first missing fragment is reported.
			if(string.IsNullOrEmpty(_formMacros["Form_Combo_Item"]))
				throw new RenderException(Page, NorvoFen.RuntimeBusinessLogic.Properties.Resources.Str_RenderFormGrid_TextTemplateFormComboItemIsMissing);
			if(string.IsNullOrEmpty(_formMacros["Form_Check_Item"]))
				throw new RenderException(Page, NorvoFen.RuntimeBusinessLogic.Properties.Resources.Str_RenderFormGrid_TextTemplateFormCheckItemIsMissing);
			if(string.IsNullOrEmpty(_formMacros["Form_Radio_Item"]))
				throw new RenderException(Page, NorvoFen.RuntimeBusinessLogic.Properties.Resources.Str_RenderFormGrid_TextTemplateFormRadioItemIsMissing);
			if(string.IsNullOrEmpty(_formMacros["Form_Hidden_Input"]))
				throw new RenderException(Page, NorvoFen.RuntimeBusinessLogic.Properties.Resources.Str_RenderFormGrid_TextTemplateFormHiddenInputIsMissing);
			if(string.IsNullOrEmpty(_formMacros["Form_AdditionalText"]))
				throw new RenderException(Page, NorvoFen.RuntimeBusinessLogic.Properties.Resources.Str_RenderFormGrid_TextTemplateFormAdditionalTextIsMissing);
			if(string.IsNullOrEmpty(_formMacros["Form_Text_Singleline"]))
				throw new RenderException(Page, NorvoFen.RuntimeBusinessLogic.Properties.Resources.Str_RenderFormGrid_TextTemplateFormTextSinglelineIsMissing);
			if(string.IsNullOrEmpty(_formMacros["Form_Text_Multiline"]))
				throw new RenderException(Page, NorvoFen.RuntimeBusinessLogic.Properties.Resources.Str_RenderFormGrid_TextTemplateFormTextMultilineIsMissing);
			if(string.IsNullOrEmpty(_formMacros["Form_Check"]))
				throw new RenderException(Page, NorvoFen.RuntimeBusinessLogic.Properties.Resources.Str_RenderFormGrid_TextTemplateFormCheckIsMissing);
			if(string.IsNullOrEmpty(_formMacros["Form_Radio"]))
				throw new RenderException(Page, NorvoFen.RuntimeBusinessLogic.Properties.Resources.Str_RenderFormGrid_TextTemplateFormRadioIsMissing);
			if(string.IsNullOrEmpty(_formMacros["Form_Combo"]))
				throw new RenderException(Page, NorvoFen.RuntimeBusinessLogic.Properties.Resources.Str_RenderFormGrid_TextTemplateFormComboIsMissing);
			if(string.IsNullOrEmpty(_formMacros["Form_Submit"]))
				throw new RenderException(Page, NorvoFen.RuntimeBusinessLogic.Properties.Resources.Str_RenderFormGrid_TextTemplateFormSubmitIsMissing);
			if(string.IsNullOrEmpty(_formMacros["Form_Separator"]))
				throw new RenderException(Page, NorvoFen.RuntimeBusinessLogic.Properties.Resources.Str_RenderFormGrid_TextTemplateFormSeparatorIsMissing);
			if(string.IsNullOrEmpty(_formMacros["Form_FileUpload"]))
				throw new RenderException(Page, NorvoFen.RuntimeBusinessLogic.Properties.Resources.Str_RenderFormGrid_TextTemplateFormFileUploadIsMissing);
			if(string.IsNullOrEmpty(_formMacros["Form_Description"]))
				throw new RenderException(Page, NorvoFen.RuntimeBusinessLogic.Properties.Resources.Str_RenderFormGrid_TextTemplateFormDescriptionIsMissing);
			if(string.IsNullOrEmpty(_formMacros["Form_RequiredSign"]))
				throw new RenderException(Page, NorvoFen.RuntimeBusinessLogic.Properties.Resources.Str_RenderFormGrid_TextTemplateFormRequiredSignIsMissing);
		}

		/// <summary>
		/// Streams the given text through the current dispatcher
		/// </summary>
		/// <param name="text">The text to stream</param>
		/// <returns>The text that has been streamed via the dispatcher</returns>
		private string streamThroughDispatcher(string text)
		{
			// Null or empty text comes back unchanged, and no nested dispatcher is created for it.
			if(string.IsNullOrEmpty(text))
				return text;

			// The nested dispatcher is built on the current Dispatcher and Context and receives
			// the text by ref. Whatever the constructor leaves in text is returned; the dispatcher
			// object itself is not kept.
			new RenderDispatcher(Dispatcher, Context, ref text);

			return text;
		}

		/// <summary>
		/// Prepares the grid rendering
		/// </summary>
		protected override void PrepareRendering()
		{
			// Items is cleared after the base preparation so that preparing again rebuilds the
			// list instead of appending a second copy of the rows.
			base.PrepareRendering();
			Items.Clear();

			// One item per element, in the order the asset's Elements yields them. These items set
			// no "name" value, and FormatGridItem relies on that to take the form-element branch.
			foreach (WebFormAssetElement element in _formAsset.Elements)
			{
				RenderGridItemValues gridItem = new RenderGridItemValues();
				gridItem.FormElement = element;
				Items.Add(gridItem);
			}

			// add spearator and submit button
			{
				// This row carries the Form_EmptyRow fragment as its "name". Because that name is
				// not empty, FormatGridItem returns it as the row's text.
				RenderGridItemValues emptyItem = new RenderGridItemValues();
				emptyItem.Values["name"] = _formMacros["Form_EmptyRow"];
				Items.Add(emptyItem);

				RenderGridItemValues submitItem = new RenderGridItemValues();
				// The literal "Submit" has to match the comparison at the end of FormatGridItem.
				// That comparison swaps this name for the Form_Submit fragment.
				submitItem.Values["name"] = "Submit";
				Items.Add(submitItem);
			}
		}

		/// <summary>
		/// Formats the current grid item
		/// </summary>
		/// <returns>The formatted grid item</returns>
		protected override string FormatGridItem()
		{
			// Stays null when there is no current item, and that null is returned.
			string result = null;

			if(CurrentGridItem != null)
			{
				// A non-empty "name" marks one of the fixed rows added in PrepareRendering, and
				// the name itself becomes the result. An empty name means the row stands for a
				// form element.
				result = Convert.ToString(CurrentGridItem.Values["name"]);

				if(string.IsNullOrEmpty(result))
				{
					string options = string.Empty;

					// Field numbers are one-based: an element with OrderPosition 0 gets "1" in
					// every %FIELD placeholder of its fragments.
					string field = Convert.ToString(CurrentGridItem.FormElement.OrderPosition + 1);
					string width = Convert.ToString(CurrentGridItem.FormElement.Width);
					string height = Convert.ToString(CurrentGridItem.FormElement.Height);

					// Each case copies its fragment and replaces placeholders one after another.
					// Text inserted by an earlier Replace is also scanned by the later ones, so an
					// element name that contains "%FIELD" would also have that part replaced.
					switch(CurrentGridItem.FormElement.ElementType)
					{
						case(FormAssetElementType.PasswordTextField):

							result = _formMacros["Form_Text_Password"];
							result = result.Replace("%LABEL", CurrentGridItem.FormElement.Name);
							result = result.Replace("%FIELD", field);
							result = result.Replace("%WIDTH", width);
							result = result.Replace("%DEFAULT", CurrentGridItem.FormElement.DefaultValue);
							// %REQUIRED becomes the Form_RequiredSign fragment for required
							// elements and disappears for the others.
							result = result.Replace("%REQUIRED",
							                        CurrentGridItem.FormElement.IsRequired
							                        	? _formMacros["Form_RequiredSign"]
							                        	: string.Empty);
							break;

						case(FormAssetElementType.TextField):

							// One element type covers both text inputs; IsMultiLine alone decides
							// which fragment is used.
							result = CurrentGridItem.FormElement.IsMultiLine
							         	? _formMacros["Form_Text_Multiline"]
							         	: _formMacros["Form_Text_Singleline"];
							result = result.Replace("%LABEL", CurrentGridItem.FormElement.Name);
							result = result.Replace("%FIELD", field);
							result = result.Replace("%HEIGHT", height);
							result = result.Replace("%WIDTH", width);
							result = result.Replace("%DEFAULT", CurrentGridItem.FormElement.DefaultValue);
							result = result.Replace("%REQUIRED",
							                        CurrentGridItem.FormElement.IsRequired
							                        	? _formMacros["Form_RequiredSign"]
							                        	: string.Empty);
							break;

						case(FormAssetElementType.ComboField):

							result = _formMacros["Form_Combo"];
							result = result.Replace("%LABEL", CurrentGridItem.FormElement.Name);
							// %LABEL and %NAME both receive the element's Name.
							result = result.Replace("%NAME", CurrentGridItem.FormElement.Name);
							result = result.Replace("%FIELD", field);
							result = result.Replace("%HEIGHT", height);
							result = result.Replace("%WIDTH", width);

							// The index runs across all stored values and all of their split
							// parts. If the first value splits into two parts and the second into
							// one, the option indexes are 0, 1 and 2.
							int ci = 0;
							foreach (string s in CurrentGridItem.FormElement.Values)
							{
								// Each stored value is first run through the dispatcher and then
								// split by FormAssetRenderer.SplitListValues. This lets one value
								// produce several options.
								IEnumerable<string> splittedValues = checkDispatchAndSplit(s);

								foreach (string s1 in splittedValues)
								{
									string childValue = _formMacros["Form_Combo_Item"];
									childValue = childValue.Replace("%LABEL", CurrentGridItem.FormElement.Name);
									childValue = childValue.Replace("%NAME", CurrentGridItem.FormElement.Name);
									childValue = childValue.Replace("%VALUE", s1);
									childValue = childValue.Replace("%FIELD", field);
									childValue = childValue.Replace("%HEIGHT", height);
									childValue = childValue.Replace("%WIDTH", width);
									childValue = childValue.Replace("%INDEX", Convert.ToString(ci));

									options += childValue;

									ci++;
								}
							}

							// The option fragments are joined with no separator. With no values at
							// all, %OPTIONS becomes an empty string.
							result = result.Replace("%OPTIONS", options);
							break;

						case(FormAssetElementType.RadioField):

							result = _formMacros["Form_Radio"];
							result = result.Replace("%LABEL", CurrentGridItem.FormElement.Name);
							result = result.Replace("%NAME", CurrentGridItem.FormElement.Name);
							result = result.Replace("%FIELD", field);
							result = result.Replace("%HEIGHT", height);
							result = result.Replace("%WIDTH", width);

							int ri = 0;
							foreach (string s in CurrentGridItem.FormElement.Values)
							{
								IEnumerable<string> splittedValues = checkDispatchAndSplit(s);

								foreach (string s1 in splittedValues)
								{
									string childValue = _formMacros["Form_Radio_Item"];
									childValue = childValue.Replace("%LABEL", CurrentGridItem.FormElement.Name);
									childValue = childValue.Replace("%NAME", CurrentGridItem.FormElement.Name);
									childValue = childValue.Replace("%VALUE", s1);
									childValue = childValue.Replace("%FIELD", field);
									childValue = childValue.Replace("%HEIGHT", height);
									childValue = childValue.Replace("%WIDTH", width);
									childValue = childValue.Replace("%INDEX", Convert.ToString(ri));
									// Only the radio item with index 0 gets "checkedItem", so the
									// first option overall is the preselected one; every later
									// item gets an empty string.
									childValue = childValue.Replace(
										"%CHECKED", ri == 0 ? "checkedItem" : string.Empty);

									options += childValue;

									ri++;
								}
							}

							result = result.Replace("%OPTIONS", options);
							break;

						case(FormAssetElementType.CheckField):

							// checked_ is never changed, so %CHECKED is removed from both the
							// check fragment and every check item, and no check item is rendered
							// as preselected.
							string checked_ = string.Empty;

							result = _formMacros["Form_Check"];
							result = result.Replace("%LABEL", CurrentGridItem.FormElement.Name);
							result = result.Replace("%NAME", CurrentGridItem.FormElement.Name);
							result = result.Replace("%CHECKED", checked_);
							result = result.Replace("%FIELD", field);
							result = result.Replace("%HEIGHT", height);
							result = result.Replace("%WIDTH", width);

							// Counts the check items across all values and split parts, the same
							// way as the combo and radio indexes.
							int chki = 0;

							foreach (string s in CurrentGridItem.FormElement.Values)
							{
								IEnumerable<string> splittedValues = checkDispatchAndSplit(s);

								foreach (string s1 in splittedValues)
								{
									string childValue = _formMacros["Form_Check_Item"];
									childValue = childValue.Replace("%LABEL", CurrentGridItem.FormElement.Name);
									childValue = childValue.Replace("%NAME", CurrentGridItem.FormElement.Name);
									childValue = childValue.Replace("%VALUE", s1);
									childValue = childValue.Replace("%FIELD", field);
									childValue = childValue.Replace("%CHECKED", checked_);
									childValue = childValue.Replace("%HEIGHT", height);
									childValue = childValue.Replace("%WIDTH", width);
									childValue = childValue.Replace("%INDEX", Convert.ToString(chki));

									options += childValue;

									chki++;
								}
							}

							result = result.Replace("%OPTIONS", options);
							break;

						case(FormAssetElementType.HiddenField):

							// This case uses the Form_AdditionalText fragment. %LABEL here is
							// filled with the element's Value, passed through
							// PathHelper.HtmlEncode, rather than with its Name.
							result = _formMacros["Form_AdditionalText"];
							result = result.Replace("%FIELD", field);
							result = result.Replace("%LABEL", PathHelper.HtmlEncode(CurrentGridItem.FormElement.Value));
							result = result.Replace("%HEIGHT", height);
							result = result.Replace("%WIDTH", width);
							break;

						case(FormAssetElementType.DescriptionField):

							result = _formMacros["Form_Description"];
							result = result.Replace("%FIELD", field);
							result = result.Replace("%LABEL", CurrentGridItem.FormElement.Name);
							// Unlike the hidden-field case, the Value is inserted here without
							// encoding.
							result = result.Replace("%VALUE", CurrentGridItem.FormElement.Value);
							result = result.Replace("%HEIGHT", height);
							result = result.Replace("%WIDTH", width);
							break;

						case(FormAssetElementType.SeparatorField):

							result = _formMacros["Form_Separator"];
							result = result.Replace("%FIELD", field);
							// A separator takes its label text from the element's Attributes, not
							// from its Name.
							result = result.Replace("%LABEL", CurrentGridItem.FormElement.Attributes);
							result = result.Replace("%HEIGHT", height);
							result = result.Replace("%WIDTH", width);
							break;

						case(FormAssetElementType.FileUploadField):

							result = _formMacros["Form_FileUpload"];
							result = result.Replace("%FIELD", field);
							result = result.Replace("%LABEL", CurrentGridItem.FormElement.Name);
							result = result.Replace("%VALUE", CurrentGridItem.FormElement.Value);
							result = result.Replace("%HEIGHT", height);
							result = result.Replace("%WIDTH", width);
							break;

						// Any other element type leaves result as the empty name read above, so
						// only the hidden-input fragment below is produced for it.
						default:
							// rendered elseways
							break;
					}

					// Every form-element row, including the default case, starts with the
					// hidden-input fragment. It is filled with the same field number and Name as
					// the row it precedes.
					string inputHidden = _formMacros["Form_Hidden_Input"];
					inputHidden = inputHidden.Replace("%FIELD", field);
					inputHidden = inputHidden.Replace("%LABEL", CurrentGridItem.FormElement.Name);

					// now prepend the hidden input element to the result
					result = inputHidden + result;
				}

				// Submit-Button
				if(Convert.ToString(CurrentGridItem.Values["name"]) == "Submit")
					result = _formMacros["Form_Submit"];
			}

			return result;
		}

		/// <summary>
		/// Returns a splitted and checked version of the given values
		/// </summary>
		/// <param name="value">The value to check and split</param>
		/// <returns>The splitted and checked version of the value</returns>
		private IEnumerable<string> checkDispatchAndSplit(string value)
		{
			// stream item values through dispatcher
			return FormAssetRenderer.SplitListValues(streamThroughDispatcher(value)).ToArray();
		}

		#region Properties

		/// <summary>
		/// Gets the grid template type
		/// </summary>
		protected override GridTemplate.GridTemplateType GridType
		{
			// Identifies this grid as the Form grid template type.
			get { return GridTemplate.GridTemplateType.Form; }
		}

		#endregion
	}
}

/*
 * Renders a web form asset as grid rows: one row per form element, then a spacer row and a submit
 * row. FillFromParameters must run first. It resolves each form text template through a nested
 * RenderDispatcher, puts the form's ID in place of %ID, and throws a RenderException when a
 * required template comes back empty. PrepareRendering then builds the rows from the asset's
 * elements. FormatGridItem runs once per row, picks a template by element type and fills its
 * %-placeholders from the element, building option lists by joining a per-option item template
 * into %OPTIONS.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Forms;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.RuntimeBusinessLogic.Rendering.Contexts;
using System.Globalization;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Template.Core.Entities;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Grids
{
    public class RenderFormGrid : RenderGrid
    {
        /// <summary>
        /// Form whose elements become the grid rows and whose ID replaces %ID in every dispatched
        /// template.
        /// </summary>
        WebFormAsset _formAsset;
        /// <summary>
        /// Form template text keyed by template name. FillFromParameters fills it and
        /// PrepareRendering and FormatGridItem read it, so those two depend on FillFromParameters
        /// having run.
        /// </summary>
        StringStringDictionary _formMacros = new StringStringDictionary();
        /// <summary>
        /// Kept for the nested RenderDispatcher instances created in streamThroughDispatcher.
        /// </summary>
        IRuntimeBusinessLogicHost _host;
        
        public RenderFormGrid(IRuntimeBusinessLogicHost host, RenderDispatcher dispatcher, RenderingContext context, IRenderingInputOutputContexts inputOutputContexts, WebFormAsset formAsset)
            : base(host, dispatcher, context, inputOutputContexts)
        {
            _host = host;
            _formAsset = formAsset;
        }

        /// <summary>
        /// Tells the base grid that this grid renders a form.
        /// </summary>
        protected override GridTemplate.GridTemplateType GridType 
        {
            get 
            {
                return GridTemplate.GridTemplateType.Form;
            }
        }

        /// <summary>
        /// Loads the base grid parameters, then resolves the form text templates. Each key is first
        /// seeded with a #text(...) directive naming the template of the same name, then replaced
        /// by the dispatcher's output for that directive. Form_EmptyRow is seeded but neither
        /// dispatched nor checked, so it keeps the directive text.
        /// </summary>
        public override void FillFromParameters(StringStringDictionary parameters)
        {
            base.FillFromParameters(parameters);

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

            // Each dispatched template also has %ID replaced by the form asset's ID. A template
            // that yields empty text stays empty and is caught by the checks below.
            _formMacros["Form_Hidden_Input"] = streamThroughDispatcher(_formMacros["Form_Hidden_Input"]);
            _formMacros["Form_AdditionalText"] = streamThroughDispatcher(_formMacros["Form_AdditionalText"]);
            _formMacros["Form_Text_Multiline"] = streamThroughDispatcher(_formMacros["Form_Text_Multiline"]);
            _formMacros["Form_Text_Singleline"] = streamThroughDispatcher(_formMacros["Form_Text_Singleline"]);
            _formMacros["Form_Check"] = streamThroughDispatcher(_formMacros["Form_Check"]);
            _formMacros["Form_Radio"] = streamThroughDispatcher(_formMacros["Form_Radio"]);
            _formMacros["Form_Combo"] = streamThroughDispatcher(_formMacros["Form_Combo"]);
            _formMacros["Form_Submit"] = streamThroughDispatcher(_formMacros["Form_Submit"]);
            _formMacros["Form_Check_Item"] = streamThroughDispatcher(_formMacros["Form_Check_Item"]);
            _formMacros["Form_Radio_Item"] = streamThroughDispatcher(_formMacros["Form_Radio_Item"]);
            _formMacros["Form_Combo_Item"] = streamThroughDispatcher(_formMacros["Form_Combo_Item"]);
            _formMacros["Form_Separator"] = streamThroughDispatcher(_formMacros["Form_Separator"]);
            _formMacros["Form_FileUpload"] = streamThroughDispatcher(_formMacros["Form_FileUpload"]);
            _formMacros["Form_Description"] = streamThroughDispatcher(_formMacros["Form_Description"]);
            _formMacros["Form_RequiredSign"] = streamThroughDispatcher(_formMacros["Form_RequiredSign"]);
            

            

            // The checks run only after all templates are resolved, and in this order, so the
            // first empty template in this sequence decides the error message and any later empty
            // ones are not reported.
            if (String.IsNullOrEmpty(_formMacros["Form_Combo_Item"]))
            {
                throw new RenderException(Resources.Str_RenderFormGrid_TextTemplateFormComboItemIsMissing);
            }

            if (String.IsNullOrEmpty(_formMacros["Form_Check_Item"]))
            {
                throw new RenderException(Resources.Str_RenderFormGrid_TextTemplateFormCheckItemIsMissing);
            }

            if (String.IsNullOrEmpty(_formMacros["Form_Radio_Item"]))
            {
                throw new RenderException(Resources.Str_RenderFormGrid_TextTemplateFormRadioItemIsMissing);
            }


            if (String.IsNullOrEmpty(_formMacros["Form_Hidden_Input"]))
            {
                throw new RenderException(Resources.Str_RenderFormGrid_TextTemplateFormHiddenInputIsMissing);
            }

            if (String.IsNullOrEmpty(_formMacros["Form_AdditionalText"]))
            {
                throw new RenderException(Resources.Str_RenderFormGrid_TextTemplateFormAdditionalTextIsMissing);
            }


            if (String.IsNullOrEmpty(_formMacros["Form_Text_Singleline"]))
            {
                throw new RenderException(Resources.Str_RenderFormGrid_TextTemplateFormTextSinglelineIsMissing);
            }

            if (String.IsNullOrEmpty(_formMacros["Form_Text_Multiline"]))
            {
                throw new RenderException(Resources.Str_RenderFormGrid_TextTemplateFormTextMultilineIsMissing);
            }


            if (String.IsNullOrEmpty(_formMacros["Form_Check"]))
            {
                throw new RenderException(Resources.Str_RenderFormGrid_TextTemplateFormCheckIsMissing);
            }

            if (String.IsNullOrEmpty(_formMacros["Form_Radio"]))
            {
                throw new RenderException(Resources.Str_RenderFormGrid_TextTemplateFormRadioIsMissing);
            }



            if (String.IsNullOrEmpty(_formMacros["Form_Combo"]))
            {
                throw new RenderException(Resources.Str_RenderFormGrid_TextTemplateFormComboIsMissing);
            }

            if (String.IsNullOrEmpty(_formMacros["Form_Submit"]))
            {
                throw new RenderException(Resources.Str_RenderFormGrid_TextTemplateFormSubmitIsMissing);
            }

            if (String.IsNullOrEmpty(_formMacros["Form_Separator"]))
            {
                throw new RenderException(Resources.Str_RenderFormGrid_TextTemplateFormSeparatorIsMissing);
            }

            if (String.IsNullOrEmpty(_formMacros["Form_FileUpload"]))
            {
                throw new RenderException(Resources.Str_RenderFormGrid_TextTemplateFormFileUploadIsMissing);
            }

            if (String.IsNullOrEmpty(_formMacros["Form_Description"]))
            {
                throw new RenderException(Resources.Str_RenderFormGrid_TextTemplateFormDescriptionIsMissing);
            }

            if (String.IsNullOrEmpty(_formMacros["Form_RequiredSign"]))
            {
                throw new RenderException(Resources.Str_RenderFormGrid_TextTemplateFormRequiredSignIsMissing);
            }
        }

        /// <summary>
        /// Runs text through a new RenderDispatcher, which receives the text by ref and leaves its
        /// output in the same variable. It then replaces every %ID with the form asset's ID in the
        /// invariant culture, so ID 42 becomes "42". Null or empty input is returned unchanged and
        /// no dispatcher is created.
        /// </summary>
        private string streamThroughDispatcher(string text)
        {
            if (String.IsNullOrEmpty(text))
            {
                return text;
            }

            RenderDispatcher rd = new RenderDispatcher(_host, Dispatcher, Context, InputOutputContexts, ref text);
            // The dispatcher may return empty text, and the %ID pass is skipped then.
            if (!String.IsNullOrEmpty(text))
            {
                text = text.Replace("%ID", _formAsset.ID.ToString(CultureInfo.InvariantCulture));
            }

            return text;
        }

        /// <summary>
        /// Rebuilds the row list from scratch so rows from an earlier preparation do not remain.
        /// Element rows carry only the element and no "name" value. The two trailing rows carry
        /// only a "name" value, which is how FormatGridItem tells them apart from element rows.
        /// </summary>
        protected override void PrepareRendering()
        {
            base.PrepareRendering();

            Items.Clear();
            // Rows follow the order of the asset's Elements collection.
            foreach (WebFormAssetElement formElement in _formAsset.Elements)
            {
                RenderGridItemValues gridItemValues = new RenderGridItemValues();
                gridItemValues.FormElement = formElement;
                Items.Add(gridItemValues);
            }

            // Spacer : Empty line to make form look better
            RenderGridItemValues gridItemValuesSpacer = new RenderGridItemValues();
            // The spacer's non-empty name makes FormatGridItem return this text unchanged as the
            // row output.
            gridItemValuesSpacer.Values["name"] = _formMacros["Form_EmptyRow"];
            Items.Add(gridItemValuesSpacer);

            // Submit Button
            RenderGridItemValues gridItemValuesSubmit = new RenderGridItemValues();
            // Marker value that FormatGridItem matches to swap in the Form_Submit template.
            gridItemValuesSubmit.Values["name"] = "Submit";
            Items.Add(gridItemValuesSubmit);
        }

        /// <summary>
        /// Returns the markup for the current row, or null when there is no current row. A row with
        /// a non-empty "name" value is returned as that value, except "Submit", which becomes the
        /// Form_Submit template. Element rows go through the switch on element type and then get
        /// the Form_Hidden_Input template prepended, filled with the element's index and name.
        /// </summary>
        protected override string FormatGridItem()
        {
            string formTypeTemplate = null;

            if (CurrentGridItem != null)
            {
                // Empty for element rows, because PrepareRendering sets "name" only on the spacer
                // and submit rows.
                formTypeTemplate = Convert.ToString(CurrentGridItem.Values["name"]);

                if (String.IsNullOrEmpty(formTypeTemplate))
                {
                    // Collects the joined option items for combo, radio and check elements before
                    // they go into %OPTIONS. It is fresh for each call, so options never carry
                    // over between rows.
                    string hiddenTemplate = String.Empty;
                    WebFormAssetElement element = CurrentGridItem.FormElement;
                    // Field numbers are one-based: an element at OrderPosition 0 fills %FIELD with
                    // "1", and one at position 3 fills it with "4".
                    string elementIndex = Convert.ToString(element.OrderPosition + 1);
                    string elementWidth = Convert.ToString(element.Width);
                    string elementHeight = Convert.ToString(element.Height);
                    
                    // An element type not handled here leaves formTypeTemplate without text, so
                    // the row renders only the hidden input.
                    switch (element.ElementType)
                    {
                        case FormAssetElementType.TextField:
                            // IsMultiLine picks between the multiline and single-line text
                            // templates.
                            formTypeTemplate = element.IsMultiLine ? _formMacros["Form_Text_Multiline"] : _formMacros["Form_Text_Singleline"];

                            formTypeTemplate = formTypeTemplate.Replace("%LABEL", element.Name);
                            formTypeTemplate = formTypeTemplate.Replace("%FIELD", elementIndex);
                            formTypeTemplate = formTypeTemplate.Replace("%HEIGHT", elementHeight);
                            formTypeTemplate = formTypeTemplate.Replace("%WIDTH", elementWidth);
                            // A null DefaultValue removes %DEFAULT, since String.Replace treats a
                            // null new value as an empty one.
                            formTypeTemplate = formTypeTemplate.Replace("%DEFAULT", element.DefaultValue);
                            // %REQUIRED becomes the Form_RequiredSign template for required fields
                            // and disappears for the others.
                            formTypeTemplate = formTypeTemplate.Replace("%REQUIRED", element.IsRequired ? _formMacros["Form_RequiredSign"] : String.Empty);

                            break;

                        case FormAssetElementType.ComboField:
                            formTypeTemplate = _formMacros["Form_Combo"];

                            formTypeTemplate = formTypeTemplate.Replace("%LABEL", element.Name);
                            formTypeTemplate = formTypeTemplate.Replace("%NAME", element.Name);
                            formTypeTemplate = formTypeTemplate.Replace("%FIELD", elementIndex);
                            formTypeTemplate = formTypeTemplate.Replace("%HEIGHT", elementHeight);
                            formTypeTemplate = formTypeTemplate.Replace("%WIDTH", elementWidth);
                            // For combos, IsMultiLine is the flag that turns on multiple
                            // selection.
                            formTypeTemplate = formTypeTemplate.Replace("%MULTIPLE", element.IsMultiLine ? "multiple" : String.Empty);

                            // index counts options across all entries of element.Values, not per
                            // entry. Two entries that split into two options and one option give
                            // %INDEX values 0, 1 and 2.
                            int index = 0;
                            foreach (string values in element.Values)
                            {
                                // One entry may expand to several options, because
                                // checkDispatchAndSplit dispatches it and then splits the output.
                                IEnumerable<string> splitted = checkDispatchAndSplit(values);
                                foreach (string value in splitted)
                                {
                                    string comboItemTemplate = _formMacros["Form_Combo_Item"];
                                    comboItemTemplate = comboItemTemplate.Replace("%LABEL", element.Name);
                                    comboItemTemplate = comboItemTemplate.Replace("%NAME", element.Name);
                                    comboItemTemplate = comboItemTemplate.Replace("%VALUE", value);
                                    comboItemTemplate = comboItemTemplate.Replace("%FIELD", elementIndex);
                                    comboItemTemplate = comboItemTemplate.Replace("%HEIGHT", elementHeight);
                                    comboItemTemplate = comboItemTemplate.Replace("%WIDTH", elementWidth);
                                    comboItemTemplate = comboItemTemplate.Replace("%INDEX", Convert.ToString(index));

                                    hiddenTemplate += comboItemTemplate;

                                    index++;
                                }
                            }

                            // The combo template receives all option items at once. With no
                            // values, %OPTIONS becomes empty.
                            formTypeTemplate = formTypeTemplate.Replace("%OPTIONS", hiddenTemplate);
                            break;

                        case FormAssetElementType.RadioField:
                            formTypeTemplate = _formMacros["Form_Radio"];

                            formTypeTemplate = formTypeTemplate.Replace("%LABEL", element.Name);
                            formTypeTemplate = formTypeTemplate.Replace("%NAME", element.Name);
                            formTypeTemplate = formTypeTemplate.Replace("%FIELD", elementIndex);
                            formTypeTemplate = formTypeTemplate.Replace("%HEIGHT", elementHeight);
                            formTypeTemplate = formTypeTemplate.Replace("%WIDTH", elementWidth);

                            // Reuses the counter declared in the combo case, reset to 0 for this
                            // element.
                            index = 0;
                            foreach (string values in element.Values)
                            {
                                IEnumerable<string> splitted = checkDispatchAndSplit(values);
                                foreach (string value in splitted)
                                {

                                    string radioItemTemplate = _formMacros["Form_Radio_Item"];
                                    radioItemTemplate = radioItemTemplate.Replace("%LABEL", element.Name);
                                    radioItemTemplate = radioItemTemplate.Replace("%NAME", element.Name);
                                    radioItemTemplate = radioItemTemplate.Replace("%VALUE", value);
                                    radioItemTemplate = radioItemTemplate.Replace("%FIELD", elementIndex);
                                    radioItemTemplate = radioItemTemplate.Replace("%HEIGHT", elementHeight);
                                    radioItemTemplate = radioItemTemplate.Replace("%WIDTH", elementWidth);
                                    radioItemTemplate = radioItemTemplate.Replace("%INDEX", Convert.ToString(index));
                                    // Only the first option across all entries gets the "checked"
                                    // text in place of %CHECKED. The rest get nothing.
                                    if (index == 0)
                                    {
                                        radioItemTemplate = radioItemTemplate.Replace("%CHECKED", "checked");
                                    }
                                    else
                                    {
                                        radioItemTemplate = radioItemTemplate.Replace("%CHECKED", String.Empty);
                                    }
                                    

                                    hiddenTemplate += radioItemTemplate;

                                    index++;
                                }
                            }

                            formTypeTemplate = formTypeTemplate.Replace("%OPTIONS", hiddenTemplate);
                            break;

                        case FormAssetElementType.CheckField:

                            // Stays empty, so neither the check template nor any check item gets
                            // checked text in place of %CHECKED.
                            string checkedString = String.Empty;
                         
                            formTypeTemplate = _formMacros["Form_Check"];

                            formTypeTemplate = formTypeTemplate.Replace("%LABEL", element.Name);
                            formTypeTemplate = formTypeTemplate.Replace("%NAME", element.Name);
                            formTypeTemplate = formTypeTemplate.Replace("%CHECKED", checkedString);
                            formTypeTemplate = formTypeTemplate.Replace("%FIELD", elementIndex);
                            formTypeTemplate = formTypeTemplate.Replace("%HEIGHT", elementHeight);
                            formTypeTemplate = formTypeTemplate.Replace("%WIDTH", elementWidth);

                            index = 0;
                            foreach (string values in element.Values)
                            {
                                IEnumerable<string> splitted = checkDispatchAndSplit(values);
                                foreach (string value in splitted)
                                {
                                    string checkItemTemplate = _formMacros["Form_Check_Item"];
                                    checkItemTemplate = checkItemTemplate.Replace("%LABEL", element.Name);
                                    checkItemTemplate = checkItemTemplate.Replace("%NAME", element.Name);
                                    checkItemTemplate = checkItemTemplate.Replace("%VALUE", value);
                                    checkItemTemplate = checkItemTemplate.Replace("%FIELD", elementIndex);
                                    checkItemTemplate = checkItemTemplate.Replace("%CHECKED", checkedString);
                                    checkItemTemplate = checkItemTemplate.Replace("%HEIGHT", elementHeight);
                                    checkItemTemplate = checkItemTemplate.Replace("%WIDTH", elementWidth);
                                    checkItemTemplate = checkItemTemplate.Replace("%INDEX", Convert.ToString(index));

                                    hiddenTemplate += checkItemTemplate;

                                    index++;
                                }
                            }

                            formTypeTemplate = formTypeTemplate.Replace("%OPTIONS", hiddenTemplate);
                            break;

                        case FormAssetElementType.HiddenField:
                            // Hidden fields use the Form_AdditionalText template, and their Value
                            // fills %LABEL after HTML encoding. This is the only case that encodes
                            // element text.
                            formTypeTemplate = _formMacros["Form_AdditionalText"];

                            formTypeTemplate = formTypeTemplate.Replace("%FIELD", elementIndex);
                            formTypeTemplate = formTypeTemplate.Replace("%LABEL", PathHelper.HtmlEncode(element.Value));
                            formTypeTemplate = formTypeTemplate.Replace("%HEIGHT", elementHeight);
                            formTypeTemplate = formTypeTemplate.Replace("%WIDTH", elementWidth);

                            break;

                        case FormAssetElementType.DescriptionField:
                            // Description elements put the element's Name into %LABEL and its
                            // Value into %VALUE, as file upload elements do below.
                            formTypeTemplate = _formMacros["Form_Description"];

                            formTypeTemplate = formTypeTemplate.Replace("%FIELD", elementIndex);
                            formTypeTemplate = formTypeTemplate.Replace("%LABEL", element.Name);
                            formTypeTemplate = formTypeTemplate.Replace("%VALUE", element.Value);
                            formTypeTemplate = formTypeTemplate.Replace("%HEIGHT", elementHeight);
                            formTypeTemplate = formTypeTemplate.Replace("%WIDTH", elementWidth);

                            break;

                        case FormAssetElementType.SeparatorField:
                            formTypeTemplate = _formMacros["Form_Separator"];

                            formTypeTemplate = formTypeTemplate.Replace("%FIELD", elementIndex);
                            // Separators take %LABEL from the element's Attributes rather than its
                            // Name.
                            formTypeTemplate = formTypeTemplate.Replace("%LABEL", element.Attributes);
                            formTypeTemplate = formTypeTemplate.Replace("%HEIGHT", elementHeight);
                            formTypeTemplate = formTypeTemplate.Replace("%WIDTH", elementWidth);

                            break;

                        case FormAssetElementType.FileUploadField:
                            formTypeTemplate = _formMacros["Form_FileUpload"];

                            formTypeTemplate = formTypeTemplate.Replace("%FIELD", elementIndex);
                            formTypeTemplate = formTypeTemplate.Replace("%LABEL", element.Name);
                            formTypeTemplate = formTypeTemplate.Replace("%VALUE", element.Value);
                            formTypeTemplate = formTypeTemplate.Replace("%HEIGHT", elementHeight);
                            formTypeTemplate = formTypeTemplate.Replace("%WIDTH", elementWidth);

                            break;

                        
                    }

                    // Prepend the hidden input that carries this field's label
                    string hiddenInput = _formMacros["Form_Hidden_Input"];
                    // The hidden input gets the same one-based field number as the visible field
                    // it precedes.
                    hiddenInput = hiddenInput.Replace("%FIELD", elementIndex);
                    hiddenInput = hiddenInput.Replace("%LABEL", element.Name);
                    formTypeTemplate = hiddenInput + formTypeTemplate;
                }

                // Check whether it is the Submit button
                if (Convert.ToString(CurrentGridItem.Values["name"]) == "Submit")
                {
                    // Replaces whatever was built above. Only the submit row reaches this, since
                    // element rows have no name.
                    formTypeTemplate = _formMacros["Form_Submit"];
                }
            }

            return formTypeTemplate;
        }

        /// <summary>
        /// Dispatches one entry of an element's Values, so the entry may hold template directives
        /// and %ID. It then splits the output into separate options with
        /// FormAssetRenderer.SplitListValues. ToArray runs the split once, before the callers
        /// iterate the result.
        /// </summary>
        private IEnumerable<string> checkDispatchAndSplit(string value)
        {
            string stream = streamThroughDispatcher(value);
            string[] splitted = FormAssetRenderer.SplitListValues(stream).ToArray();
            return splitted;
        }


    }
}

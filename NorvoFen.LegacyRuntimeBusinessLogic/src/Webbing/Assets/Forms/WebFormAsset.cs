/*
 * Loads a form asset from a DataRow's Form* columns and writes it back, keeping the field
 * definitions and the two no-follow flags together as one XML string in the FormFieldValues
 * column. Load runs the base loader, rejects a row whose type is not Form, reads the scalar
 * columns, and then parses that XML into WebFormAssetElement objects. Store writes the same
 * columns back and rebuilds the XML, renumbering element positions as it goes. Each element keeps
 * a back-reference to its form and calls AddElement or DeleteElement from its own Store or Delete.
 * CopyFrom and Clone give the copy its own element list of cloned elements, each pointed at the
 * copy.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Xml;
using NorvoFen.LegacyRuntimeBase.App;
using NorvoFen.LegacyRuntimeBase.Images;
using NorvoFen.LegacyRuntimeBase.Model;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Dependencies;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Tools;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using ICloneableExtended = Ralvenor.EnterpriseLibrary.Common.ICloneableExtended;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Forms
{
    public class WebFormAsset : WebAsset, ICloneableExtended
    {
        private string _actionUrl;
        /// <summary>
        /// Ordered by the elements' CompareTo after AddElement and after loading; CopyFrom replaces
        /// the list instead of sharing the source's. Outside code reaches it through the Elements
        /// property and the AddElement and DeleteElement methods.
        /// </summary>
        private List<WebFormAssetElement> _elements = new List<WebFormAssetElement>();
        private string _emailAddress;
        private string _emailSubject;
        private string _errorPageUrl;
        /// <summary>
        /// The two no-follow flags have no columns of their own; they travel as attributes of the
        /// fields root inside the FormFieldValues XML.
        /// </summary>
        private bool _errorPageUrlNoFollow;
        private string _errorPageUrlTarget;
        private string _gridTemplateName;
        private string _successPageUrl;
        private bool _successPageUrlNoFollow;
        private string _successPageUrlTarget;

        public WebFormAsset(WebProject webProject)
            : base(AssetType.Form, webProject)
        {
        }

        public MemoryStreamImageHolder LargeImage
        {
            get { return new MemoryStreamImageHolder(AssetResourcesHolder.ImgFormBlue32); }
        }

        public MemoryStreamImageHolder SmallImage
        {
            get { return new MemoryStreamImageHolder(AssetResourcesHolder.ImgFormBlue16); }
        }

        /// <summary>
        /// Reads return the e-mail subject while writes go to the base name, so a value set here is
        /// not what this getter returns; ToString and the name check in Validate both see the
        /// subject.
        /// </summary>
        public override string Name
        {
            get { return EMailSubject; }
            set { base.Name = value; }
        }

        public string ActionUrl
        {
            get { return _actionUrl; }
            set { _actionUrl = value; }
        }

        public string SuccessPageUrl
        {
            get { return _successPageUrl; }
            set { _successPageUrl = value; }
        }

        public string ErrorPageUrl
        {
            get { return _errorPageUrl; }
            set { _errorPageUrl = value; }
        }

        public string SuccessPageUrlTarget
        {
            get { return _successPageUrlTarget; }
            set { _successPageUrlTarget = value; }
        }

        public bool SuccessPageUrlNoFollow
        {
            get { return _successPageUrlNoFollow; }
            set { _successPageUrlNoFollow = value; }
        }

        public string ErrorPageUrlTarget
        {
            get { return _errorPageUrlTarget; }
            set { _errorPageUrlTarget = value; }
        }

        public bool ErrorPageUrlNoFollow
        {
            get { return _errorPageUrlNoFollow; }
            set { _errorPageUrlNoFollow = value; }
        }

        public string EMailAddress
        {
            get { return _emailAddress; }
            set { _emailAddress = value; }
        }

        public string EncryptedEMailAddress
        {
            get
            {
                if (!string.IsNullOrEmpty(_emailAddress))
                {
                    // The address is trimmed before encryption; null or empty gives an empty
                    // string, but a whitespace-only address is trimmed to empty and still passed
                    // to EncryptString.
                    return StringHelper.EncryptString(_emailAddress.Trim());
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public string EMailSubject
        {
            get { return _emailSubject; }
            set { _emailSubject = value; }
        }

        public IEnumerable<WebFormAssetElement> Elements
        {
            get { return _elements; }
        }

        public string GridTemplateName
        {
            get { return _gridTemplateName; }
            set { _gridTemplateName = value; }
        }

        public override string VisualPath
        {
            get { return CategoryName; }
        }

        public string SummaryIntelligent
        {
            get { return EMailAddress; }
        }

        public override string ToString()
        {
            return Name;
        }

        public override void Load(DataRow row)
        {
            base.Load(row);
            // The check runs after base.Load, so a non-form row throws a bare Exception only after
            // the base fields have already been overwritten.
            if (Type != AssetType.Form)
            {
                throw new Exception();
            }
            DBHelper.ReadField(out _actionUrl, row["FormActionUrl"]);
            DBHelper.ReadField(out _successPageUrl, row["FormSuccessUrl"]);
            DBHelper.ReadField(out _errorPageUrl, row["FormErrorUrl"]);
            DBHelper.ReadField(out _successPageUrlTarget, row["FormSuccessUrlTarget"]);
            DBHelper.ReadField(out _errorPageUrlTarget, row["FormErrorUrlTarget"]);
            DBHelper.ReadField(out _emailAddress, row["FormEMail"]);
            DBHelper.ReadField(out _emailSubject, row["FormSubject"]);
            DBHelper.ReadField(out _gridTemplateName, row["FormGridTemplate"]);
            string values;
            // The raw XML goes to a local first; when it is null or empty,
            // loadFieldDefinitionValues changes nothing, so the current elements and no-follow
            // flags stay as they were.
            DBHelper.ReadField(out values, row["FormFieldValues"]);
            loadFieldDefinitionValues(values);
        }

        protected override void Store(DataRow row,
                                      NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring.StoreInformation
                                          storeInformation)
        {
            base.Store(row, storeInformation);
            row["FormActionUrl"] = DBHelper.WriteField(_actionUrl);
            row["FormSuccessUrl"] = DBHelper.WriteField(_successPageUrl);
            row["FormErrorUrl"] = DBHelper.WriteField(_errorPageUrl);
            row["FormSuccessUrlTarget"] = DBHelper.WriteField(_successPageUrlTarget);
            row["FormErrorUrlTarget"] = DBHelper.WriteField(_errorPageUrlTarget);
            row["FormEMail"] = DBHelper.WriteField(_emailAddress);
            row["FormSubject"] = DBHelper.WriteField(_emailSubject);
            row["FormGridTemplate"] = DBHelper.WriteField(_gridTemplateName);
            // Building this value renumbers every element's OrderPosition as a side effect, so
            // storing the row changes the in-memory elements too.
            row["FormFieldValues"] = DBHelper.WriteField(storeFieldDefinitionValues());
        }

        public override void Delete(NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring.StoreInformation
                                        storeInformation)
        {
            // On a read-only project the call returns without doing anything and without an error.
            if (!WebProject.IsReadOnly)
            {
                // A null storeInformation counts as a request for the dependency check, which runs
                // before the base delete.
                if ((storeInformation == null) || (storeInformation.MustCheckDependencies))
                {
                    WebProject.DependencyManager.CheckDependencies(this,
                                                                   DependencyCheckMode.BeforeDelete,
                                                                   storeInformation);
                }
                base.Delete(storeInformation);
            }
        }

        public override void Validate()
        {
            base.Validate();

            // The checks run in a fixed order and the first empty value throws, so only one
            // message is reported at a time; Name here is the e-mail subject.
            if (string.IsNullOrEmpty(Name))
            {
                throw new ValidationException(Resources.Str_WebFormAsset_EnterANameForTheForm);
            }

            if (string.IsNullOrEmpty(EMailAddress))
            {
                throw new ValidationException(Resources.Str_WebFormAsset_EnterAnEmailAddress);
            }

            if (string.IsNullOrEmpty(SuccessPageUrl))
            {
                throw new ValidationException(Resources.Str_WebFormAsset_EnterASuccessURL);
            }

            if (string.IsNullOrEmpty(ErrorPageUrl))
            {
                throw new ValidationException(Resources.Str_WebFormAsset_EnterAnErrorURL);
            }

            if (string.IsNullOrEmpty(ActionUrl))
            {
                throw new ValidationException(Resources.Str_WebFormAsset_EnterAScript);
            }

            if (string.IsNullOrEmpty(GridTemplateName))
            {
                throw new ValidationException(Resources.Str_WebFormAsset_SelectATemplate);
            }
        }

        public void AddElement(WebFormAssetElement element)
        {
            // There is no duplicate check, so adding the same element twice leaves two entries;
            // the sort uses the element's CompareTo, which orders by OrderPosition and then by ID.
            _elements.Add(element);
            _elements.Sort();
        }

        public void DeleteElement(WebFormAssetElement element)
        {
            // Matching is by ID, not by reference, and only the first match is removed; for
            // example, deleting a clone that kept ID 42 removes the original instance with ID 42,
            // while an unknown ID is ignored.
            WebFormAssetElement deleteElement =
                _elements.FirstOrDefault(e => (e.ID == element.ID));
            if (deleteElement != null)
            {
                _elements.Remove(deleteElement);
            }
        }

        public override void CopyFrom(WebObjectBase source,
                                      NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring.StoreInformation
                                          storeInformation)
        {
            base.CopyFrom(source, storeInformation);
            // Copying onto itself is skipped, and a source that is not a form asset contributes
            // only its base fields.
            if (!ReferenceEquals(this, source))
            {
                WebFormAsset srcForm = source as WebFormAsset;
                if (srcForm != null)
                {
                    _actionUrl = srcForm._actionUrl;
                    _successPageUrl = srcForm._successPageUrl;
                    _errorPageUrl = srcForm._errorPageUrl;
                    _successPageUrlTarget = srcForm._successPageUrlTarget;
                    _successPageUrlNoFollow = srcForm._successPageUrlNoFollow;
                    _errorPageUrlTarget = srcForm._errorPageUrlTarget;
                    _errorPageUrlNoFollow = srcForm._errorPageUrlNoFollow;
                    _emailAddress = srcForm._emailAddress;
                    _emailSubject = srcForm._emailSubject;
                    _gridTemplateName = srcForm._gridTemplateName;

                    // Each element is cloned rather than shared, and the clones keep their IDs, so
                    // they compare equal to the source's elements but belong to this form.
                    _elements = new List<WebFormAssetElement>();
                    foreach (WebFormAssetElement srcElement in srcForm._elements)
                    {
                        WebFormAssetElement element =
                            srcElement.Clone(storeInformation) as WebFormAssetElement;
                        // A clone that does not come back as an element is dropped.
                        if (element != null)
                        {
                            element.Form = this;
                            _elements.Add(element);
                        }
                    }
                }
            }
        }

        private void loadFieldDefinitionValues(string values)
        {
            if (!string.IsNullOrEmpty(values))
            {
                var doc = XmlHelper.CreateDocument();
                // Invalid XML characters are removed before parsing; the list is cleared only
                // after LoadXml succeeds, so malformed XML throws and leaves the current elements
                // in place.
                doc.LoadXml(NorvoFenXmlHelper.CleanInvalidXmlCharacters(values));
                _elements.Clear();

                XmlNode fieldsNode = doc.SelectSingleNode("/fields");
                if ((fieldsNode != null) && (fieldsNode.Attributes != null))
                {
                    XmlHelper.ReadAttribute(out _successPageUrlNoFollow,
                                            fieldsNode.Attributes["SuccessPageUrlNoFollow"]);
                    XmlHelper.ReadAttribute(out _errorPageUrlNoFollow,
                                            fieldsNode.Attributes["ErrorPageUrlNoFollow"]);
                }
                XmlNodeList fieldNodes = doc.SelectNodes("/fields/field");
                if (fieldNodes != null)
                {
                    foreach (XmlNode node in fieldNodes)
                    {
                        // Each parsed field is bound to this form before its values are read.
                        var element = new WebFormAssetElement(this);
                        element.LoadValues(node);
                        _elements.Add(element);
                    }
                }
                _elements.Sort();
            }
        }

        private string storeFieldDefinitionValues()
        {
            XmlDocument doc = XmlHelper.CreateDocument();
            XmlElement fieldsNode = doc.CreateElement("fields");
            doc.AppendChild(fieldsNode);
            fieldsNode.SetAttribute("SuccessPageUrlNoFollow", _successPageUrlNoFollow.ToString(CultureInfo.InvariantCulture));
            fieldsNode.SetAttribute("ErrorPageUrlNoFollow", _errorPageUrlNoFollow.ToString(CultureInfo.InvariantCulture));
            // This sort uses OrderPosition alone, not CompareTo; List.Sort is not stable, so
            // elements that share a position may come out in either order.
            _elements.Sort((a, b) => (a.OrderPosition.CompareTo(b.OrderPosition)));
            int defaultOrderPosition = 0;
            foreach (WebFormAssetElement element in _elements)
            {
                // Positions are rewritten as 0..n-1 in sorted order; for example, stored positions
                // 5, 2 and 9 become 1, 0 and 2.
                element.OrderPosition = defaultOrderPosition;
                XmlElement elementNode = doc.CreateElement("field");
                element.StoreValues(elementNode);
                fieldsNode.AppendChild(elementNode);
                defaultOrderPosition++;
            }
            // The result is a single fields root holding one field child per element; the flags
            // are written with the invariant culture as "True" or "False".
            return doc.OuterXml;
        }

        #region ICloneableExtended Members

        public object Clone(NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring.StoreInformation storeInformation)
        {
            // The clone stays in the same project and gets its elements through CopyFrom.
            WebFormAsset wfa = new WebFormAsset(WebProject);
            wfa.CopyFrom(this, storeInformation);
            return wfa;
        }

        #endregion
    }
}
